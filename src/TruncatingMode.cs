using Pro.Localization;

namespace Pro.Text
{
    /// <summary>
    /// Defines where the ellipsis will appear if there is text that does not fit within its allocated container size.
    /// </summary>
    public enum TruncatingMode
    {
        /// <summary>
        /// Values are implicit, so Beginning = 0 is the default, not End. Each attribute gives the
        /// toolbar string key.
        /// </summary>
        [LocalizedString("PRESENTATION_TOOLBAR_TRUNCATE_BEGINNING_title")]      Beginning,
        [LocalizedString("PRESENTATION_TOOLBAR_TRUNCATE_MIDDLE_title")]         Middle,
        [LocalizedString("PRESENTATION_TOOLBAR_TRUNCATE_END_title")]            End
    }
}
