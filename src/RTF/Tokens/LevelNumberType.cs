/*
 * Splits a "levelnfc" or "levelnfcn" control word into the IsImportant flag and a NumberType, then
 * rebuilds the same text on writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class LevelNumberType : TokenBase
    {
        internal const string MatchPattern = "levelnfc(n|)([0-9]+)";

        public override TokenType TokenType => TokenType.LevelNumberType;

        public bool IsImportant { get; set; }

        public NumberType Numbering { get; set; }

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            // Only the letter "n" sets the flag; the empty alternative of the first group leaves
            // it false.
            IsImportant = value == "n";
            // For "levelnfcn23", IsImportant is true and Numbering is 23, which is Bullet. The
            // cast does not check the enum, so a number with no member, such as 8, is kept as is.
            Numbering = (NumberType)int.Parse(additionalValues[0]);
        }

        protected internal override string ToRawValue()
        {
            // The number is written from the enum's integer value, so an unlisted number that was
            // read in is written back unchanged.
            return string.Format("levelnfc{0}{1}", IsImportant ? "n" : string.Empty, ((int)Numbering).ToString());
        }

        /// <summary>
        /// Explicit values tie each member to the number after "levelnfc"; renumbering a member
        /// changes both reading and writing.
        /// </summary>
        public enum NumberType
        {
            /// <summary>
            /// Arabic is 0, the default of an unset enum, so a new token writes "levelnfc0".
            /// </summary>
            Arabic = 0,
            UppercaseRomanNumeral = 1,
            LowercaseRomanNumeral = 2,
            UppercaseLetter = 3,
            LowercaseLetter = 4,
            OrdinalNumber = 5,
            CardinalTextNumber = 6,
            OrdinalTextNumber = 7,
            /// <summary>
            /// Values 8 and 9 have no member, so numbering jumps from 7 to 10.
            /// </summary>
            KanjiNumberingWithoutDigit = 10,
            KanjiNumberingWithDigit = 11,
            PhoneticKatakanaCharactersAIUEO = 12,
            PhoneticKatakanaCharactersIROHA = 13,
            DoubleByteCharacter = 14,
            SingleByteCharacter = 15,
            KanjiNumbering3 = 16,
            KanjiNumbering4 = 17,
            CircleNumbering = 18,
            DoubleByteArabicNumbering = 19,
            PhoneticDoubleByteKatakanaCharactersAIUEO = 20,
            PhoneticDoubleByteKatakanaCharactersIROHA = 21,
            ArabicWithLeadingZero = 22,
            Bullet = 23,
            KoreanNumbering2 = 24,
            KoreanNumbering1 = 25,
            ChineseNumbering1 = 26,
            ChineseNumbering2 = 27,
            ChineseNumbering3 = 28,
            ChineseNumbering4 = 29,
            ChineseZodiacNumbering1 = 30,
            ChineseZodiacNumbering2 = 31,
            ChineseZodiacNumbering3 = 32,
            TaiwaneseDoubleByteNumbering1 = 33,
            TaiwaneseDoubleByteNumbering2 = 34,
            TaiwaneseDoubleByteNumbering3 = 35,
            TaiwaneseDoubleByteNumbering4 = 36,
            ChineseDoubleByteNumbering1 = 37,
            ChineseDoubleByteNumbering2 = 38,
            ChineseDoubleByteNumbering3 = 39,
            ChineseDoubleByteNumbering4 = 40,
            KoreanDoubleByteNumbering1 = 41,
            KoreanDoubleByteNumbering2 = 42,
            KoreanDoubleByteNumbering3 = 43,
            KoreanDoubleByteNumbering4 = 44,
            HebrewNonStandardDecimal = 45,
            ArabicAlifBaTah = 46,
            HebrewBiblicalStandard = 47,
            ArabicAbjadStyle = 48,
            HindiVowels = 49,
            HindiConsonants = 50,
            HindiNumbers = 51,
            HindiDescriptive = 52,
            ThaiLetters = 53,
            ThaiNumbers = 54,
            ThaiDescriptive = 55,
            VietnameseDescriptive = 56,
            PageNumberFormat = 57,
            LowercaseRussianAlphabet = 58,
            UppercaseRussianAlphabet = 59,
            LowercaseGreekNumerals = 60,
            UppercaseGreekNumerals = 61,
            TwoLeadingZeros = 62,
            ThreeLeadingZeros = 63,
            FourLeadingZeros = 64,
            LowerCaseTurkishAlphabet = 65,
            UpperCaseTurkishAlphabet = 66,
            LowerCaseBulgarianAlphabet = 67,
            UpperCaseBulgarianAlphabet = 68,
            /// <summary>
            /// NoNumber sits at 255, well apart from the last contiguous member at 68.
            /// </summary>
            NoNumber = 255
        }
    }
}
