using Pro.Text.RTF.Tokens;
using System.Linq;
using System.Text;

namespace Pro.Text.RTF
{
	/// <summary>
	/// Provides methods for writing RTF data.
	/// </summary>
	public static class TokenWriter
	{
		#region Methods

		/// <summary>
		/// Writes the specified document to RTF.
		/// </summary>
		/// <param name="rootGroup">The document to write.</param>
		/// <returns>The RTF</returns>
		public static string WriteDocument(Group rootGroup)
		{
			return WriteGroup(rootGroup);
		}

		/// <summary>
		/// Writes the specified group.
		/// </summary>
		/// <param name="group">The group to write.</param>
		/// <returns>The group RTF.</returns>
		private static string WriteGroup(Group group)
		{
			// An empty group is written as nothing at all, without braces.
			if (!group.Tokens.Any())
			{
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder();

			builder.Append("{");

			for (int i = 0; i < group.Tokens.Count; i++)
			{
				// The previous token is needed so that a space can separate a control word from
				// the text after it.
				IToken lastToken = i >= 1 ? group.Tokens.ElementAt(i - 1) : null;
				IToken token = group.Tokens[i];

				if (token.IsText)
				{
					// Only a control word is followed by a space; none is added at the start of a
					// group or after a group or delimiter, where the reader would keep it as text.
					if (lastToken is TokenBase && !lastToken.IsText)
					{
						builder.Append(" ");
					}
				}

				switch (token.TokenType)
				{
					case TokenType.Group:
						builder.Append(WriteGroup((Group)token));
						break;
					case TokenType.PlainText:
						builder.Append(((PlainText)token).ToRawValue());
						break;
					case TokenType.GroupDelimiter:
						builder.Append(";");
						break;
					default:
						if (token is TokenBase tokenBase)
						{
							// Any TokenBase gets a leading backslash; any other IToken kind is
							// silently left out.
							builder.Append($"\\{tokenBase.ToRawValue()}");
						}
						break;
				}
			}

			builder.Append("}");

			return builder.ToString();
		}

		#endregion
	}
}
