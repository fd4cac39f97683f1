/*
 * Lists four chord notation choices, each tagged through LocalizedString with the key of its
 * inspector label.
 */
using Pro.Localization;

namespace Pro.Text
{
    public enum ChordProNotationType
    {
        /// <summary>
        /// Chords is 0 and the default; the others follow in declaration order.
        /// </summary>
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_CHORD_PRO_NOTATION_CHORDS_label")]                   Chords,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_CHORD_PRO_NOTATION_NUMBERS_label")]                  Numbers,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_CHORD_PRO_NOTATION_NUMERALS_label")]                 Numerals,
        [LocalizedString("EDITOR_PRESENTATION_TEXT_INSPECTOR_CHORD_PRO_NOTATION_DO_RE_MI_label")]                 DoReMi
    }
}
