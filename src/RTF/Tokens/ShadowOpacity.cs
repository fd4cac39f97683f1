/*
 * Scales the "shado" byte, 0 to 255, into an Opacity between 0 and 1, and back again on writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class ShadowOpacity : TokenBase
    {
        internal const string MatchPattern = "shado([0-9]+)";

        public override TokenType TokenType => TokenType.ShadowOpacity;

        public double Opacity { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // byte.Parse throws for numbers above 255; "shado255" gives an Opacity of 1.0.
            Opacity = byte.Parse(value) / (double)byte.MaxValue;
        }

        protected internal override string ToRawValue()
        {
            // The cast truncates, so an Opacity of 0.5, which gives 127.5, writes "shado127".
            return string.Format("shado{0}", (byte)(Opacity * byte.MaxValue));
        }
    }
}
