/*
 * A keyword-only token: the MatchPattern text "leveltext" is both what matches and what is
 * written.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LevelText : TokenBase
    {
        internal const string MatchPattern = "leveltext";

        public override TokenType TokenType => TokenType.LevelText;

        protected internal override string ToRawValue()
        {
            return MatchPattern;
        }
    }
}
