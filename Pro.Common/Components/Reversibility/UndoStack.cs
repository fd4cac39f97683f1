using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Pro.Common.Components.Reversibility
{
	/// <summary>
	/// Records changes as undo steps, and replays them backwards (<see cref="Undo"/>) and forwards
	/// (<see cref="Redo"/>).
	/// <para/>
	/// A change is committed either as a property change (a target, a property name, the old and
	/// the new value: undo sets the property back to the old value through reflection, redo to the
	/// new one) or as a pair of undo and redo delegates. Changes committed between
	/// <see cref="BeginCommit"/> and <see cref="EndCommit"/> form one step, which undoes its
	/// changes in reverse order and redoes them in order. Any other change is a step of its own,
	/// unless it merges into the top step (see the parameters of the Commit forms).
	/// <para/>
	/// While a step is replayed, the setters and methods it calls commit again; those commits, and
	/// their BeginCommit and EndCommit calls, are ignored. A new step, or a change merged into the
	/// top step, discards the steps that could be redone. The step on top after an undo or a redo
	/// takes no more merges.
	/// </summary>
	public class UndoStack
	{
		private readonly Stack<Step> _undoSteps = new Stack<Step>();
		private readonly Stack<Step> _redoSteps = new Stack<Step>();

		/// <summary>
		/// The group that BeginCommit opened, while it is open.
		/// </summary>
		private Step _group;
		private int _groupDepth;

		/// <summary>
		/// The top step while it is still open, see the autoFinalize parameter of Commit.
		/// </summary>
		private Step _openStep;

		/// <summary>
		/// The step that an undo or a redo left on top, which takes no more merges.
		/// </summary>
		private Step _replayedTop;

		private bool _isReplaying;

		/// <summary>
		/// Gets whether a group opened by <see cref="BeginCommit"/> is open, so that commits are
		/// gathered into it.
		/// </summary>
		public bool IsRecording => _groupDepth > 0;

		/// <summary>
		/// Opens a group: the changes committed until the matching <see cref="EndCommit"/> form one
		/// undo step recorded under <paramref name="action"/>. Groups nest; a nested group joins the
		/// outermost one.
		/// </summary>
		public void BeginCommit(IUndoAction action)
		{
			if (_isReplaying)
				return;

			if (_groupDepth++ == 0)
				_group = new Step(action);
		}

		/// <summary>
		/// Closes the group opened by the matching <see cref="BeginCommit"/>. Closing the outermost
		/// group records it as one undo step, unless no change was committed in it.
		/// </summary>
		/// <param name="canMerge">
		/// Only used on the outermost group: true joins the group with the top step when that step
		/// was also closed with canMerge and its action matches, so that consecutive edits such as
		/// removals undo as one step.
		/// </param>
		public void EndCommit(bool canMerge = false)
		{
			if (_isReplaying || --_groupDepth > 0)
				return;

			var group = _group;
			_group = null;

			if (group.Changes.Count == 0)
				return;

			var top = _undoSteps.Count > 0 ? _undoSteps.Peek() : null;
			if (canMerge && top != null && top != _replayedTop && top.CanMerge && Equals(top.Action, group.Action))
			{
				top.Changes.AddRange(group.Changes);
			}
			else
			{
				group.CanMerge = canMerge;
				_undoSteps.Push(group);
			}

			_openStep = null;
			_redoSteps.Clear();
		}

		/// <summary>
		/// Commits a change of the property <paramref name="propertyName"/> of
		/// <paramref name="target"/> from <paramref name="oldValue"/> to
		/// <paramref name="newValue"/>. Undo sets the property back to the old value, redo to the
		/// new one. Inside a group the change joins the group, and the last two parameters are
		/// not used.
		/// </summary>
		/// <param name="action">The kind of change.</param>
		/// <param name="target">The object whose property changed.</param>
		/// <param name="propertyName">The name of the property that changed.</param>
		/// <param name="oldValue">The value before the change.</param>
		/// <param name="newValue">The value after the change.</param>
		/// <param name="afterUndo">Called after the change has been undone; may be null.</param>
		/// <param name="afterRedo">Called after the change has been redone; may be null.</param>
		/// <param name="autoFinalize">
		/// True (the default) closes the step at once. False leaves it open, for values that are
		/// set continuously, such as by a dragged slider: the next change committed with a matching
		/// action merges into the open step, so the whole drag undoes as one step. Any other
		/// commit, a closed group, an undo or a redo closes it.
		/// </param>
		/// <param name="mergeIfTopActionMatches">
		/// True merges the change into the top step, open or not, when that step's action matches.
		/// </param>
		/// <remarks>
		/// When a change merges into a step that already holds a change of the same target and
		/// property, that change keeps its (oldest) old value and takes the newest new value.
		/// </remarks>
		public void Commit<TValue>(IUndoAction action, object target, string propertyName, TValue oldValue, TValue newValue, Action afterUndo = null, Action afterRedo = null, bool autoFinalize = true, bool mergeIfTopActionMatches = false)
		{
			Commit(action, new Change { Target = target, PropertyName = propertyName, OldValue = oldValue, NewValue = newValue, AfterUndo = afterUndo, AfterRedo = afterRedo }, autoFinalize, mergeIfTopActionMatches);
		}

		/// <summary>
		/// Commits a property change, as the other property form does, with no action. Meant for
		/// the open group; outside a group it is a step of its own.
		/// </summary>
		public void Commit<TValue>(object target, string propertyName, TValue oldValue, TValue newValue)
		{
			Commit(null, target, propertyName, oldValue, newValue);
		}

		/// <summary>
		/// Commits a change that <paramref name="undoAction"/> reverts and
		/// <paramref name="redoAction"/> applies again. The other parameters mean what they mean
		/// for the property form; merged changes of this form are kept one after the other.
		/// </summary>
		public void Commit(IUndoAction action, Action undoAction, Action redoAction, Action afterUndo = null, Action afterRedo = null, bool autoFinalize = true, bool mergeIfTopActionMatches = false)
		{
			Commit(action, new Change { UndoAction = undoAction, RedoAction = redoAction, AfterUndo = afterUndo, AfterRedo = afterRedo }, autoFinalize, mergeIfTopActionMatches);
		}

		/// <summary>
		/// Commits a change that <paramref name="undo"/> reverts and <paramref name="redo"/>
		/// applies again, with no action. Meant for the open group; outside a group it is a step of
		/// its own.
		/// </summary>
		public void Commit(Action undo, Action redo)
		{
			Commit(null, undo, redo);
		}

		/// <summary>
		/// Reverts the last undo step, if any, and makes it available to <see cref="Redo"/>.
		/// </summary>
		public void Undo()
		{
			if (_undoSteps.Count == 0)
				return;

			var step = _undoSteps.Pop();
			_openStep = null;
			Replay(() =>
			{
				for (var i = step.Changes.Count - 1; i >= 0; i--)
					step.Changes[i].Undo();
			});
			_redoSteps.Push(step);
			_replayedTop = _undoSteps.Count > 0 ? _undoSteps.Peek() : null;
		}

		/// <summary>
		/// Applies the last undone step again, if any, and makes it available to
		/// <see cref="Undo"/>.
		/// </summary>
		public void Redo()
		{
			if (_redoSteps.Count == 0)
				return;

			var step = _redoSteps.Pop();
			_openStep = null;
			Replay(() => step.Changes.ForEach(c => c.Redo()));
			_undoSteps.Push(step);
			_replayedTop = step;
		}

		private void Replay(Action replay)
		{
			_isReplaying = true;
			try
			{
				replay();
			}
			finally
			{
				_isReplaying = false;
			}
		}

		private void Commit(IUndoAction action, Change change, bool autoFinalize, bool mergeIfTopActionMatches)
		{
			if (_isReplaying)
				return;

			if (IsRecording)
			{
				_group.Changes.Add(change);
				return;
			}

			var top = _undoSteps.Count > 0 ? _undoSteps.Peek() : null;
			if (top != null && top != _replayedTop && Equals(top.Action, action) && (mergeIfTopActionMatches || top == _openStep || action?.IsDistinct == false))
			{
				top.Merge(change);
			}
			else
			{
				top = new Step(action);
				top.Changes.Add(change);
				_undoSteps.Push(top);
			}

			_openStep = autoFinalize ? null : top;
			_redoSteps.Clear();
		}

		/// <summary>
		/// One undo step: the changes it reverts, in the order they were made.
		/// </summary>
		private class Step
		{
			public Step(IUndoAction action)
			{
				Action = action;
			}

			public IUndoAction Action { get; }

			public List<Change> Changes { get; } = new List<Change>();

			/// <summary>
			/// Whether the step is a group closed with canMerge.
			/// </summary>
			public bool CanMerge { get; set; }

			public void Merge(Change change)
			{
				var same = change.PropertyName == null ? null : Changes.FirstOrDefault(c => ReferenceEquals(c.Target, change.Target) && c.PropertyName == change.PropertyName);
				if (same != null)
					same.NewValue = change.NewValue;
				else
					Changes.Add(change);
			}
		}

		/// <summary>
		/// One recorded change: either a property change or a pair of delegates.
		/// </summary>
		private class Change
		{
			public object Target;
			public string PropertyName;
			public object OldValue;
			public object NewValue;
			public Action UndoAction;
			public Action RedoAction;
			public Action AfterUndo;
			public Action AfterRedo;

			public void Undo()
			{
				if (PropertyName == null)
					UndoAction();
				else
					SetProperty(OldValue);

				AfterUndo?.Invoke();
			}

			public void Redo()
			{
				if (PropertyName == null)
					RedoAction();
				else
					SetProperty(NewValue);

				AfterRedo?.Invoke();
			}

			private void SetProperty(object value)
			{
				Target.GetType().GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(Target, value);
			}
		}
	}
}
