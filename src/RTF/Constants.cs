/*
 * Shared RTF unit multipliers, namely half-points, quarter-points and twips per point, plus the
 * default paragraph and run settings held as static instances.
 */
using System.Windows.Media;

namespace Pro.Text.RTF
{
    public static class Constants
    {
        public const int HalfPointMultiplier = 2;

        public const int QuarterPointMultiplier = 4;

        public const int TwipMultiplier = 20;

        public const int ExpandedColorMultiplier = 100000;


        public static readonly ParagraphSettings DefaultParagraphSettings = new ParagraphSettings(ParagraphAlignment.Left, LineSpacingMode.Relative, 1f, 0, 0, 0, 0, 0, 0);

        public static readonly RunSettings DefaultRunSettings = new RunSettings(RunSettings.DefaultFont, 12, 0f, new SolidTextFill(Colors.Black), 0, Colors.Black);


        public const double SingleLineSpacing = 12;
    }
}
