using Pro.Localization;

namespace Pro.Text
{
    /// <summary>
    /// Defines the type of color that will be used when color a textual run of words.
    /// </summary>
    public enum TextFillType
    {
        /// <summary>
        /// Values are implicit, so SolidColor = 0 is the default. Each attribute gives the
        /// inspector string key.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_TEXT_FILL_SOLID_COLOR_title")]    SolidColor,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_TEXT_FILL_GRADIENT_title")]		Gradient
    }
}
