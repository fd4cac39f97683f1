/*
 * Reads character spacing in one of two units and stores it as a single value, then writes it back
 * in both units.
 */
namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes additional spacing between characters.
	/// </summary>
	public class CharacterSpacing : TokenBase
	{
		#region Constants

		internal const string MatchPattern = @"expnd(tw|)(-?[0-9]+)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.CharacterSpacing; }
		}

		public double Spacing { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			// value is "tw" or empty: expndtw40 divides 40 by the twip multiplier, and expnd4
			// divides 4 by the quarter-point multiplier.
			int factor = value == "tw" ? Constants.TwipMultiplier : Constants.QuarterPointMultiplier;
			Spacing = double.Parse(additionalValues[0]) / factor;
		}

		protected internal override string ToRawValue()
		{
			// Both control words are written, each cast to int, which truncates toward zero.
			return $@"expnd{(int)(Spacing * Constants.QuarterPointMultiplier)}\expndtw{(int)(Spacing * Constants.TwipMultiplier)}";
		}

		#endregion
	}
}
