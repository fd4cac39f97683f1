namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Represents the SRGB color space.
    /// </summary>
    public class ColorSpaceSRGB : TokenBase
    {
        #region Constants

        /// <summary>
        /// The pattern has no capture group, so matching it never calls ParseRawValue.
        /// </summary>
        internal const string MatchPattern = @"cssrgb";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.ColorSpaceSRGB; }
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
