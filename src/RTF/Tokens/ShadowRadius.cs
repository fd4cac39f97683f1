/*
 * Divides the "shadr" value by Constants.TwipMultiplier into Radius and multiplies back on
 * writing; the pattern has no minus sign, so a negative radius does not match.
 */
namespace Pro.Text.RTF.Tokens
{
    public class ShadowRadius : TokenBase
    {
        internal const string MatchPattern = "shadr([0-9]+)";

        public override TokenType TokenType => TokenType.ShadowRadius;

        public double Radius { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Radius = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("shadr{0}", (int)(Radius * Constants.TwipMultiplier));
        }  
    }
}
