namespace Pro.Text.RTF
{
	/// <summary>
	/// One entry of a <see cref="FontTable"/>: the family name and the encoding information that
	/// the font table gives for it.
	/// </summary>
	internal class FontData
	{
		/// <summary>
		/// Creates an entry with the given name, code page and character set.
		/// </summary>
		public FontData(string name, int? codePage, int? characterSet)
		{
			Name = name;
			CodePage = codePage;
			CharacterSet = characterSet;
		}

		/// <summary>
		/// Gets the font family name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the font's code page (\cpg), or null when the table gives none.
		/// </summary>
		public int? CodePage { get; }

		/// <summary>
		/// Gets the font's character set (\fcharset), or null when the table gives none.
		/// </summary>
		public int? CharacterSet { get; }
	}
}
