using System.Windows.Media;

namespace Pro.Text.RTF.Tokens
{
	/// <summary>
	/// Describes the color table intra-document index for character background color.
	/// </summary>
	public class BackgroundColor : TokenBase
	{
        #region Constants

        /// <summary>
        /// Only unsigned digits match, so the parsed index is never negative.
        /// </summary>
        internal const string MatchPattern = @"cb([0-9]+)";

        #endregion

        #region Fields

        /// <summary>
        /// Gets the default color of this item if none is specified.
        /// </summary>
        public static readonly Color DefaultColor = Colors.Transparent;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
		{
			get { return TokenType.BackgroundColor; }
		}

		/// <summary>
		/// Gets or sets the index into the color table.
		/// </summary>
		public int ColorIndex { get; set; }

		#endregion

		#region TokenBase Overrides

		protected override void ParseRawValue(string value, string[] additionalValues)
		{
			// A digit run too long for an int makes int.Parse throw OverflowException.
			ColorIndex = int.Parse(value);
		}

		protected internal override string ToRawValue()
		{
			return $"cb{ColorIndex}";
		}

        #endregion
    }
}
