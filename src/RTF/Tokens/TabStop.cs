/*
 * Divides the "tx" position by Constants.TwipMultiplier into Position and multiplies back on
 * writing, truncating toward zero; the pattern takes only digits, so a negative position does not
 * match.
 */
namespace Pro.Text.RTF.Tokens
{
    public class TabStop : TokenBase
    {
        internal const string MatchPattern = "tx([0-9]+)";

        public override TokenType TokenType => TokenType.TabStop;

        public double Position { get; set; }

        public TabStopType Type { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Position = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("tx{0}", (int)(Position * Constants.TwipMultiplier));
        }
    }
}
