using System.Collections.Generic;

namespace Pro.Text.RTF
{
	/// <summary>
	/// The fonts of a document's font table, by the index that \f control words refer to.
	/// </summary>
	internal class FontTable
	{
		private readonly Dictionary<int, FontData> _fonts = new Dictionary<int, FontData>();

		/// <summary>
		/// Removes every font, so that a reader can load the table of another document.
		/// </summary>
		public void Clear()
		{
			_fonts.Clear();
		}

		/// <summary>
		/// Stores a font under its index. A later font with the same index replaces the earlier
		/// one.
		/// </summary>
		public void LoadFont(int? characterSet, int? codePage, string name, int fontIndex)
		{
			_fonts[fontIndex] = new FontData(name, codePage, characterSet);
		}

		/// <summary>
		/// Gets the font stored under an index. An index that was never loaded throws
		/// KeyNotFoundException.
		/// </summary>
		public FontData GetFontData(int fontIndex)
		{
			return _fonts[fontIndex];
		}
	}
}
