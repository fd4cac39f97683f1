namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes line spacing, in addition to that specified by the paragraph spacing.
	/// </summary>
	public class AdditionalLineSpacing : TokenBase
	{
		#region Constants

		internal const string MatchPattern = @"slleading(-?[0-9]+)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.AdditionalLineSpacing; }
		}
		
		public double Spacing { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			// Twips to points, and the sign is kept: slleading-40 gives -2.
			Spacing = double.Parse(value) / Constants.TwipMultiplier;
		}

		protected internal override string ToRawValue()
		{
			return $@"slleading{(int)(Spacing * Constants.TwipMultiplier)}";
		}

		#endregion
	}
}
