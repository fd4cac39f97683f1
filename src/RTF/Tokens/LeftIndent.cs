/*
 * Divides the signed "li" twip count by Constants.TwipMultiplier into a double and multiplies back
 * on writing, where the (int) cast truncates toward zero.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LeftIndent : TokenBase
    {
        internal const string MatchPattern = "li(-?[0-9]+)";

        public override TokenType TokenType => TokenType.LeftIndent;

        public double Indentation { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Indentation = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("li{0}", (int)(Indentation * Constants.TwipMultiplier));
        }
    }
}
