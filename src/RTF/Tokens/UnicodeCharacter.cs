/*
 * Reads a signed decimal after "u" as one UTF-16 code unit and returns any trailing text as
 * unconsumed data.
 */
namespace Pro.Text.RTF.Tokens
{
    public class UnicodeCharacter : TokenBase
    {
        internal const string MatchPattern = "u(-?[0-9]+)(.*)";

        public override TokenType TokenType => TokenType.UnicodeCharacter;

        public char Character { get; set; }

        protected internal override void ParseRawValue(string value, string[] additionalValues, out string unconsumedData)
        {
            unconsumedData = additionalValues[0];
            // Negative values wrap: "u-4" gives the char 0xFFFC, and the (short) cast on writing
            // turns it back into "u-4".
            Character = (char)int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            return string.Format("u{0}", (short)Character);
        }
    }
}
