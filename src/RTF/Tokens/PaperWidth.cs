/*
 * Stores the paperw value divided by the twip multiplier and multiplies it back when writing.
 */
namespace Pro.Text.RTF.Tokens
{
    public class PaperWidth : TokenBase
    {
        #region Constants

        /// <summary>
        /// Unsigned digits only, so a negative width never matches and is dropped by the reader.
        /// </summary>
        internal const string MatchPattern = @"paperw([0-9]+)";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of this token;
        /// </summary>
        public override TokenType TokenType
        {
            get { return TokenType.PaperWidth; }
        }

        /// <summary>
        /// Gets the paper width and points.
        /// </summary>
        public double Width { get; set; }

        #endregion

        #region TokenBase Overrides

        protected override void ParseRawValue(string value, string[] additionalValues)
        {
            Width = double.Parse(value) / Constants.TwipMultiplier;
        }

        protected internal override string ToRawValue()
        {
            // The cast to int truncates, so a fractional twip count loses its remainder.
            return $@"paperw{(int)(Width * Constants.TwipMultiplier)}";
        }

        #endregion
    }
}
