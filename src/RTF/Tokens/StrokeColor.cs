namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Specifies the color with which to stroke text (to display a 'halo' around each character, for example).
    /// </summary>
    public class StrokeColor : TokenBase
    {
        /// <summary>
        /// The regular expression that defines how to identify textual instances of this kind of token.
        /// </summary>
        internal const string MatchPattern = "strokec([0-9]+)";

        public override TokenType TokenType => TokenType.StrokeColor;

        /// <summary>
        /// An index into the document's primary color table, which will specify the color that is used to stroke each
        /// character's outline.
        /// </summary>
        public int ColorIndex { get; set; }

        /// <summary>
        /// The pattern admits only digits, so int.Parse fails only when the number overflows an
        /// int. That raises an OverflowException rather than a format error.
        /// </summary>
        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            ColorIndex = int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            // No separator or sign is written. A negative index would produce text that the
            // digits-only pattern cannot read back.
            return $"strokec{ColorIndex.ToString()}";
        }
    }
}
