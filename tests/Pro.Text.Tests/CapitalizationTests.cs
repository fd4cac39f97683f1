/*
 * Checks CapitalizationType.CapitalizeText against fixed strings: each type on one sentence,
 * title-case rules on harder sentences, and an enum value with no named member.
 */
using System;
using Pro.Text;
using Xunit;

namespace Pro.Text.Tests
{
	public class CapitalizationTests
	{
		/// <summary>
		/// SmallCaps leaves the text as None does. StartCase capitalizes every word and lowers the
		/// rest of it, so LORD becomes Lord. TitleCase does the same but keeps of and the lower in
		/// mid-sentence.
		/// </summary>
		[Theory]
		[InlineData(CapitalizationType.None, "the lord of the rings", "the lord of the rings")]
		[InlineData(CapitalizationType.SmallCaps, "the lord of the rings", "the lord of the rings")]
		[InlineData(CapitalizationType.AllCaps, "the lord of the rings", "THE LORD OF THE RINGS")]
		[InlineData(CapitalizationType.StartCase, "the LORD of the rings", "The Lord Of The Rings")]
		[InlineData(CapitalizationType.TitleCase, "the LORD of the rings", "The Lord of the Rings")]
		public void TextIsCapitalizedByType(CapitalizationType type, string text, string expected)
		{
			Assert.Equal(expected, type.CapitalizeText(text));
		}

		/// <summary>
		/// By these cases, joining words stay lower inside the text but are capitalized when they
		/// come first, after a colon or after an opening parenthesis. Hyphenated parts are cased
		/// one by one, words joined by a slash are both capitalized, and addresses, file names and
		/// iPhone keep their case.
		/// </summary>
		[Theory]
		[InlineData("a tale of two cities", "A Tale of Two Cities")]
		[InlineData("part one: of mice", "Part One: Of Mice")]
		[InlineData("a state-of-the-art design", "A State-of-the-Art Design")]
		[InlineData("either and/or neither", "Either And/Or Neither")]
		[InlineData("(the end of days)", "(The End of Days)")]
		[InlineData("mail me@example.com about iPhone and readme.txt", "Mail me@example.com About iPhone and readme.txt")]
		public void TitleCaseKeepsJoiningWordsLowerAndSpecialWordsAsTheyAre(string text, string expected)
		{
			Assert.Equal(expected, CapitalizationType.TitleCase.CapitalizeText(text));
		}

		/// <summary>
		/// 99 names no member, so CapitalizeText must throw NotSupportedException rather than
		/// return the text.
		/// </summary>
		[Fact]
		public void UnknownTypeIsNotSupported()
		{
			Assert.Throws<NotSupportedException>(() => ((CapitalizationType)99).CapitalizeText("text"));
		}
	}
}
