namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Informs the reader that each subsequent call to the <see cref="UnicodeCharacter"/> token should be ignored for
    /// a particular number of characters.  This effectively allows the writer to provide a 'fallback' string to readers
    /// which cannot display Unicode characters.
    /// </summary>
    public class UnicodeCharacterPlaceholder : TokenBase
    {
        /// <summary>
        /// The regular expression that defines how to identify textual instances of this kind of token.
        /// </summary>
        internal const string MatchPattern = "uc([0-9]+)";

        public override TokenType TokenType => TokenType.UnicodeCharacterPlaceholder;

        /// <summary>
        /// The number of characters to skip whenever a <see cref="UnicodeCharacter"/> token is encountered.
        /// </summary>
        public int CharacterCount { get; set; }

        /// <summary>
        /// The pattern admits only digits, so the count is never negative. Digits too large for an
        /// int make int.Parse throw.
        /// </summary>
        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            CharacterCount = int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            // The count is written back unchanged, so a parsed "uc1" is written again as "uc1".
            return $"uc{CharacterCount.ToString()}";
        }
    }
}
