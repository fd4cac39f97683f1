/*
 * Maps a code-page control word such as "ansicpg437" or "cpg437" to a flag and a page number, and
 * writes it back in the same form.
 */
namespace Pro.Text.RTF.Tokens
{
    public class CodePage : TokenBase
    {
        internal const string MatchPattern = "(ansi|)cpg([0-9]+)";

        public override TokenType TokenType => TokenType.CodePage;

        public bool IsGlobal { get; set; }

        public int Page { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // An empty first alternative, as in "cpg437", leaves the token non-global.
            IsGlobal = value == "ansi";
            Page = int.Parse(additionalValues[0]);
        }

        protected internal override string ToRawValue()
        {
            return string.Format(IsGlobal ? "ansicpg{0}" : "cpg{0}", Page);
        }
    }
}
