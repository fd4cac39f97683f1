/*
 * Reads the number after "ilvl" into Index and writes it back unchanged, so "ilvl1" gives Index 1
 * and writes "ilvl1" again.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LevelIndex : TokenBase
    {
        internal const string MatchPattern = "ilvl([0-9]+)";

        public override TokenType TokenType => TokenType.LevelIndex;

        public int Index { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Index = int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            return string.Format("ilvl{0}", Index);
        }
    }
}
