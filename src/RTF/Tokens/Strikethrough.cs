/*
 * Toggles strikethrough: a bare "strike" leaves the value empty and sets IsActive, "strike0"
 * clears it, and writing emits whichever of the two forms applies.
 */
namespace Pro.Text.RTF.Tokens
{
    public class Strikethrough : TokenBase
    {
        internal const string MatchPattern = "strike(0|)";

        public override TokenType TokenType => TokenType.Strikethrough;

        public bool IsActive { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            IsActive = value != "0";
        }

        protected internal override string ToRawValue()
        {
            if (IsActive == false)
            {
                return "strike0";
            }

            return "strike";
        }
    }
}
