/*
 * Names fourteen bullet glyph styles, each member carrying its printed character in a
 * DescriptionAttribute; ListPreset's ListPresetData entries refer to Dash, Circle, Square and
 * Checkmark.
 */
using System.ComponentModel;

namespace Pro.Text
{
	public enum BulletType
	{
		/// <summary>
		/// Values are implicit and follow declaration order, so Dash is 0 and the default;
		/// inserting or reordering members shifts every later number.
		/// </summary>
		[Description("-")]                                        Dash,
		[Description("⁃")]                                        HyphenDash,
		[Description("•")]                                        SmallCircle,
		[Description("●")]                                        Circle,
		[Description("◦")]                                        SmallOpenCircle,
		[Description("○")]                                        OpenCircle,
		[Description("▪")]                                        SmallSquare,
		[Description("■")]                                        Square,
		[Description("▫")]                                        SmallOpenSquare,
		[Description("□")]                                        OpenSquare,
		[Description("✓")]                                        Checkmark,
		[Description("✔")]                                        HeavyCheckmark,
		[Description("◆")]                                        Diamond,
		[Description("◇")]                                        OpenDiamond
	}
}
