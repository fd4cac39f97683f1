/*
 * Represents the parameterless tqr control word; it has no capture group, so nothing is parsed.
 */
namespace Pro.Text.RTF.Tokens
{
    public class TabStopRight : TokenBase
    {
        #region Constants

        internal const string MatchPattern = @"tqr";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.TabStopRight; }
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
