/*
 * Divides the signed "shadx" twip offset by Constants.TwipMultiplier into X and multiplies back on
 * writing, where the (int) cast truncates toward zero.
 */
namespace Pro.Text.RTF.Tokens
{
    public class ShadowPosX : TokenBase
    {
        internal const string MatchPattern = "shadx(-?[0-9]+)";

        public override TokenType TokenType => TokenType.ShadowPosX;

        public double X { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            X = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("shadx{0}", (int)(X * Constants.TwipMultiplier));
        }
    }
}
