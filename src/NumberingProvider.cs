using System;
using System.Globalization;
using System.Text;

namespace Pro.Text
{
	/// <summary>
	/// Writes the numbers of list items in each <see cref="NumberingScheme"/>.
	/// </summary>
	public static class NumberingProvider
	{
		#region Constants

		private const string UppercaseLatinAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// The Russian alphabet as used for numbering: ё, й, ъ, ы and ь are left out, because
		/// they do not stand on their own as item letters.
		/// </summary>
		private const string UppercaseRussianAlphabet = "АБВГДЕЖЗИКЛМНОПРСТУФХЦЧШЩЭЮЯ";

		/// <summary>
		/// The 24 letters of the Greek alphabet, without the final form of sigma.
		/// </summary>
		private const string UppercaseGreekAlphabet = "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩ";

		private static readonly int[] RomanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		private static readonly string[] RomanSymbols = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		#endregion

		#region Methods

		/// <summary>
		/// Gets the text of a number in the given numbering scheme: 1, 01, 1st, I, i, A, a, а, А,
		/// α or Α for 1. Letters run through the alphabet and then repeat, so 27 in the Latin
		/// alphabet is AA and 53 is AAA. Roman numerals and letters have no form for numbers below
		/// 1; those are written in arabic digits.
		/// </summary>
		/// <param name="number">The number.</param>
		/// <param name="scheme">The numbering scheme.</param>
		/// <returns>The number as text.</returns>
		public static string GetNumberString(int number, NumberingScheme scheme)
		{
			switch (scheme)
			{
				case NumberingScheme.ArabicWithLeadingZero:
					return number.ToString("00", CultureInfo.InvariantCulture);
				case NumberingScheme.OrdinalNumber:
					return number.ToString(CultureInfo.InvariantCulture) + GetOrdinalSuffix(number);
			}

			if (number < 1)
			{
				return number.ToString(CultureInfo.InvariantCulture);
			}

			switch (scheme)
			{
				case NumberingScheme.UppercaseRomanNumeral:
					return GetRomanNumeral(number);
				case NumberingScheme.LowercaseRomanNumeral:
					return GetRomanNumeral(number).ToLowerInvariant();
				case NumberingScheme.UppercaseLetter:
					return GetLetters(number, UppercaseLatinAlphabet);
				case NumberingScheme.LowercaseLetter:
					return GetLetters(number, UppercaseLatinAlphabet).ToLowerInvariant();
				case NumberingScheme.UppercaseRussianAlphabet:
					return GetLetters(number, UppercaseRussianAlphabet);
				case NumberingScheme.LowercaseRussianAlphabet:
					return GetLetters(number, UppercaseRussianAlphabet).ToLowerInvariant();
				case NumberingScheme.UppercaseGreekNumerals:
					return GetLetters(number, UppercaseGreekAlphabet);
				case NumberingScheme.LowercaseGreekNumerals:
					return GetLetters(number, UppercaseGreekAlphabet).ToLowerInvariant();
				default:
					return number.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// st, nd and rd for numbers ending in 1, 2 and 3, except 11, 12 and 13 (and 111 and so on),
		/// which take th like all others.
		/// </summary>
		private static string GetOrdinalSuffix(int number)
		{
			int lastTwoDigits = Math.Abs(number % 100);
			if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
			{
				return "th";
			}

			switch (lastTwoDigits % 10)
			{
				case 1: return "st";
				case 2: return "nd";
				case 3: return "rd";
				default: return "th";
			}
		}

		/// <summary>
		/// Numbers of 4000 and above are written with as many M's as their thousands.
		/// </summary>
		private static string GetRomanNumeral(int number)
		{
			var builder = new StringBuilder();
			for (int i = 0; i < RomanValues.Length; i++)
			{
				while (number >= RomanValues[i])
				{
					builder.Append(RomanSymbols[i]);
					number -= RomanValues[i];
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The letter at (number - 1) modulo the alphabet's length, repeated once for each pass
		/// through the alphabet: with 26 letters, 1 is A, 26 is Z, 27 is AA and 28 is BB.
		/// </summary>
		private static string GetLetters(int number, string alphabet)
		{
			int index = number - 1;
			return new string(alphabet[index % alphabet.Length], index / alphabet.Length + 1);
		}

		#endregion
	}
}
