using System;

namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Contains a document version token.
	/// </summary>
	public class DocumentVersion : TokenBase
	{
		#region Constants

		/// <summary>
		/// The number after "rtf" is kept in Index and written back as it is.
		/// </summary>
		internal const string MatchPattern = @"rtf([0-9]+)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.DocumentVersion; }
		}

		/// <summary>
		/// Gets this document version data.
		/// </summary>
		public int Index { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			Index = int.Parse(value);
		}

		protected internal override string ToRawValue()
		{
			return $"rtf{Index.ToString()}";
		}

		#endregion
	}
}
