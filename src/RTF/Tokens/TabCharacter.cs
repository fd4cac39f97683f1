namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes a tab character.
	/// </summary>
	public class TabCharacter : TokenBase
	{
		#region Constants

		/// <summary>
		/// Used when the control word appears in the markup; a literal tab character is turned into
		/// this token by the reader.
		/// </summary>
		internal const string MatchPattern = @"tab";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.TabCharacter; }
		}

		#endregion

		#region TokenBase Overrides

		protected internal override string ToRawValue()
		{
			return MatchPattern;
		}

		#endregion
	}
}
