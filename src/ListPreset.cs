/*
 * Names the list presets, pairing each with a DescriptionAttribute that shows a sample of its
 * marker and, except for None, a ListPresetData attribute holding the marker settings. The first
 * ListPresetData argument is a BulletType for the four bullet presets and a NumberingScheme for
 * the eight numbered ones. For numbered presets the third argument matches the punctuation after
 * each number in the sample text, '.' or ')'; bullet presets pass null there.
 */
using System.ComponentModel;

namespace Pro.Text
{
	public enum ListPreset
	{
		/// <summary>
		/// None carries no ListPresetData, so reading that attribute from it yields no data.
		/// </summary>
		[Description("None")]                               None,
		[Description("-")]
		[ListPresetData(BulletType.Dash, null, null)]                                      Dash,
		[Description("●")]
		[ListPresetData(BulletType.Circle, null, null)]                                    Circle,
		[Description("■")]
		[ListPresetData(BulletType.Square, null, null)]                                    Square,
		[Description("✓")]
		[ListPresetData(BulletType.Checkmark, null, null)]                                 Check,

		[Description("1. 2. 3....")]
		[ListPresetData(NumberingScheme.Arabic, null, ".")]                             Arabic,
		[Description("1) 2) 3)...")]
		[ListPresetData(NumberingScheme.Arabic, null, ")")]                             ArabicWithParentheses,
		[Description("A. B. C....")]
		[ListPresetData(NumberingScheme.UppercaseLetter, null, ".")]                    UppercaseLetter,
		[Description("a. b. c....")]
		[ListPresetData(NumberingScheme.LowercaseLetter, null, ".")]                    LowercaseLetter,
		[Description("A) B) C)...")]
		[ListPresetData(NumberingScheme.UppercaseLetter, null, ")")]                    UppercaseLetterWithParentheses,
		[Description("a) b) c)...")]
		[ListPresetData(NumberingScheme.LowercaseLetter, null, ")")]                    LowercaseLetterWithParentheses,
		[Description("I. II. III....")]
		[ListPresetData(NumberingScheme.UppercaseRomanNumeral, null, ".")]           UppercaseRomanNumeral,
		[Description("i. ii. iii....")]
		[ListPresetData(NumberingScheme.LowercaseRomanNumeral, null, ".")]            LowercaseRomanNumeral,

	}
}
