/*
 * Represents the parameterless tqdec control word; the anchored match means it cannot collide with
 * tqc or tqr.
 */
namespace Pro.Text.RTF.Tokens
{
    public class TabStopDecimal : TokenBase
    {
        #region Constants

        internal const string MatchPattern = @"tqdec";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.TabStopDecimal; }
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
