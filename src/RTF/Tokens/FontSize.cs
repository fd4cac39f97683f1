/*
 * Converts the raw "fs" number to CharacterSize by integer division by
 * Constants.HalfPointMultiplier, and multiplies back on writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class FontSize : TokenBase
    {
        internal const string MatchPattern = "fs([0-9]+)";

        public override TokenType TokenType => TokenType.FontSize;

        public int CharacterSize { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // Integer division drops any remainder, so a raw value not divisible by the multiplier
            // writes back as a different number.
            CharacterSize = int.Parse(value) / Constants.HalfPointMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("fs{0}", CharacterSize * Constants.HalfPointMultiplier);
        }
    }
}
