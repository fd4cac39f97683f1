namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Represents the CMYK color space.
    /// </summary>
    public class ColorSpaceCMYK : TokenBase
    {
        #region Constants

        /// <summary>
        /// The pattern has no capture group, so matching it never calls ParseRawValue.
        /// </summary>
        internal const string MatchPattern = @"cscmyk";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.ColorSpaceCMYK; }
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
