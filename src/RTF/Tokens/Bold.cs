namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes character bolding.
	/// </summary>
	public class Bold : TokenBase
	{		
		#region Constants

		/// <summary>
		/// The empty alternative matches plain "b", which means on; only "b0" turns bold off.
		/// </summary>
		internal const string MatchPattern = @"b(0|)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.Bold; }
		}

		/// <summary>
		/// Gets whether the bold format is on.
		/// </summary>
		public bool IsActive { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			IsActive = value != "0";
		}

		protected internal override string ToRawValue()
		{
			if (!IsActive)
			{
				return @"b0";
			}
			return "b";
		}

		#endregion
	}
}
