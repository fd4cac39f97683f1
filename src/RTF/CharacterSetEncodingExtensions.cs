/*
 * Maps a numeric RTF font character-set value to the .NET Encoding for that character set, through
 * the GetEncoding extension on int. Each encoding is fetched once into a static field by code page
 * number, so a lookup just returns a shared instance.
 */
using System;
using System.Text;

namespace Pro.Text.RTF
{
    public static class CharacterSetEncodingExtensions
    {
        /// <summary>
        /// All of these fields are created when the class is first used. If the runtime cannot
        /// supply any of these code pages, that first use fails with a type initialization error,
        /// whichever character set was asked for.
        /// </summary>
        private static readonly Encoding ANSI = Encoding.GetEncoding(1252);

        private static readonly Encoding MacRoman = Encoding.GetEncoding(10000);

        /// <summary>
        /// The Mac code pages sit in the 10000 range, and each one matches the Mac case of the same
        /// name in the switch.
        /// </summary>
        private static readonly Encoding MacShiftJis = Encoding.GetEncoding(10001);

        private static readonly Encoding MacHangul = Encoding.GetEncoding(10003);

        private static readonly Encoding MacGB2312 = Encoding.GetEncoding(10008);

        private static readonly Encoding MacBig5 = Encoding.GetEncoding(10002);

        private static readonly Encoding MacHebrew = Encoding.GetEncoding(10005);

        private static readonly Encoding MacArabic = Encoding.GetEncoding(10004);

        private static readonly Encoding MacGreek = Encoding.GetEncoding(10006);

        private static readonly Encoding MacTurkish = Encoding.GetEncoding(10081);

        private static readonly Encoding MacThai = Encoding.GetEncoding(10021);

        private static readonly Encoding MacEastEurope = Encoding.GetEncoding(10029);

        private static readonly Encoding MacRussian = Encoding.GetEncoding(10007);


        private static readonly Encoding ShiftJis = Encoding.GetEncoding(932);

        private static readonly Encoding Hangul = Encoding.GetEncoding(949);

        private static readonly Encoding Johab = Encoding.GetEncoding(1361);


        private static readonly Encoding GB2312 = Encoding.GetEncoding(936);

        private static readonly Encoding Big5 = Encoding.GetEncoding(950);

        private static readonly Encoding Greek = Encoding.GetEncoding(1253);

        private static readonly Encoding Turkish = Encoding.GetEncoding(1254);

        private static readonly Encoding Vietnamese = Encoding.GetEncoding(1258);


        private static readonly Encoding Hebrew = Encoding.GetEncoding(1255);

        private static readonly Encoding Arabic = Encoding.GetEncoding(1256);

        private static readonly Encoding Baltic = Encoding.GetEncoding(1257);

        private static readonly Encoding Russian = Encoding.GetEncoding(1251);

        private static readonly Encoding Thai = Encoding.GetEncoding(874);

        private static readonly Encoding EastEurope = Encoding.GetEncoding(1250);

        /// <summary>
        /// 437 and 850 are the DOS/OEM code pages returned for character sets 254 and 255.
        /// </summary>
        private static readonly Encoding PC437 = Encoding.GetEncoding(437);

        private static readonly Encoding OEM = Encoding.GetEncoding(850);


        /// <summary>
        /// Values not listed below, such as 3 or 82, throw NotSupportedException, so callers
        /// reading arbitrary documents must handle it.
        /// </summary>
        public static Encoding GetEncoding(this int characterSet)
        {
            switch (characterSet)
            {
                case 0: // ANSI
                    return ANSI;
                // Both Default and Symbol return Encoding.Default, whatever the runtime reports
                // for it, rather than a fixed code page.
                case 1: // Default
                case 2: // Symbol
                    return Encoding.Default;
                case 77: // Mac Roman
                    return MacRoman;
                case 78: // Mac Shift Jis
                    return MacShiftJis;
                case 79: // Mac Hangul
                    return MacHangul;
                case 80: // Mac GB2312
                    return MacGB2312;
                case 81: // Mac Big5
                    return MacBig5;
                case 83: // Mac Hebrew
                    return MacHebrew;
                case 84: // Mac Arabic
                    return MacArabic;
                case 85: // Mac Greek
                    return MacGreek;
                case 86: // Mac Turkish
                    return MacTurkish;
                case 87: // Mac Thai
                    return MacThai;
                case 88: // Mac East Europe
                    return MacEastEurope;
                case 89: // Mac Russian
                    return MacRussian;
                case 128: // Shift Jis
                    return ShiftJis;
                case 129: // Hangul
                    return Hangul;
                case 130: // Johab
                    return Johab;
                case 134: // GB2312
                    return GB2312;
                case 136: // Big5
                    return Big5;
                case 161: // Greek
                    return Greek;
                case 162: // Turkish
                    return Turkish;
                case 163: // Vietnamese
                    return Vietnamese;
                case 177: // Hebrew
                    return Hebrew;
                case 178: // Arabic
                    return Arabic;
                case 186: // Baltic
                    return Baltic;
                case 204: // Russian
                    return Russian;
                case 222: // Thai
                    return Thai;
                case 238: // East Europe
                    return EastEurope;
                case 254: // PC437
                    return PC437;
                case 255: // OEM
                    return OEM;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
