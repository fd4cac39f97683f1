using System;

namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Turns on underline format for the text that follows it, rendering the underline with a style determined by an
    /// <see cref="Pro.Text.BarType"/> value.
    /// </summary>
    public class Underline : TokenBase
    {
        /// <summary>
        /// The regular expression that defines how to identify textual instances of this kind of token.
        /// </summary>
        internal const string MatchPattern = "ul(0|none|d|dash|dashd|dashdd|)";

        public override TokenType TokenType => TokenType.Underline;

        /// <summary>
        /// Specifies which type of underline formatting is used by the runs which follow this token.
        /// </summary>
        public BarType UnderlineType { get; set; }

        /// <summary>
        /// The cases here must cover every alternative in MatchPattern. Any value outside the
        /// pattern reaches the default branch and throws.
        /// </summary>
        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            switch (value)
            {
                case "0":
                case "none":
                    UnderlineType = BarType.None;
                    break;

                case "d":
                    UnderlineType = BarType.Dot;
                    break;

                case "dash":
                    UnderlineType = BarType.Dash;
                    break;

                case "dashd":
                    UnderlineType = BarType.DotDash;
                    break;

                case "dashdd":
                    UnderlineType = BarType.DotDotDash;
                    break;

                // The empty alternative at the end of the pattern lets a bare "ul" match with an
                // empty group, which means a solid underline.
                case "": // plain underline (empty string from match)
                    UnderlineType = BarType.Solid;
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        protected internal override string ToRawValue()
        {
            return $"ul{GetUnderlineTypeValue()}";
        }

        /// <summary>
        /// This must stay the inverse of ParseRawValue so each BarType writes text that parses back
        /// to the same value. "0" and "none" both read as None, but None is always written as "0".
        /// </summary>
        private string GetUnderlineTypeValue()
        {
            switch (UnderlineType)
            {
                case BarType.None: return "0";
                case BarType.Solid: return string.Empty;
                case BarType.Dot: return "d";
                case BarType.Dash: return "dash";
                case BarType.DotDash: return "dashd";
                case BarType.DotDotDash: return "dashdd";

                // A BarType cast from an integer outside the named members throws here instead of
                // writing an unreadable control word.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
