using Pro.Localization;

namespace Pro.Text
{
    /// <summary>
    /// Defines the behavior that is applied when the text occupies more space than its allocated container size.
    /// </summary>
    public enum ScaleMode
    {
        /// <summary>
        /// The explicit numbers fix the stored values. None = 0 is the default, and each attribute
        /// gives the string key shown in the scaling inspector.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_SCALING_NONE_title")]
        None                = 0,

        /// <summary>
        /// AdjustContainerHeight changes the container instead of the font, unlike Up, Down and
        /// UpOrDown.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_SCALING_ADJUST_CONTAINER_HEIGHT_title")]
        AdjustContainerHeight    = 1,

        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_SCALING_SCALE_FONT_UP_title")]
        Up                  = 2,

        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_SCALING_SCALE_FONT_DOWN_title")]
        Down                = 3,

        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_SCALING_SCALE_FONT_UP_DOWN_title")]
        UpOrDown            = 4
    }
}
