/*
 * Turns RTF text into nested Group objects in one pass over the characters. ReadGroup collects
 * characters in a buffer and uses a flag to tell whether the buffer holds a control word (after a
 * backslash) or plain text. Braces, backslashes, semicolons, spaces, line breaks and tabs flush
 * the buffer as a token or as text. The first opening brace starts the current group, and later
 * ones recurse with the same shared index. A closing brace returns the group, or null for an
 * extended group with an unrecognised control word, which the caller drops. Running out of input
 * before the closing brace throws.
 */
using Pro.Text.RTF.Tokens;
using System;
using System.Linq;

namespace Pro.Text.RTF
{
	/// <summary>
	/// Provides methods for reading RTF data.
	/// </summary>
	public static class TokenReader
	{
		#region Methods

		/// <summary>
		/// Reads the specified RTF data.
		/// </summary>
		/// <param name="rtfData">The RTF data to read.</param>
		/// <returns>The parsed root group.</returns>
		public static Group Parse(string rtfData)
		{
			var index = 0;
			// Only the root group is read; text after its closing brace is ignored. Spaces and
			// line breaks before the first brace are skipped, while a backslash, semicolon or
			// ordinary character before it throws.
			return ReadGroup(rtfData, ref index);
		}

		/// <summary>
		/// Reads the specified RTF data from a sub-group.
		/// </summary>
		/// <param name="rtfData">The RTF data to read.</param>
		/// <param name="index">The index within the string to start reading at.</param>
		/// <returns>The parsed data.</returns>
		private static Group ReadGroup(string rtfData, ref int index)
		{
			string read = string.Empty;
			var isControl = false;
			Group group = null;
			var isGroupValid = true;
			// Set only when the group's first token is an extended marker; an unknown control word
			// in such a group then invalidates the whole group.
			var isExtended = false;

			#region Methods

			void ensureGroupStarted()
			{
				if (group == null)
				{
					throw new Exception("RTF group malformed: group never started");
				}
			}

			bool hasText()
			{
				return !string.IsNullOrEmpty(read);
			}

			void addText()
			{
				group.Tokens.Add(new PlainText(read));
				read = string.Empty;
			}

			// The buffer is parsed as one control word. If the token hands back unconsumed data,
			// it is parsed again as a control word when it starts with a backslash, or else added
			// as plain text, and wasTokenText reports true.
			void addToken(out bool wasTokenText)
			{				
				wasTokenText = false;
				var token = TokenProvider.ParseToken(read, out string unconsumed);
				if (token != null)
				{
					wasTokenText = token.IsText;

					if (token.TokenType == TokenType.ExtendedMarker && !group.Tokens.Any())
					{
						isExtended = true;
					}
					group.Tokens.Add(token);

					read = unconsumed;
					if (hasText())
					{
						if (read.StartsWith("\\"))
						{
							addToken(out wasTokenText);
						}
						else
						{
							addText();
							wasTokenText = true;
						}
					}
				}
				else
				{
					// An unrecognised control word is discarded, except that it makes an extended
					// group invalid.
					read = string.Empty;

					//If this group is extended (not yet supported by this library,)
					//then ignore the group.
					if (isExtended)
					{
						isGroupValid = false;
						isExtended = false;
					}
				}

				// After any control word the scanner is back in text mode.
				isControl = false;
			}

			#endregion

			while (index < rtfData.Length)
			{
				char nextChar = rtfData[index];

				switch (nextChar)
				{
					case '{':
						// A brace right after a bare backslash is escaped: it is put in the
						// control buffer rather than opening or closing a group.
						if (isControl && !hasText())
						{
							read += nextChar;
						}
						else
						{
							if (hasText())
							{
								if (isControl)
								{
									addToken(out bool isText);
								}
								else
								{
									addText();
								}
							}

							// The nested call starts at this same brace and returns with the index
							// on its closing brace, which the index++ below then steps past.
							if (group != null)
							{
								Group subGroup = ReadGroup(rtfData, ref index);
								// An ignored extended group comes back as null and is left out.
								if (subGroup != null)
								{
									group.Tokens.Add(subGroup);
								}
							}
							else
							{
								group = new Group();
							}
						}
						break;
					case '}':
						if (isControl && !hasText())
						{
							read += nextChar;
						}
						else
						{
							if (hasText())
							{
								if (isControl)
								{
									addToken(out bool isText);
								}
								else
								{
									addText();
								}
							}
							else
							{
								ensureGroupStarted();
							}

							if (!isGroupValid)
							{
								return null;
							}
							// The index stays on this brace so that the caller's loop advances
							// past it.
							return group;
						}
						break;
					case '\\':
						// In control mode a backslash either ends the previous word, as in "\b\i",
						// or with an empty buffer forms an escaped backslash kept in the buffer.
						if (isControl)
						{
							if (hasText())
							{
								addToken(out bool isText);
							}
							else
							{
								read += nextChar;
							}
						}
						else
						{
							if (hasText())
							{
								addText();
							}
							else
							{
								ensureGroupStarted();
							}
						}
						isControl = true;
						break;
                    // A semicolon is never treated as escaped: it flushes the buffer and always
                    // adds a GroupDelimiter.
                    case ';':
                        if (hasText())
                        {
                            if (isControl)
                            {
                                addToken(out bool isText);
                            }
                            else
                            {
                                addText();
                            }
                        }
                        else
                        {
                            ensureGroupStarted();
                        }
                        group.Tokens.Add(new GroupDelimiter());
                        break;
					case ' ':
						if (group != null)
						{
							if (isControl)
							{
                                // A space ends a control word and is normally consumed. If the
                                // word produced text, the index is stepped back so the space is
                                // read again in text mode and kept.
                                addToken(out bool isText);
                                if (isText)
                                {
                                    index = index - 1;
                                }
							}
							else
							{
								read += nextChar;
							}
						}
						break;
					case '\n':
					case '\r':
						// Line breaks flush the buffer but are never stored as text; a backslash
						// directly followed by a line break makes a ParagraphBreak.
						if (hasText())
						{
							if (isControl)
							{
								addToken(out bool isText);								
							}
							else
							{
								addText();
							}
						}
						else if (isControl)
						{
							group.Tokens.Add(new ParagraphBreak());
							isControl = false;
						}
						break;
					case '\t':
						if (hasText() && isControl)
							addToken(out _);
						else if (hasText())
							addText();
						group.Tokens.Add(new TabCharacter());
						break;
					default:
						// Any other character is buffered as part of either a control word name or
						// text, depending on the mode.
						ensureGroupStarted();
						read += nextChar;
						break;
				}

				index++;
			}

			// if we've reached this point of the function, we haven't seen a closing bracket,
			// and so the group structure of our document is malformed
			throw new Exception("RTF group malformed");
		}

		#endregion
	}
}
