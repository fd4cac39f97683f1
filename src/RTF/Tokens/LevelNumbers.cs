/*
 * A keyword-only token whose MatchPattern "levelnumbers" is also the exact text it writes.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LevelNumbers : TokenBase
    {
        internal const string MatchPattern = "levelnumbers";

        public override TokenType TokenType => TokenType.LevelNumbers;

        protected internal override string ToRawValue()
        { 
            return MatchPattern;
        }
    }
}
