/*
 * Divides the signed "ri" twip count by Constants.TwipMultiplier into Indentation and multiplies
 * back on writing; the (int) cast truncates toward zero, dropping any fraction.
 */
namespace Pro.Text.RTF.Tokens
{
    public class RightIndent : TokenBase
    {
        internal const string MatchPattern = "ri(-?[0-9]+)";

        public override TokenType TokenType => TokenType.RightIndent;

        public double Indentation { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Indentation = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("ri{0}", (int)(Indentation * Constants.TwipMultiplier));
        }
    }
}
