namespace Pro.Text
{
    /// <summary>
    /// Specifies whether or how line returns should be modified in a work flow.
    /// </summary>
    public enum TextTransform
    {
        /// <summary>
        /// Do not change any line returns.
        /// </summary>
        None,

        /// <summary>
        /// Replace all line returns with the specified replacement string.
        /// </summary>
        ReplaceLineReturns,

        /// <summary>
        /// Remove all line returns.
        /// </summary>
        RemoveLineReturns,

        /// <summary>
        /// Replace all ocurrences of a line return with a space character.
        /// </summary>
        ReplaceLineReturnsWithSpace,
    }

    /// <summary>
    /// Helpers for querying a TextTransform value.
    /// </summary>
    public static class TextTransformExtensions
    {
        /// <summary>
        /// Gets a value indicating whether this transform set transforms the presence of any line returns.
        /// </summary>
        public static bool TransformsLineReturns(this TextTransform textTransform)
        {
            // ReplaceLineReturnsWithSpace is not counted here, even though it also replaces line
            // returns.
            return textTransform == TextTransform.RemoveLineReturns || textTransform == TextTransform.ReplaceLineReturns;
        }
    }
}
