/*
 * Divides the signed "shady" twip offset by Constants.TwipMultiplier into Y and multiplies back on
 * writing, where the (int) cast truncates toward zero.
 */
namespace Pro.Text.RTF.Tokens
{
    public class ShadowPosY : TokenBase
    {
        internal const string MatchPattern = "shady(-?[0-9]+)";

        public override TokenType TokenType => TokenType.ShadowPosY;

        public double Y { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Y = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("shady{0}", (int)(Y * Constants.TwipMultiplier));
        }
    }
}
