namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Describes an expanded color table.
    /// </summary>
    public class ExpandedColorTable : TokenBase
    {
        #region Constants

        /// <summary>
        /// The pattern has no capture group, so matching it never calls ParseRawValue.
        /// </summary>
        internal const string MatchPattern = @"expandedcolortbl";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.ExpandedColorTable; }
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
