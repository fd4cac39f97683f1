using Pro.Localization;

namespace Pro.Text
{
    /// <summary>
    /// Specifies whether or how line returns should be modified in a work flow.
    /// Values are implicit, so None = 0 is the default. Each attribute gives the string key for the
    /// line-transform inspector, and inserting a member shifts the later values.
    /// </summary>
    public enum TextTransform
    {
        /// <summary>
        /// Do not change any line returns.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_NONE_title")]                        None,

        /// <summary>
        /// Remove all line returns.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_REMOVE_LINE_RETURNS_title")]         RemoveLineReturns,

        /// <summary>
        /// Replace all line returns with the specified replacement string.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_REPLACE_LINE_RETURNS_title")]        ReplaceLineReturns,

        /// <summary>
        /// Put every word on a line of its own.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_ONE_WORD_PER_LINE_title")]           SingleWordPerLine,

        /// <summary>
        /// Put every character on a line of its own.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_ONE_CHARACTER_PER_LINE_title")]      SingleCharacterPerLine,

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
            return textTransform == TextTransform.RemoveLineReturns || textTransform == TextTransform.ReplaceLineReturns || textTransform == TextTransform.ReplaceLineReturnsWithSpace;
        }
    }
}
