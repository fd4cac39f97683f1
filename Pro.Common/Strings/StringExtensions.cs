using System.Collections.Generic;

namespace Pro.Common.Strings
{
	/// <summary>
	/// Helpers on strings.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Gets the characters from <paramref name="startIndex"/> to <paramref name="endIndex"/>,
		/// both included: ("Word one", 0, 3) gives "Word".
		/// </summary>
		public static string SubstringRange(this string text, int startIndex, int endIndex)
			=> text.Substring(startIndex, endIndex - startIndex + 1);

		/// <summary>
		/// Gets the Unicode code points of the text: a surrogate pair gives one code point, any
		/// other char (a lone surrogate too) gives its own value.
		/// </summary>
		public static IEnumerable<uint> ToCodepoints(this string text)
		{
			for (var i = 0; i < text.Length; i++)
			{
				if (char.IsSurrogatePair(text, i))
				{
					yield return (uint)char.ConvertToUtf32(text[i], text[i + 1]);
					i++;
				}
				else
				{
					yield return text[i];
				}
			}
		}

		/// <summary>
		/// Gets the code point indices (as counted by <see cref="ToCodepoints"/>) at which a
		/// surrogate pair stands. In "a\uD83D\uDE00b" the pair is code point 1, so 1 is returned;
		/// every such index below a code point index adds one char to its string index.
		/// </summary>
		public static IEnumerable<int> GetUTF32Indices(this string text)
		{
			for (int i = 0, codepointIndex = 0; i < text.Length; i++, codepointIndex++)
			{
				if (char.IsSurrogatePair(text, i))
				{
					yield return codepointIndex;
					i++;
				}
			}
		}
	}
}
