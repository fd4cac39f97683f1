namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Represents the generic RGB color space.
    /// </summary>
    public class ColorSpaceGenericRGB : TokenBase
    {
        #region Constants

        /// <summary>
        /// The pattern has no capture group, so matching it never calls ParseRawValue.
        /// </summary>
        internal const string MatchPattern = @"csgenericrgb";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.ColorSpaceGenericRGB; }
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
