/*
 * Converts between the paragraph alignment control words ql, qc, qr and qj and a
 * ParagraphAlignment value, in both directions.
 */
namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes text alignment.
	/// </summary>
	public class Alignment : TokenBase
	{
		#region Constants

		/// <summary>
		/// The single captured letter reaches ParseRawValue as value.
		/// </summary>
		internal const string MatchPattern = @"q(l|c|j|r)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.Alignment; }
		}

		public ParagraphAlignment ParagraphAlignment { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			switch (value)
			{
				case "l":
					ParagraphAlignment = ParagraphAlignment.Left;
					break;
				case "c":
					ParagraphAlignment = ParagraphAlignment.Center;
					break;
				case "r":
					ParagraphAlignment = ParagraphAlignment.Right;
					break;
				case "j":
					ParagraphAlignment = ParagraphAlignment.Justified;
					break;
				default:
					// The anchored pattern admits only these four letters, so this throws only
					// when the method is called with other text directly.
					throw new System.NotSupportedException();
			}
		}

		protected internal override string ToRawValue()
		{
			return $"q{GetAlignmentValue()}";
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the alignment value as text.
		/// </summary>
		/// <returns>The alignment value.</returns>
		private string GetAlignmentValue()
		{
			switch (ParagraphAlignment)
			{
				case ParagraphAlignment.Left:
					return "l";
				case ParagraphAlignment.Center:
					return "c";
				case ParagraphAlignment.Right:
					return "r";
				case ParagraphAlignment.Justified:
					return "j";
				default:
					// A ParagraphAlignment value outside the four handled ones makes writing
					// throw.
					throw new System.NotSupportedException();
			}
		}

		#endregion
	}
}
