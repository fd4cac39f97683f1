namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes a style sheet.
	/// </summary>
	public class StyleSheet : TokenBase
	{
		#region Constants

		/// <summary>
		/// The pattern has no capture group, so matching it never calls ParseRawValue.
		/// </summary>
		internal const string MatchPattern = @"stylesheet";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.StyleSheet; }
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
