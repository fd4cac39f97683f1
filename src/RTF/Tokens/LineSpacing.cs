/*
 * Divides the signed "sl" twip value by Constants.TwipMultiplier into Spacing and multiplies back
 * on writing, where the (int) cast truncates toward zero.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LineSpacing : TokenBase
    {
        internal const string MatchPattern = "sl(-?[0-9]+)";

        public override TokenType TokenType => TokenType.LineSpacing;

        public double Spacing { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Spacing = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("sl{0}", (int)(Spacing * Constants.TwipMultiplier));
        }
    }
}
