/*
 * Maps the digit after "slmult" to Absolute or Multiple and back, through two switches that must
 * stay in step.
 */
using System;

namespace Pro.Text.RTF.Tokens
{
    public class LineSpacingMode : TokenBase
    {
        internal const string MatchPattern = "slmult([0-9]+)";

        public override TokenType TokenType => TokenType.LineSpacingMode;

        public SpacingMode Mode { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // The switch compares strings, so only exactly "0" or "1" is accepted; "slmult2" or
            // "slmult01" matches the pattern but throws NotSupportedException.
            switch (value)
            {
                case "0":
                    Mode = SpacingMode.Absolute;
                    break;
                case "1":
                    Mode = SpacingMode.Multiple;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        protected internal override string ToRawValue()
        {
            return string.Format("slmult{0}", GetSpacingModeValue());
        }
      
        /// <summary>
        /// A SpacingMode value outside the two members, which only a cast can produce, throws
        /// rather than writing a number.
        /// </summary>
        private string GetSpacingModeValue()
        {
            switch (Mode)
            {
                case SpacingMode.Absolute:
                    return "0";
                case SpacingMode.Multiple:
                    return "1";
                default:
                    throw new NotSupportedException();
            }
        }

        public enum SpacingMode
        {
            Absolute,
            Multiple
        }
    }
}
