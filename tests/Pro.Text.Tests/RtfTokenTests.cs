/*
 * Tests the RTF token layer: TokenReader.Parse builds a Group tree, TokenWriter.WriteDocument
 * turns it back into identical text, and the RTF ListTable maps a numbering scheme to its number
 * type.
 */
using System;
using System.Linq;
using Pro.Text;
using Pro.Text.RTF;
using Pro.Text.RTF.Tokens;
using Xunit;

namespace Pro.Text.Tests
{
	public class RtfTokenTests
	{
		[Fact]
		public void TokensAreReadAndWrittenBack()
		{
			const string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs24 Plain {\b bold}, then\tab end\par}";

			Assert.Equal(rtf, TokenWriter.WriteDocument(TokenReader.Parse(rtf)));
		}

		/// <summary>
		/// A raw tab character becomes a TabCharacter token that ends the text or the \b before it,
		/// and it is written back as \tab. Skip(1) drops the token for \rtf1.
		/// </summary>
		[Fact]
		public void LiteralTabEndsTheTextOrControlWordBeforeIt()
		{
			Group root = TokenReader.Parse("{\\rtf1 Item\tPrice\\b\tx}");

			Assert.Equal(
				new[] { TokenType.PlainText, TokenType.TabCharacter, TokenType.PlainText, TokenType.Bold, TokenType.TabCharacter, TokenType.PlainText },
				root.Tokens.Skip(1).Select(t => t.TokenType).ToArray());
			Assert.Equal("{\\rtf1 Item\\tab Price\\b\\tab x}", TokenWriter.WriteDocument(root));
		}

		/// <summary>
		/// Content before the opening brace must make Parse throw.
		/// </summary>
		[Fact]
		public void TextBeforeTheFirstGroupIsRefused()
		{
			Assert.ThrowsAny<Exception>(() => TokenReader.Parse("text{\\rtf1}"));
		}

		/// <summary>
		/// The NumberingScheme given to AddLevel must come out as the matching
		/// LevelNumberType.NumberType.
		/// </summary>
		[Fact]
		public void LowercaseLetterListsAreWrittenAsLowercaseLetters()
		{
			var table = new RTF.ListTable();
			table.AddList(0);
			table.AddLevel(0, FollowType.Tab, NumberingScheme.LowercaseLetter, "{0}.", false, 1);

			Assert.Equal(LevelNumberType.NumberType.LowercaseLetter, table.GetListData(0).Levels[0].NumberType);
		}
	}
}
