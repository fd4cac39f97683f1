namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Turns on superscript formatting for the text that follows it (it is moved above normal text and displayed in a
    /// smaller font).
    /// </summary>
    public class Superscript : TokenBase
    {
        /// <summary>
        /// The regular expression that defines how to identify textual instances of this kind of token.
        /// </summary>
        internal const string MatchPattern = "super([0-9]*)";

        public override TokenType TokenType => TokenType.Superscript;

        /// <summary>
        /// Specifies the desired depth of the superscript - that is, the number of "superscript levels".  This can
        /// technically be used to indicate a recursive superscript, such as <code>{The}t{HE}{t}h{IS}<code>.
        /// </summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// "super" with no digits gives an empty value, so TryParse fails and Level keeps its
        /// default of 1. Digits that overflow an int also leave Level unchanged.
        /// </summary>
        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            if (int.TryParse(value, out int parsedLevel))
                Level = parsedLevel;
        }

        protected internal override string ToRawValue()
        {
            // Level 1 is written as bare "super" so it reads back to the same text. Any other
            // level, including 0, is written with its number, for example "super3".
            return "super" + (Level == 1 ? string.Empty : Level.ToString());
        }
    }
}
