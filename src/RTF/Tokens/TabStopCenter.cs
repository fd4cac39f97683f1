/*
 * Represents the parameterless tqc control word; it carries no position and is written back as the
 * matched text.
 */
namespace Pro.Text.RTF.Tokens
{
    public class TabStopCenter : TokenBase
    {
        #region Constants

        internal const string MatchPattern = @"tqc";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.TabStopCenter; }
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
