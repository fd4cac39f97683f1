/*
 * Checks UndoStack behaviour through Margins, LevelSettings and TabStop. It covers undo and redo
 * order, a new change dropping the redo, grouped and merged steps, and merging that stops once an
 * undo has happened.
 */
using Pro.Common.Components.Reversibility;
using Pro.Text;
using Xunit;

namespace Pro.Text.Tests
{
	public class UndoTests
	{
		/// <summary>
		/// Changes to different properties are separate steps, undone from the last one back.
		/// Margins starts at zero.
		/// </summary>
		[Fact]
		public void PropertyChangeIsUndoneAndRedone()
		{
			var margins = new Margins { UndoStack = new UndoStack() };

			margins.Left = 12;
			margins.Top = 30;
			margins.UndoStack.Undo();
			Assert.Equal((12.0, 0.0), (margins.Left, margins.Top));

			margins.UndoStack.Undo();
			Assert.Equal(0, margins.Left);

			margins.UndoStack.Redo();
			margins.UndoStack.Redo();
			Assert.Equal((12.0, 30.0), (margins.Left, margins.Top));
		}

		/// <summary>
		/// Setting Bottom after undoing Right drops the redo of Right, so Redo does nothing and
		/// Right stays at 0.
		/// </summary>
		[Fact]
		public void NewChangeAfterAnUndoDropsTheRedo()
		{
			var margins = new Margins { UndoStack = new UndoStack() };
			margins.Right = 5;
			margins.UndoStack.Undo();

			margins.Bottom = 7;
			margins.UndoStack.Redo();

			Assert.Equal((0.0, 7.0), (margins.Right, margins.Bottom));
		}

		/// <summary>
		/// Choosing a numbering scheme also makes the level numbered. One Undo reverts both
		/// changes, back to the cloned original.
		/// </summary>
		[Fact]
		public void GroupedChangesAreUndoneAsOneStep()
		{
			var level = new LevelSettings { UndoStack = new UndoStack() };
			var original = level.Clone();

			level.NumberingScheme = NumberingScheme.LowercaseRomanNumeral;
			Assert.False(level.IsBullet);

			level.UndoStack.Undo();
			Assert.Equal(original, level);

			level.UndoStack.Redo();
			Assert.False(level.IsBullet);
			Assert.Equal("iii", level.GetFlatText(2));
		}

		/// <summary>
		/// Two changes to Type in a row merge into one step, which undoes to Left, the value before
		/// both.
		/// </summary>
		[Fact]
		public void MergedChangesKeepTheFirstOldValue()
		{
			var stop = new TabStop(100) { UndoStack = new UndoStack() };

			stop.Type = TabStopType.Center;
			stop.Type = TabStopType.Decimal;
			stop.UndoStack.Undo();

			Assert.Equal(TabStopType.Left, stop.Type);
		}

		/// <summary>
		/// The undo uncovers the Type step, so the later Type change must become its own step. The
		/// second undo therefore returns to Center, not Left, and Position stays at 100.
		/// </summary>
		[Fact]
		public void ChangeAfterAnUndoDoesNotMergeIntoTheUncoveredStep()
		{
			var stop = new TabStop(100) { UndoStack = new UndoStack() };

			stop.Type = TabStopType.Center;
			stop.Position = 150;
			stop.UndoStack.Undo();
			stop.Type = TabStopType.Decimal;
			stop.UndoStack.Undo();

			Assert.Equal((TabStopType.Center, 100.0), (stop.Type, stop.Position));
		}

		/// <summary>
		/// Turning IsBullet off also changes the format, so one step must cover both. Undo restores
		/// the dash format and empty affixes, and Redo gives {0}.
		/// </summary>
		[Fact]
		public void BulletSwitchIsUndoneAndRedoneAsOneStep()
		{
			var level = new LevelSettings { UndoStack = new UndoStack() };

			level.IsBullet = false;
			level.UndoStack.Undo();
			Assert.Equal((true, "-", "", ""), (level.IsBullet, level.NumberingFormat, level.Prefix, level.Suffix));

			level.UndoStack.Redo();
			Assert.Equal((false, "{0}"), (level.IsBullet, level.NumberingFormat));
		}
	}
}
