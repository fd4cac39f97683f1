/*
 * Keeps the ordered levels of one list, giving each level its position as LevelIndex and the
 * collection's UndoStack, and raising LevelSettingsChanged when a level is added or removed, or
 * changes a property.
 */
using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using System;
using System.ComponentModel;
using System.Linq;

namespace Pro.Text
{
	public class LevelSettingsCollection : ImmutableObservableCollection<LevelSettings>, ICloneable<LevelSettingsCollection>
	{
		#region Properties

		private UndoStack                               _undoStack;
		public UndoStack UndoStack
		{
			get => _undoStack;
			set
			{
				_undoStack = value;
				// Setting this reaches only the levels already present; OnAddLevel hands the stack
				// to levels added later.
				Collection.ForEach(s => s.UndoStack = value);
			}
		}

		#endregion

		#region Events

		public event Action<LevelSettingsCollection>    LevelSettingsChanged;

		#endregion

		#region Methods

		public LevelSettings AddLevel(LevelSettings newLevel = default)
		{
			// The stored level is a clone of the argument, else of the last level, else a default
			// one, so the caller's object is never itself kept.
			newLevel = newLevel?.Clone() ?? this.LastOrDefault()?.Clone() ?? new LevelSettings();
			
			OnAddLevel(newLevel);

			OnLevelSettingsChanged();

			return newLevel;
		}
		
		private void OnAddLevel(LevelSettings newLevel)
		{
			newLevel.LevelIndex = Collection.Count;
			newLevel.UndoStack = UndoStack;
			newLevel.PropertyChanged += OnLevelSettingsPropertyChanged;
			Collection.Add(newLevel);
		}

		public void RemoveLevel()
		{
			// On an empty collection this returns without raising LevelSettingsChanged.
			if (!this.Any())
				return;

			this.Last().PropertyChanged -= OnLevelSettingsPropertyChanged;
			Collection.RemoveAt(Count - 1);
			OnLevelSettingsChanged();
		}

		public LevelSettings GetLevelSettings(int index)
		{
			// Index equal to Count appends a level without raising LevelSettingsChanged; any other
			// missing index returns a new level that is not stored. With two levels, index 2 adds
			// one and index 5 adds none.
			if (index == Count)
				OnAddLevel(new LevelSettings { LevelIndex = index });

			var level = this.ElementAtOrDefault(index);
			return level ?? new LevelSettings { LevelIndex = index };
		}
		
		private void OnLevelSettingsChanged() => LevelSettingsChanged?.Invoke(this);

		private void OnLevelSettingsPropertyChanged(object sender, PropertyChangedEventArgs e) => OnLevelSettingsChanged();

		public LevelSettingsCollection Clone()
		{
			var clone = new LevelSettingsCollection();
			// Each cloned level is reindexed and subscribed to the clone, whose UndoStack stays
			// unset.
			this.CloneItems().ToArray().ForEach(clone.OnAddLevel);
			return clone;
		}

		#endregion
	}
}
