namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes an em dash character.
	/// </summary>
	public class EmDash : TokenBase
	{
		#region Constants

		internal const string MatchPattern = @"emdash";

		/// <summary>
		/// Unicode text for this token, separate from its control word.
		/// </summary>
		public const string UnicodeCharacter = "—";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.EmDash; }
		}

		#endregion

		#region TokenBase Overrides

		/// <summary>
		/// Writing back the pattern works only because it holds no regex syntax.
		/// </summary>
		protected internal override string ToRawValue()
		{
			return MatchPattern;
		}

		#endregion
	}
}
