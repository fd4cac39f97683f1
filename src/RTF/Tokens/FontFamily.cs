/*
 * Translates a font-family keyword after "f" into a FamilyType value and back, using two switches
 * that must stay mirror images so every keyword round-trips.
 */
using System;

namespace Pro.Text.RTF.Tokens
{
    public class FontFamily : TokenBase
    {
        internal const string MatchPattern = "f(nil|roman|swiss|modern|script|decor|tech|bidi)";

        public override TokenType TokenType => TokenType.FontFamily;

        public FamilyType Family { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Family = ParseFamilyType(value);
        }

        protected internal override string ToRawValue()
        {
            return string.Format("f{0}", GetFamilyTypeValue());
        }

        /// <summary>
        /// The input is lower-cased first, so "Roman" and "roman" both give FamilyType.Roman; a
        /// keyword not listed throws NotSupportedException rather than falling back to Unknown.
        /// </summary>
        private FamilyType ParseFamilyType(string value)
        {
            switch (value.ToLowerInvariant())
            {
                // "nil" maps to Unknown, and Unknown writes back as "nil", so an unknown family
                // still round-trips.
                case "nil":
                    return FamilyType.Unknown;
                case "roman":
                    return FamilyType.Roman;
                case "swiss":
                    return FamilyType.Swiss;
                case "modern":
                    return FamilyType.Modern;
                case "script":
                    return FamilyType.Script;
                case "decor":
                    return FamilyType.Decorative;
                case "tech":
                    return FamilyType.Technical;
                case "bidi":
                    return FamilyType.Bidirectional;
            }

            throw new NotSupportedException("Unknown family type");
        }

        /// <summary>
        /// Inverse of ParseFamilyType; a FamilyType value outside the eight named members, which
        /// only a cast can produce, throws.
        /// </summary>
        private string GetFamilyTypeValue()
        {
            switch (Family)
            {
                case FamilyType.Unknown:
                    return "nil";
                case FamilyType.Roman:
                    return "roman";
                case FamilyType.Swiss:
                    return "swiss";
                case FamilyType.Modern:
                    return "modern";
                case FamilyType.Script:
                    return "script";
                case FamilyType.Decorative:
                    return "decor";
                case FamilyType.Technical:
                    return "tech";
                case FamilyType.Bidirectional:
                    return "bidi";
            }

            throw new NotSupportedException("Unknown family type");
        }

        /// <summary>
        /// Member order sets the underlying numbers, with zero for Unknown; only the keyword text
        /// is written, so reordering members does not change the output.
        /// </summary>
        public enum FamilyType
        {
            Unknown,
            Roman,
            Swiss,
            Modern,
            Script,
            Decorative,
            Technical,
            Bidirectional
        }
    }
}
