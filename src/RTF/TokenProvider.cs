/*
 * Builds a table of token kinds by reflection once, then maps the raw text of a control word to a
 * token object. The static constructor takes each type in the executing assembly whose direct base
 * class is TokenBase and that has a static non-public string field named MatchPattern. It compiles
 * that pattern anchored at both ends, so it must match the whole control word. ParseToken tries
 * the entries in table order and returns a new instance of the first type whose pattern matches.
 * It hands the capture groups to ParseRawValue.
 */
using Pro.Common.Reflection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

namespace Pro.Text.RTF
{
	internal static class TokenProvider
	{
		#region Constants

		private const string MatchPatternConstant = "MatchPattern";

		#endregion

		#region Types

		[DebuggerDisplay("{TokenClassType, nq}")]
		private class TokenInfo
		{
			#region Properties

			public Regex MatchRegex { get; }

			public Type TokenClassType { get; }

			#endregion

			public TokenInfo(string matchPattern, Type tokenClassType)
			{
				// Anchoring makes partial matches fail: Bold's b(0|) becomes ^b(0|)$, which
				// accepts "b" and "b0" but not "box".
				MatchRegex = new Regex(string.Format("^{0}$", matchPattern), RegexOptions.Compiled);
				TokenClassType = tokenClassType;
			}
		}

		#endregion

		#region Fields

		private static TokenInfo[] _availableTokens;

		#endregion

		#region Constructors

		static TokenProvider()
		{
            List<TokenInfo> tokenList = new List<TokenInfo>();
            var tokenClasses = Assembly.GetExecutingAssembly().GetTypes().Where((t) =>
            {
                // Only direct subclasses are found; a class deriving from another token class is
                // not registered.
                return t.BaseType == typeof(TokenBase);
            });

            foreach (Type type in tokenClasses)
            {
                FieldInfo matchPatternField = type.GetField(MatchPatternConstant, BindingFlags.Static | BindingFlags.NonPublic);
                // Types without this field, or with a non-string field of that name, are skipped
                // without error.
                if (matchPatternField != null && matchPatternField.FieldType == typeof(string))
                {
                    tokenList.Add(new TokenInfo((string)matchPatternField.GetValue(null), type));
                }
            }
            _availableTokens = tokenList.ToArray();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses the specified RTF value to a token.
		/// </summary>
		/// <param name="tokenData">The data to parse.</param>
		/// <returns>The parsed token, or null if no token could be created.</returns>
		public static TokenBase ParseToken(string tokenData, out string unconsumedData)
		{
			unconsumedData = string.Empty;
			foreach (TokenInfo token in _availableTokens)
			{
				Match match = token.MatchRegex.Match(tokenData);
				if (match.Success)
				{
					TokenBase tokenObject = (TokenBase)Assembler.Construct(token.TokenClassType);
					// Group 0 is the whole match, so only patterns with a capture group are
					// parsed. Group 1 becomes value and later groups become additionalValues:
					// expnd(tw|)(-?[0-9]+) on "expndtw40" gives value "tw" and ["40"]. Patterns
					// without groups, such as "tab", never reach the throwing base ParseRawValue.
					if (match.Groups.Count >= 2)
					{
						tokenObject.ParseRawValue(match.Groups[1].Value, match.Groups.OfType<Group>().Skip(2).Select((g) => g.Value).ToArray(), out unconsumedData);
					}
					return tokenObject;
				}
			}

			// No pattern matched; unconsumedData stays empty and the caller drops the text.
			return null;
		}

		#endregion
	}
}
