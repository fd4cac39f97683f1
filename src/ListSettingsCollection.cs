using System;
using System.Collections.Generic;
using System.Linq;
using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Text.Reversibility;

namespace Pro.Text
{
	/// <summary>
	/// Represents a collection of non-identical lists for a text flow.
	/// </summary>
	public class ListSettingsCollection : ImmutableObservableCollection<ListSettings>, ICloneable<ListSettingsCollection>
	{
		private UndoStack _undoStack;



		/// <summary>
		/// Gets or sets the undo stack.
		/// </summary>
		public UndoStack UndoStack
		{
			get => _undoStack;
			set
			{
				_undoStack = value;
				// Pushes the new stack down to every list already held, so later edits inside a
				// list record on the same stack as the collection.
				Collection.ForEach(s => s.UndoStack = value);
			}
		}



		/// <summary>
		/// Raised when the list settings contents have been modified.
		/// </summary>
		public event Action<ListSettingsCollection> ListSettingsChanged;



		/// <summary>
		/// Adds a new list to the collection.
		/// </summary>
		public ListSettings AddList(ListPreset preset)
		{
			return AddList(preset, out _);
		}



		/// <summary>
		/// Adds a new list to the collection.
		/// </summary>
		public ListSettings AddList (ListPreset preset, out int settingsIndex)
		{
			return AddList(ListPresetFactory.LoadPreset(preset), out settingsIndex);
		}



		/// <summary>
		/// Adds a new list to the collection.
		/// </summary>
		internal ListSettings AddList(ListSettings settings, out int settingsIndex)
		{
			// Count before the add is the index the new list will take; for a collection of 3
			// lists the new one gets index 3.
			settingsIndex = Count;

			// The undo entry is recorded before the list is added; undo removes this same instance
			// and redo adds it back.
			UndoStack?.Commit(
				new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.AddList),
				() => RemoveList(settings),
				() => AddList(settings, out var _));

			// Subscribing lets edits inside a single list surface as a ListSettingsChanged on the
			// whole collection.
			settings.ListSettingsChanged += OnListSettingsChanged;
			settings.UndoStack = UndoStack;
			Collection.Add(settings);
			OnCollectionChanged();
			return settings;
		}



		/// <summary>
		/// Removes a list from the collection.
		/// </summary>
		public void RemoveList(ListSettings settings)
		{
			settings.ListSettingsChanged -= OnListSettingsChanged;
			// The list itself is removed, not the first one equal to it; a list not held is
			// ignored, as Remove does.
			var index = Collection.FindIndex(s => ReferenceEquals(s, settings));
			if (index >= 0)
				Collection.RemoveAt(index);
			OnCollectionChanged();
		}



		/// <summary>
		/// Removes all list settings.
		/// </summary>
		public void Clear()
		{
			// Takes a snapshot first, because RemoveList changes the underlying collection during
			// the loop.
			this.ToArray().ForEach(RemoveList);
		}



		/// <summary>
		/// Creates a clone of the instance.
		/// </summary>
		public ListSettingsCollection Clone()
		{
			var clone = new ListSettingsCollection();
			// Items go straight into the inner collection rather than through AddList, so no undo
			// entry is recorded; the clone still subscribes to their changes, as AddList does.
			clone.Collection.AddRange(this.CloneItems(), false);
			clone.Collection.ForEach(s => s.ListSettingsChanged += clone.OnListSettingsChanged);
			return clone;
		}



		private void OnListSettingsChanged(ListSettings listSettings)
		{
			OnCollectionChanged();
		}



		private void OnCollectionChanged()
		{
			ListSettingsChanged?.Invoke(this);
		}
	}
}
