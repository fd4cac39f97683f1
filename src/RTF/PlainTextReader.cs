namespace Pro.Text.RTF
{
	/// <summary>
	/// Provides methods for reading RTF data as plain text.
	/// </summary>
	public class PlainTextReader : DocumentReader
	{
		#region Fields

		private string _text;

		#endregion

		#region Methods

		/// <summary>
		/// Converts the specified RTF data to plain text.
		/// </summary>
		/// <param name="rtfData">The RTF to convert.</param>
		/// <returns>The converted plain text.</returns>
		public string ReadText(string rtfData)
		{
			// The text is reset on each call so one reader can be reused for several documents.
			_text = string.Empty;
			ParseData(TokenReader.Parse(rtfData));
			return _text;
		}

		#endregion

		#region DocumentReader Overrides

		protected override void InsertPlainText(string text)
		{
			_text += text;
		}

		protected override void InsertTab()
		{
			_text += "\t";
		}

		/// <summary>
		/// Every paragraph start, including the first one, adds a CRLF, so the output can begin
		/// with a line break.
		/// </summary>
		protected override void StartParagraph()
		{
			_text += "\r\n";
		}

		#endregion		
	}
}
