/*
 * Splits the "leveljc" and "leveljcn" forms into the IsImportant flag and a JustificationType, and
 * rebuilds the same form on writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LevelJustification : TokenBase
    {
        internal const string MatchPattern = "leveljc(n|)([0-9]+)";

        public override TokenType TokenType => TokenType.LevelJustification;

        public bool IsImportant { get; set; }

        public JustificationType Justification { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            IsImportant = value == "n";
            // The cast does not check the range, so "leveljc7" keeps 7 and writes back "leveljc7".
            Justification = (JustificationType)int.Parse(additionalValues[0]);
        }

        protected internal override string ToRawValue()
        {
            return string.Format("leveljc{0}{1}", IsImportant ? "n" : string.Empty, ((int)Justification));
        }

        /// <summary>
        /// Values follow member order: 0 is Left, 1 is Center and 2 is Right.
        /// </summary>
        public enum JustificationType
        {
            Left,
            Center,
            Right
        }
    }
}
