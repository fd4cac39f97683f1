/*
 * Converts the signed twip count after "fi" into a double by dividing by Constants.TwipMultiplier,
 * and reverses the conversion on writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class FirstLineIndent : TokenBase
    {
        internal const string MatchPattern = "fi(-?[0-9]+)";

        public override TokenType TokenType => TokenType.FirstLineIndent;

        public double Indentation { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Indentation = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            // The (int) cast truncates toward zero, so a fractional product loses its fraction.
            return string.Format("fi{0}", (int)(Indentation * Constants.TwipMultiplier));
        }
    }
}
