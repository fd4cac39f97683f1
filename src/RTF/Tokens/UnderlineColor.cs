using System.Windows.Media;

namespace Pro.Text.RTF.Tokens
{
    /// <summary>
    /// Describes the color table intra-document index for character underline color.
    /// </summary>
    public class UnderlineColor : TokenBase
    {
        #region Constants

        /// <summary>
        /// Only unsigned digits match; a digit run too long for an int makes int.Parse throw
        /// OverflowException.
        /// </summary>
        internal const string MatchPattern = @"ulc([0-9]+)";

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
            get { return TokenType.UnderlineColor; }
        }

        /// <summary>
        /// Gets or sets the index into the color table.
        /// </summary>
        public int ColorIndex { get; set; }

        #endregion

        #region TokenBase Overrides

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            ColorIndex = int.Parse(value);
        }

        protected internal override string ToRawValue()
        {
            // Writes the same control word with the stored index, so a parse then write keeps the
            // index value.
            return $"ulc{ColorIndex}";
        }

        #endregion
    }
}
