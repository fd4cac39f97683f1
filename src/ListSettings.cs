/*
 * Wraps one LevelSettingsCollection as a whole list's settings, passing its UndoStack down to
 * every level and re-raising any level change as ListSettingsChanged.
 */
using Pro.Common.Collections;
using System.Collections;
using System.Collections.Generic;
using Pro.Common.Utility;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using System;

namespace Pro.Text
{
	public class ListSettings : NotifyPropertyChangedBase, IEquatable<ListSettings>, ICloneable<ListSettings>
	{
		#region Properties

		public LevelSettingsCollection                  Levels              { get; }
		private UndoStack                               _undoStack;
		public UndoStack UndoStack
		{
			get => _undoStack;
			// Assigns the collection first, which copies the stack to each existing level, then
			// keeps the same value here.
			set => _undoStack = Levels.UndoStack = value;
		}

		#endregion

		#region Events

		public event Action<ListSettings>               ListSettingsChanged;

		#endregion

		#region Constructors

		public ListSettings() : this(new LevelSettingsCollection())
		{
		}
		
		private ListSettings(LevelSettingsCollection levels)
		{
			Levels = levels;
			// Each instance subscribes to its own collection, so a clone reports changes to its
			// copied levels only.
			Levels.LevelSettingsChanged += (l) => ListSettingsChanged?.Invoke(this);
		}

		#endregion

		#region Methods
		
		public override int GetHashCode() => HashCodeHelper.GenerateHashCode(new IEnumerable[] { Levels }, Array.Empty<object>());

		public override bool Equals(object obj) => obj is ListSettings && Equals(obj as ListSettings);

		/// <summary>
		/// Equality and the hash depend only on the levels; the UndoStack and event subscribers are
		/// ignored.
		/// </summary>
		public bool Equals(ListSettings other) => Levels.ContentsMatchExactly(other.Levels);

		/// <summary>
		/// The clone gets copies of the levels but no UndoStack.
		/// </summary>
		public ListSettings Clone() => new ListSettings(Levels.Clone());

		public static bool operator ==(ListSettings lhs, ListSettings rhs) => lhs.NullableEquals(rhs);

		public static bool operator !=(ListSettings lhs, ListSettings rhs) => !lhs.NullableEquals(rhs);

		#endregion
	}
}
