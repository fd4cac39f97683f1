/*
 * Toggles italic: a bare "i" leaves the value empty and sets IsActive, while "i0" clears it;
 * writing reproduces the same two forms.
 */
namespace Pro.Text.RTF.Tokens
{
    public class Italic : TokenBase
    {
        internal const string MatchPattern = "i(0|)";

        public override TokenType TokenType => TokenType.Italic;

        public bool IsActive { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            IsActive = value != "0";
        }

        protected internal override string ToRawValue()
        {
            if (IsActive == false)
            {
                return "i0";
            }

            return "i";
        }
    }
}
