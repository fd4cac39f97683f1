namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Represents the grayscale color space.
    /// </summary>
    public class ColorSpaceGrayscale : TokenBase
    {
        #region Constants

        /// <summary>
        /// The pattern has no capture group, so matching it never calls ParseRawValue.
        /// </summary>
        internal const string MatchPattern = @"csgray";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.ColorSpaceGrayscale; }
        }

        #endregion

        #region TokenBase Overrides

        protected internal override string ToRawValue()
        {
            return MatchPattern;
        }

        #endregion
    }
}
