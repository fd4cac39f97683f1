using Pro.Common.Strings;

namespace Pro.Text.RTF
{
	/// <summary>
	/// Provides methods for writing plain text as RTF.
	/// </summary>
	public class PlainTextWriter : DocumentWriter
	{
		#region Methods

		/// <summary>
		/// Converts the specified plain text to RTF
		/// </summary>
		/// <param name="text">The text to convert.</param>
		/// <returns>The generatd RTF.</returns>
		public string WriteText(string text)
		{
			// PrepareWrite must come before any paragraph is written, and CompleteWrite gives back
			// the finished RTF.
			PrepareWrite();

			// Splitting on every line-break form keeps empty strings, so a blank line still gives
			// an empty paragraph.
			string[] paragraphs = text.Split(LineBreaks.All, System.StringSplitOptions.None);
			foreach (var paragraph in paragraphs)
			{
				StartParagraph();
				InsertPlainText(paragraph);
			}

			return CompleteWrite();
		}

		#endregion		
	}
}
