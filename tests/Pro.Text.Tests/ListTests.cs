/*
 * Exercises list numbering. It covers LevelSettings turning item numbers into text from a scheme
 * and a format, presets loaded and matched through ListPresetFactory, and levels added to a list.
 * It also checks that ListSettingsCollection raises change events from clones and that an
 * UndoStack undoes additions.
 */
using Pro.Common.Components.Reversibility;
using Pro.Text;
using Xunit;

namespace Pro.Text.Tests
{
	public class ListTests
	{
		/// <summary>
		/// GetFlatText takes a zero-based number, so 3 gives the fourth item, iv, followed by the
		/// preset's dot.
		/// </summary>
		[Fact]
		public void PresetListGivesTheTextOfEachItem()
		{
			LevelSettings level = ListPresetFactory.LoadPreset(ListPreset.LowercaseRomanNumeral).Levels[0];

			Assert.Equal("iv.", level.GetFlatText(3));
		}

		/// <summary>
		/// Numbers are zero-based: 11 prints as 12, 2 as 03, 26 as AA (the 27th letter), and 1993
		/// as MCMXCIV, which is 1994. Ordinal suffixes follow the printed number, so 10 gives 11th,
		/// not 11st, and 20 gives 21st.
		/// </summary>
		[Theory]
		[InlineData(NumberingScheme.Arabic, 11, "12")]
		[InlineData(NumberingScheme.ArabicWithLeadingZero, 2, "03")]
		[InlineData(NumberingScheme.OrdinalNumber, 1, "2nd")]
		[InlineData(NumberingScheme.OrdinalNumber, 10, "11th")]
		[InlineData(NumberingScheme.OrdinalNumber, 20, "21st")]
		[InlineData(NumberingScheme.UppercaseRomanNumeral, 1993, "MCMXCIV")]
		[InlineData(NumberingScheme.UppercaseLetter, 26, "AA")]
		[InlineData(NumberingScheme.LowercaseLetter, 1, "b")]
		[InlineData(NumberingScheme.UppercaseRussianAlphabet, 1, "Б")]
		[InlineData(NumberingScheme.LowercaseGreekNumerals, 2, "γ")]
		public void NumberedLevelWritesTheNumberInItsScheme(NumberingScheme scheme, int number, string expected)
		{
			var level = new LevelSettings { IsBullet = false, NumberingScheme = scheme };

			Assert.Equal(expected, level.GetFlatText(number));
		}

		/// <summary>
		/// The text of NumberingFormat before {0} becomes Prefix and the text after it becomes
		/// Suffix. A bullet format splits the same way around its glyph, and the ■ glyph selects
		/// BulletType.Square.
		/// </summary>
		[Fact]
		public void FormatIsSplitIntoPrefixAndSuffix()
		{
			var numbered = new LevelSettings { IsBullet = false, NumberingFormat = "({0})" };
			var bullet = new LevelSettings { NumberingFormat = "[■]" };

			Assert.Equal(("(", ")"), (numbered.Prefix, numbered.Suffix));
			Assert.Equal("(5)", numbered.GetFlatText(4));
			Assert.Equal(BulletType.Square, bullet.BulletType);
			Assert.Equal(("[", "]"), (bullet.Prefix, bullet.Suffix));
		}

		/// <summary>
		/// Setting BulletType makes a bullet level. After IsBullet is turned off, assigning a
		/// numbered format must not switch it back, and {0}. prints item 0 as 1.
		/// </summary>
		[Fact]
		public void NumberedFormatKeepsALevelNumbered()
		{
			var level = new LevelSettings { BulletType = BulletType.Circle };
			level.IsBullet = false;

			level.NumberingFormat = "{0}.";

			Assert.False(level.IsBullet);
			Assert.Equal("1.", level.GetFlatText(0));
		}

		/// <summary>
		/// Setting BulletType after the scheme, prefix and suffix gives a bullet level that still
		/// holds those values. Clone must copy all of them for the two levels to be equal.
		/// </summary>
		[Fact]
		public void CloneOfABulletLevelThatKeepsANumberingSchemeEqualsItsOriginal()
		{
			var level = new LevelSettings { NumberingScheme = NumberingScheme.UppercaseLetter, Prefix = "<", Suffix = ">" };
			level.BulletType = BulletType.Square;

			LevelSettings clone = level.Clone();

			Assert.True(clone.IsBullet);
			Assert.Equal(level, clone);
		}

		/// <summary>
		/// MatchToPreset must give a numbered preset for a numbered level, and the Square preset
		/// for that preset's own first level.
		/// </summary>
		[Fact]
		public void LevelIsMatchedToAPresetOfItsOwnMode()
		{
			var numbered = new LevelSettings { IsBullet = false };
			var square = ListPresetFactory.LoadPreset(ListPreset.Square).Levels[0];

			Assert.False(ListPresetFactory.LoadPreset(ListPresetFactory.MatchToPreset(numbered)).Levels[0].IsBullet);
			Assert.Equal(ListPreset.Square, ListPresetFactory.MatchToPreset(square));
		}

		/// <summary>
		/// AddLevel returns a new object rather than the first level, and its format refers to
		/// level index 1.
		/// </summary>
		[Fact]
		public void LevelsAreAddedAsCopiesOfTheLastLevel()
		{
			var list = ListPresetFactory.LoadPreset(ListPreset.Arabic);

			LevelSettings second = list.Levels.AddLevel();

			Assert.Equal(2, list.Levels.Count);
			Assert.NotSame(list.Levels[0], second);
			Assert.Equal("{1}.", second.NumberingFormat);
		}

		/// <summary>
		/// Lists inside a clone must still report to the clone: one change deep inside a level
		/// raises ListSettingsChanged exactly once.
		/// </summary>
		[Fact]
		public void ClonedCollectionReportsChangesInsideItsLists()
		{
			var lists = new ListSettingsCollection();
			lists.AddList(ListPreset.Dash);
			ListSettingsCollection clone = lists.Clone();
			int changes = 0;
			clone.ListSettingsChanged += _ => changes++;

			clone[0].Levels[0].StartNumber = 5;

			Assert.Equal(1, changes);
		}

		/// <summary>
		/// Redo must restore the same instance that AddList returned, not a new list built from the
		/// preset.
		/// </summary>
		[Fact]
		public void AddingAListIsUndoneAndRedone()
		{
			var lists = new ListSettingsCollection { UndoStack = new UndoStack() };

			ListSettings added = lists.AddList(ListPreset.Check);
			lists.UndoStack.Undo();
			Assert.Empty(lists);

			lists.UndoStack.Redo();
			Assert.Same(added, Assert.Single(lists));
		}

		/// <summary>
		/// Both lists come from the same preset. Undo must remove the second addition by reference,
		/// so the first instance is the one that remains.
		/// </summary>
		[Fact]
		public void UndoRemovesTheListItAddedAndNotAnEqualOne()
		{
			var lists = new ListSettingsCollection { UndoStack = new UndoStack() };
			ListSettings first = lists.AddList(ListPreset.Dash);
			lists.AddList(ListPreset.Dash);

			lists.UndoStack.Undo();

			Assert.Same(first, Assert.Single(lists));
		}
	}
}
