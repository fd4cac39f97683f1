using Pro.Localization;

namespace Pro.Text
{
    /// <summary>
    /// Values are implicit, so None = 0 is the default. Each attribute gives the string key for the
    /// line-transform inspector, and inserting a member shifts the later values.
    /// </summary>
    public enum TextTransform
    {
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_NONE_title")]                        None,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_REMOVE_LINE_RETURNS_title")]         RemoveLineReturns,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_REPLACE_LINE_RETURNS_title")]        ReplaceLineReturns,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_ONE_WORD_PER_LINE_title")]           SingleWordPerLine,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_LINE_TRANSFORM_ONE_CHARACTER_PER_LINE_title")]      SingleCharacterPerLine
    }
}
