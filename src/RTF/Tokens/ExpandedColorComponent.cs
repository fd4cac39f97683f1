namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Marks a component of an expanded table color.
    /// </summary>
    public class ExpandedColorComponent : TokenBase
    {
        #region Constants

        /// <summary>
        /// A bare "c" followed by digits; any token with a longer name is told apart only by the
        /// anchored full match.
        /// </summary>
        internal const string MatchPattern = @"c([0-9]+)";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.ExpandedColorComponent; }
        }

        public double Value { get; set; }

        #endregion

        #region TokenBase Overrides

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // The raw value is scaled down by 100000, so c50000 gives 0.5; writing back multiplies
            // again and rounds, so the number read is written back.
            Value = double.Parse(value) / Constants.ExpandedColorMultiplier;
        }

        protected internal override string ToRawValue()
        {
            return $"c{(long)System.Math.Round(Value * Constants.ExpandedColorMultiplier)}";
        }

        #endregion
    }
}
