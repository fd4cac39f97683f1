/*
 * Represents the parameterless lquote control word, which reads and writes as the same text.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LeftQuote : TokenBase
    {
        #region Constants

        internal const string MatchPattern = @"lquote";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.LeftQuote; }
        }

        #endregion

        #region TokenBase Overrides

        /// <summary>
        /// The pattern has no capture group, so TokenProvider never calls ParseRawValue for this
        /// token.
        /// </summary>
        protected internal override string ToRawValue()
        {
            return MatchPattern;
        }

        #endregion
    }
}
