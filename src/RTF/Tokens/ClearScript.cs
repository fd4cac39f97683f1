namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Clears superscript and subscripting.
	/// </summary>
	public class ClearScript : TokenBase
	{
		#region Constants

		/// <summary>
		/// The pattern has no capture group, so matching it never calls ParseRawValue.
		/// </summary>
		internal const string MatchPattern = @"nosupersub";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.ClearScript; }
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
