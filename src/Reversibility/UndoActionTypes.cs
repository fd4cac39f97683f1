/*
 * Names the kinds of text edit that an undo entry can record, and tags most of them through
 * LocalizedString with the key of their display name. Values are implicit apart from ListFollow,
 * which is pinned to 36, so entries run from 0 to 65 in declaration order. Several members share
 * one key, so the shown name alone does not identify an action, and six members carry no key at
 * all.
 */
using Pro.Localization;

namespace Pro.Text.Reversibility
{
    public enum UndoActionTypes
    {
        /// <summary>
        /// Text is 0 and the default; each later member is one more than the one above it up to
        /// ListFollow.
        /// </summary>
        [LocalizedString("UNDO_GLOBAL_TEXT")]                                           Text,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_FONT")]                                  Font,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_SIZE")]                                  CharacterSize,
        /// <summary>
        /// TextFill, TextSolidFill and TextSolidFillColor all use the same color key, so undo
        /// labels for these three read alike.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_SET_COLOR")]                                 TextFill,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_COLOR")]                                 TextSolidFill,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_COLOR")]                                 TextSolidFillColor,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_GRADIENT")]                              TextGradientFill,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_GRADIENT_COLOR")]                        TextGradientFillColor,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_GRADIENT_ANGLE")]                        TextGradientFillAngle,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_GRADIENT_STRETCH_TO_ELEMENT_BOUNDS")]    TextGradientFillStretchToDocument,
        [LocalizedString("UNDO_EDITOR_TEXT_ALIGNMENT")]                                 ParagraphAlignment,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_LINE_SPACING")]                          LineSpacing,
                                                                                        /// <summary>
                                                                                        /// BeforeParagraph and AfterParagraph have no
                                                                                        /// LocalizedString attribute; their values are 12 and
                                                                                        /// 13, between LineSpacing at 11 and CharacterSpacing
                                                                                        /// at 14.
                                                                                        /// </summary>
                                                                                        BeforeParagraph,
                                                                                        AfterParagraph,
        [LocalizedString("UNDO_EDITOR_TEXT_CHARACTER_SPACING")]                         CharacterSpacing,
        /// <summary>
        /// DocumentAlignment reuses the alignment key of ParagraphAlignment, and
        /// DocumentTransformDelimiter the key of DocumentTransform.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_ALIGNMENT")]                                 DocumentAlignment,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_LINE_TRANSFORM")]                        DocumentTransform,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_LINE_TRANSFORM")]                        DocumentTransformDelimiter,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_SCALING")]                               DocumentScaleBehavior,
        [LocalizedString("UNDO_EDITOR_TEXT_STROKE_ENABLE")]                             TextStrokeEnabled,
        [LocalizedString("UNDO_EDITOR_TEXT_STROKE_SET_WIDTH")]                          TextStrokeThickness,
        [LocalizedString("UNDO_EDITOR_TEXT_STROKE_SET_COLOR")]                          TextStrokeColor,
        /// <summary>
        /// FirstLineIndent, LeftIndent and RightIndent share one indent key.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_TEXT_INDENT")]                      FirstLineIndent,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_TEXT_INDENT")]                      LeftIndent,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_TEXT_INDENT")]                      RightIndent,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_ALL_CAPS")]                              Capitalization,
        [LocalizedString("UNDO_EDITOR_TEXT_MARGIN_SET_LEFT")]                           LeftMargin,
        [LocalizedString("UNDO_EDITOR_TEXT_MARGIN_SET_TOP")]                            TopMargin,
        [LocalizedString("UNDO_EDITOR_TEXT_MARGIN_SET_RIGHT")]                          RightMargin,
        [LocalizedString("UNDO_EDITOR_TEXT_MARGIN_SET_BOTTOM")]                         BottomMargin,
        [LocalizedString("UNDO_EDITOR_TEXT_SHADOW_ENABLE")]                             TextShadowEnabled,
        [LocalizedString("UNDO_EDITOR_TEXT_SHADOW_SET_RADIUS")]                         TextShadowBlurRadius,
        [LocalizedString("UNDO_EDITOR_TEXT_SHADOW_SET_OPACITY")]                        TextShadowOpacity,
        [LocalizedString("UNDO_EDITOR_TEXT_SHADOW_SET_COLOR")]                          TextShadowColor,
        [LocalizedString("UNDO_EDITOR_TEXT_SHADOW_SET_ANGLE")]                          TextShadowAngle,
        [LocalizedString("UNDO_EDITOR_TEXT_SHADOW_SET_OFFSET")]                         TextShadowOffset,
        /// <summary>
        /// Counting from Text at 0, TextShadowOffset is 35, so the explicit 36 here matches the
        /// implicit sequence. Adding a member above this line without raising this number would
        /// push TextShadowOffset to 36 too, leaving two members with one value. Members after this
        /// one count on from 36.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_TYPE")]                             ListFollow 		            = 36,
        /// <summary>
        /// The five members from ListNumberingScheme through ListStartNumber, skipping the ones in
        /// between with other keys, share the starting-number key; ListFollow, AddList and
        /// ListBullet share the list-type key.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_STARTING_NUMBER")]               ListNumberingScheme,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_STARTING_NUMBER")]               ListNumberingFormat,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_TYPE")]                             AddList,
        /// <summary>
        /// ListIndex (40) and LevelIndex (41) share the list indent key.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_INDENT")]                           ListIndex,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_INDENT")]                           LevelIndex,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_SET_TYPE")]                             ListBullet,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_STARTING_NUMBER")]               ListPrefix,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_STARTING_NUMBER")]               ListSuffix,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_STARTING_NUMBER")]               ListStartNumber,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_SET_COLOR")]                     ListBulletColor,
        [LocalizedString("UNDO_EDITOR_TEXT_LIST_MARKER_SET_SIZE")]                      ListBulletSize,
                                                                                        /// <summary>
                                                                                        /// BarType, BarStyle, BarColor and BarByWord, values
                                                                                        /// 48 to 51, carry no LocalizedString attribute, like
                                                                                        /// BeforeParagraph and AfterParagraph.
                                                                                        /// </summary>
                                                                                        BarType,
                                                                                        BarStyle,
                                                                                        BarColor,
                                                                                        BarByWord,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_BASELINE_OFFSET")]                       ScriptLevel,
        /// <summary>
        /// Underline, UnderlineColor and UnderlineColorEnabled each have a key of their own, unlike
        /// most of the list members above.
        /// </summary>
        [LocalizedString("UNDO_EDITOR_TEXT_SET_UNDERLINE")]                             Underline,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_UNDERLINE_COLOR")]                       UnderlineColor,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_UNDERLINE_COLOR_ENABLED")]               UnderlineColorEnabled,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_STRIKETHROUGH")]                         Strikethrough,
        [LocalizedString("UNDO_EDITOR_TEXT_HIGHLIGHT_SET_ENABLED")]                     HighlightEnabled,
        [LocalizedString("UNDO_EDITOR_TEXT_SET_BACKGROUND_COLOR")]                      HighlightColor,
        /// <summary>
        /// The ChordPro and tab-stop members use UNDO_CANVAS_ELEMENT keys, while most members above
        /// use UNDO_EDITOR_TEXT keys.
        /// </summary>
        [LocalizedString("UNDO_CANVAS_ELEMENT_CHORD_PRO_ENABLED")]                      ChordProEnabled,
        [LocalizedString("UNDO_CANVAS_ELEMENT_CHORD_PRO_NOTATION")]                     ChordProNotation,
        [LocalizedString("UNDO_CANVAS_ELEMENT_CHORD_PRO_COLOR")]                        ChordProColor,
        [LocalizedString("UNDO_CANVAS_ELEMENT_TEXT_TAB_STOP_POSITION")]                 TextTabStopPosition,
        [LocalizedString("UNDO_CANVAS_ELEMENT_TEXT_TAB_STOP_TYPE")]                     TextTabStopType,
        [LocalizedString("UNDO_CANVAS_ELEMENT_TEXT_ADD_TAB_STOP")]                      TextAddTabStop,
        /// <summary>
        /// TextRemoveTabStop is last at 65; a member added after it takes 66 without changing any
        /// earlier value.
        /// </summary>
        [LocalizedString("UNDO_CANVAS_ELEMENT_TEXT_REMOVE_TAB_STOP")]                   TextRemoveTabStop
    }
}
