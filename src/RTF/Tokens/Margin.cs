namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes paragraph margins.
	/// </summary>
	public class Margin : TokenBase
	{		
		#region Types

		public enum MarginEdge
		{
			Left,
			Right,
			Top,
			Bottom,
		}

		#endregion

		#region Constants

		/// <summary>
		/// Group 1 picks the edge and group 2, which may be negative, arrives as
		/// additionalValues[0].
		/// </summary>
		internal const string MatchPattern = @"marg(l|r|t|b)(-?[0-9]+)";

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of this token;
		/// </summary>
		public override TokenType TokenType
		{
			get { return TokenType.Margin; }
		}

		/// <summary>
		/// Gets the margin edge being affected.
		/// </summary>
		public MarginEdge Edge { get; set; }

		/// <summary>
		/// Gets the margin value in points.
		/// </summary>
		public double Value { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			switch (value)
			{
				case "l":
					Edge = MarginEdge.Left;
					break;
				case "r":
					Edge = MarginEdge.Right;
					break;
				case "t":
					Edge = MarginEdge.Top;
					break;
				case "b":
					Edge = MarginEdge.Bottom;
					break;
				default:
					// Unreachable through the regex, which allows only l, r, t or b.
					throw new System.NotSupportedException();
			}
			// Twips to points: margl1440 gives 72. Writing back truncates, so fractions of a twip
			// are lost.
			Value = double.Parse(additionalValues[0]) / Constants.TwipMultiplier;
		}

		protected internal override string ToRawValue()
		{
			return $@"marg{GetEdgeValue()}{(int)(Value * Constants.TwipMultiplier)}";
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the edge value as text.
		/// </summary>
		/// <returns>The edge value as text.</returns>
		private string GetEdgeValue()
		{
			switch (Edge)
			{
				case MarginEdge.Left:
					return "l";
				case MarginEdge.Right:
					return "r";
				case MarginEdge.Top:
					return "t";
				case MarginEdge.Bottom:
					return "b";
				default:
					// This is reached only if Edge was set to a value that is not defined in the
					// enum.
					throw new System.NotSupportedException();
			}
		}

		#endregion
	}
}
