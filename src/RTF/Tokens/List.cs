/*
 * A keyword-only token; MatchPattern "list" doubles as the written text.
 */
namespace Pro.Text.RTF.Tokens
{
    public class List : TokenBase
    {
        internal const string MatchPattern = "list";

        public override TokenType TokenType => TokenType.List;

        protected internal override string ToRawValue()
        {
            return MatchPattern;
        }
    }
}
