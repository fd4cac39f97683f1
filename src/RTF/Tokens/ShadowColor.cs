/*
 * Reads the number after "shadc" into ColorIndex and writes it back unchanged, so "shadc2" gives
 * ColorIndex 2 and writes "shadc2" again.
 */
namespace Pro.Text.RTF.Tokens
{
    public class ShadowColor : TokenBase
    {
        internal const string MatchPattern = "shadc([0-9]+)";

        public override TokenType TokenType => TokenType.ShadowColor;

        public int ColorIndex { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            ColorIndex = int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            return string.Format("shadc{0}", ColorIndex);
        }
    }
}
