/*
 * Splits "sa" and "sb" values into an IsBefore flag and a spacing divided by
 * Constants.TwipMultiplier, then rebuilds the same form on writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class ParagraphSpacing : TokenBase
    {
        internal const string MatchPattern = "s(a|b)(-?[0-9]+)";

        public override TokenType TokenType => TokenType.ParagraphSpacing;

        public bool IsBefore { get; set; }

        public double Spacing { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // Only "b" sets IsBefore, so "sb240" is before and "sa240" is after; writing truncates
            // the product toward zero with the (int) cast.
            IsBefore = value == "b";
            Spacing = double.Parse(additionalValues[0]) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return string.Format("s{0}{1}", IsBefore ? "b" : "a", (int)(Spacing * Constants.TwipMultiplier));
        }
    }
}
