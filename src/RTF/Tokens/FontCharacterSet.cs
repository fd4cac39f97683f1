/*
 * Reads the number after "fcharset" into CharacterSet and writes it back unchanged, carrying the
 * character-set value through without interpreting it.
 */
namespace Pro.Text.RTF.Tokens
{
    public class FontCharacterSet : TokenBase
    {
        internal const string MatchPattern = "fcharset([0-9]+)";

        public override TokenType TokenType => TokenType.FontCharacterSet;

        public int CharacterSet { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            CharacterSet = int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            return string.Format("fcharset{0}", CharacterSet);
        }
    }
}
