namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Turns on subscript formatting for the text that follows it (it is moved below the baseline and displayed using a
    /// smaller font).
    /// </summary>
    public class Subscript : TokenBase
    {
        /// <summary>
        /// The regular expression that defines how to identify textual instances of this kind of token.
        /// </summary>
        internal const string MatchPattern = "sub([0-9]*)";

        public override TokenType TokenType => TokenType.Subscript;

        /// <summary>
        /// Specifies the desired depth of the subscript - that is, the number of "subscript levels".  This can
        /// technically be used to indicate a recursive subscript, such as <code>{The}T{HE}{T}H{IS}<code>.
        /// </summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// "sub" with no digits gives an empty value, so TryParse fails and Level keeps its default
        /// of 1. Digits that overflow an int also leave Level unchanged.
        /// </summary>
        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            if (int.TryParse(value, out int parsedLevel))
                Level = parsedLevel;
        }

        protected internal override string ToRawValue()
        {
            // Level 1 is written as bare "sub" so it round-trips to the same text. Any other
            // level, including 0, is written with its number, for example "sub2".
            return "sub" + (Level == 1 ? string.Empty : Level.ToString());
        }
    }
}
