namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Specifies the thickness with which to stroke text (to display a 'halo' around each character, for example).
    /// </summary>
    public class StrokeThickness : TokenBase
    {
        /// <summary>
        /// The regular expression that defines how to identify textual instances of this kind of token.
        /// </summary>
        internal const string MatchPattern = "strokewidth(-?[0-9]+)";

        public override TokenType TokenType => TokenType.StrokeThickness;

        /// <summary>
        /// The thickness of the character outlines, in points.
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// The raw value is in twentieths of a point. For example, "strokewidth-60" gives -3.0
        /// points and "strokewidth40" gives 2.0. The pattern allows the minus sign, so negative
        /// widths pass through.
        /// </summary>
        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Thickness = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            // The cast truncates toward zero instead of rounding. 1.26 points becomes 25.2 and is
            // written as 25, which reads back as 1.25, so fractions below a twentieth are lost.
            return $"strokewidth{(int)(Thickness * Constants.TwipMultiplier)}";
        }
    }
}
