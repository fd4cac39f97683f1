namespace Pro.Common.Strings
{
	/// <summary>
	/// The character sequences that end a line.
	/// </summary>
	public static class LineBreaks
	{
		/// <summary>
		/// Gets every line break, for <see cref="string.Split(string[], System.StringSplitOptions)"/>:
		/// "\r\n" comes first so that it splits once rather than twice, then "\n", "\r" and the
		/// Unicode line and paragraph separators.
		/// </summary>
		public static string[] All => new[] { "\r\n", "\n", "\r", "\u2028", "\u2029" };
	}
}
