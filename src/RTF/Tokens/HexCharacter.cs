/*
 * Reads two hex digits after an apostrophe into one byte and hands any trailing text back as
 * unconsumed data.
 */
using System.Globalization;

namespace Pro.Text.RTF.Tokens
{
    public class HexCharacter : TokenBase
    {
        internal const string MatchPattern = @"'([a-fA-F0-9]{2})(.*)";

        public override TokenType TokenType => TokenType.HexCharacter;

        public override bool IsText => true;

        public byte EncodedCharacter { get; set; }

        protected internal override void ParseRawValue(string value, string[] additionalValues, out string unconsumedData)
        {
            // For "'e9abc", the byte is 0xE9 and "abc" is returned for further parsing.
            unconsumedData = additionalValues[0];
            EncodedCharacter = byte.Parse(value, NumberStyles.HexNumber);
        }

        protected internal override string ToRawValue()
        {
            // Writes two lowercase hex digits, so 0xE9 becomes "'e9" whatever case was read.
            return string.Format("'{0:x2}", EncodedCharacter);
        }
    }
}
