/*
 * Holds literal text; when parsing, it takes the single escaped backslash or brace as Text and
 * passes the rest back as unconsumed data.
 */
namespace Pro.Text.RTF.Tokens
{
    public class PlainText : TokenBase
    {
        internal const string MatchPattern = @"(\\|\{|\})(.*)";

        public override TokenType TokenType => TokenType.PlainText;

        public override bool IsText => true;

        public string Text { get; set; }

        public PlainText()
            : this(string.Empty)
        { }

        public PlainText(string text)
        {
            Text = text;
        }

        protected internal override void ParseRawValue(string value, string[] additionalValues, out string unconsumedData)
        {
            unconsumedData = additionalValues[0];
            Text = value;
        }

        protected internal override string ToRawValue()
        {
            // The backslash is replaced first so that the backslashes added before braces are not
            // doubled; "a{b" becomes "a\{b".
            return Text.Replace("\\", @"\\").Replace("{", @"\{").Replace("}", @"\}");
        }
    }
}
