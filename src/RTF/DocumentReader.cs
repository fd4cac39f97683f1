/*
 * Walks a tokenized RTF tree and reports its content and formatting through protected virtual
 * hooks that a subclass overrides; each hook does nothing by default, and AddList declines lists
 * by returning -1. ParseData is the entry point: it loads the font table, the color tables and the
 * list tables into private lookups, then walks the root group's tokens recursively, skipping those
 * table groups, and resolves font, color and list indices against the lookups as it meets them.
 * Each nested group walked as content is surrounded by PushSettings and PopSettings, and the text
 * encoding and Unicode placeholder count are passed down by value, so changes made inside a group
 * end with it. The lookups are refilled on each ParseData call, so the hooks only see indices from
 * the current document.
 */
using Pro.Common.Collections;
using Pro.Common.Extensions;
using Pro.Common.Mathematics;
using Pro.Text.RTF.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace Pro.Text.RTF
{
    /// <summary>
    /// Subclasses call ParseData from their own entry point with the root group of a tokenized
    /// document, and override the hooks whose events they need.
    /// </summary>
    public abstract class DocumentReader
    {
        /// <summary>
        /// Font entries stored under the index each font table entry declares; FontIndex tokens in
        /// the body are resolved here for both the font name and the encoding to switch to.
        /// </summary>
        private readonly FontTable _fontTable = new FontTable();
        /// <summary>
        /// Colors loaded from the color tables; every color token in the body and the fill color of
        /// list text look up their index here.
        /// </summary>
        private readonly ColorTable _colorTable = new ColorTable();
        /// <summary>
        /// Maps the list ID written in the list table to the index AddList returned for that list;
        /// it is only read while the override table is parsed.
        /// </summary>
        private readonly Dictionary<int, int> _listTableLookup = new Dictionary<int, int>();
        /// <summary>
        /// Maps an override's list index, the number that ListIndex tokens in the body carry, to
        /// the subclass's list index.
        /// </summary>
        private readonly Dictionary<int, int> _listOverrideTableLookup = new Dictionary<int, int>();
        /// <summary>
        /// Used when the root group has no global code page token; it is the encoding for character
        /// set 0, computed once and shared by all readers.
        /// </summary>
        private static readonly Encoding DefaultEncoding = CharacterSetEncodingExtensions.GetEncoding(0);

        /// <summary>
        /// Order matters here: the font and color tables must be loaded before the body walk,
        /// because FontIndex and color tokens are resolved as soon as they are met, and list
        /// overrides can only be mapped after their lists have been added. Throws
        /// InvalidOperationException when the root has no font table group; the color, expanded
        /// color, list and stylesheet groups are optional.
        /// </summary>
        protected void ParseData(Group rootGroup)
        {
            // The font and color tables and the list lookups are cleared so that a reader can be
            // reused.
            _fontTable.Clear();
            _colorTable.Clear();
            _listTableLookup.Clear();
            _listOverrideTableLookup.Clear();

            // Only the root's direct tokens are searched for the table groups.
            var fontGroup = rootGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.FontTable);
            var colorGroup = rootGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.ColorTable);
            var expandedColorGroup = rootGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.ExpandedColorTable);
            var listGroup = rootGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.ListTable);
            var listOverrideGroup = rootGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.ListOverrideTable);
            var stylesheetGroup = rootGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.StyleSheet);

            if (fontGroup == null)
                throw new InvalidOperationException("Failed to locate the font table");

            // A global code page sets the encoding for hex-escaped bytes in the font table and in
            // the body, until a font with its own code page or character set switches it.
            var codepage = rootGroup.Tokens.FirstOrDefaultOf<CodePage>(c => c.IsGlobal);
            var encoding = codepage != null ? Encoding.GetEncoding(codepage.Page) : DefaultEncoding;

            // Mac RTF changes how tab tokens in list text are treated and whether a
            // single-placeholder level counts as a bullet.
            var macRTF = rootGroup.Tokens.FirstOrDefaultOf<MacRTF>(t => t.TokenType == TokenType.MacRTF) != null;

            // Hex bytes in font names are decoded with the document encoding; a font's own code
            // page is only applied to body text after that font is selected.
            ParseFontTable(fontGroup, encoding);

            if (colorGroup != null)
                ParseColorTable(colorGroup);

            // Called whether or not a plain color table was found, and before any expanded color
            // table is loaded.
            _colorTable.ResetLoadIndex();

            if (expandedColorGroup != null)
                ParseExpandedColorTable(expandedColorGroup);

            // Lists are read only when both tables exist; otherwise the override lookup stays
            // empty and every ListIndex token in the body resets the list.
            if (listGroup != null && listOverrideGroup != null)
                ParseListTable(listGroup, listOverrideGroup, macRTF);

            // The body starts in the font loaded under index 0, reported before any text so the
            // subclass has a font from the first run on.
            SwitchFont(_fontTable.GetFontData(0).Name);
            // The table groups are passed as ignored so their contents are not emitted as text; a
            // null entry for a missing table matches no group token.
            ParseGroup(rootGroup, encoding, new[] { fontGroup, colorGroup, expandedColorGroup, listGroup, listOverrideGroup, stylesheetGroup }, macRTF);
            EndParagraph();
        }

        /// <summary>
        /// Tokens are handled in order with one token of lookahead, for pairs such as a line
        /// spacing value and its mode, a shadow X and Y, or a tab stop kind and its position;
        /// skipToken then drops the partner on the next pass. Consecutive hex bytes are buffered
        /// and decoded together, so multibyte code page characters come out whole. The encoding and
        /// placeholderCount parameters are locals of each call, so a font switch or placeholder
        /// count change inside a nested group does not outlast it.
        /// </summary>
        private void ParseGroup(Group rootGroup, Encoding encoding, IEnumerable<Group> ignoredGroups, bool macRTF, int placeholderCount = 1)
        {
            var skipToken = false;

            var encodedCharacters = new List<byte>();
            // Decodes the buffered bytes with the encoding in force at the moment of the call,
            // then empties the buffer; nothing is emitted when the buffer is empty.
            void parseEncodedCharacters()
            {
                if (!encodedCharacters.Any())
                    return;

                InsertPlainText(encoding.GetString(encodedCharacters.ToArray()));
                encodedCharacters.Clear();
            }

            // Number of hex bytes still to drop as the fallback of the last Unicode character; any
            // non-hex token resets it.
            var skipCount = 0;

            for (var i = 0; i < rootGroup.Tokens.Count; i++)
            {
                // The skipped token was already used as the partner of the one before it, and it
                // bypasses the flushing and skip counting below as well.
                if (skipToken)
                {
                    skipToken = false;
                    continue;
                }

                // Null for the last token of the group, so pair checks there simply fail.
                var nextToken = i < rootGroup.Tokens.Count - 1
                    ? rootGroup.Tokens[i + 1]
                    : null;

                var token = rootGroup.Tokens[i];

                // Any non-hex token ends a run of bytes, so the run is decoded before the token
                // takes effect; for a font switch this means bytes in front of it still use the
                // old encoding.
                if (token.TokenType != TokenType.HexCharacter)
                {
                    parseEncodedCharacters();
                    skipCount = 0;
                }
                else if (skipCount > 0)
                {
                    // Hex bytes right after a Unicode character are its fallback and are dropped
                    // while skipCount lasts.
                    skipCount--;
                    continue;
                }

                switch (token.TokenType)
                {
                    case TokenType.Group:
                        var group = (Group)token;

                        // In Mac RTF, tab tokens are removed from list text and tab groups before
                        // either is handled, so they produce no InsertTab call.
                        if (macRTF)
                        {
                            if (group.GroupType == TokenType.TabCharacter || group.GroupType == TokenType.ListText)
                                group.Tokens.RemoveAll(x => x is TabCharacter);
                        }

                        // List text is never walked as content; only its bullet color and size are
                        // read.
                        if (group.GroupType == TokenType.ListText)
                            ParseListText(group);
                        else if (ignoredGroups == null || !ignoredGroups.Contains(group))
                        {
                            // Only the root call gets ignoredGroups, so the exclusion applies to
                            // direct children of the root. The nested call gets the current
                            // encoding and placeholder count, and any settings it changes are
                            // restored by PopSettings.
                            PushSettings();
                            ParseGroup(group, encoding, null, macRTF, placeholderCount);
                            PopSettings();
                        }
                        break;

                    case TokenType.AdditionalLineSpacing:
                        var additionalLineSpacingToken = (AdditionalLineSpacing)token;
                        ChangeAdditionalLineSpacing(additionalLineSpacingToken.Spacing);
                        break;

                    case TokenType.PlainText:
                        var plainTextToken = (PlainText)token;
                        InsertPlainText(plainTextToken.Text);
                        break;

                    case TokenType.TabCharacter:
                        InsertTab();
                        break;

                    // A delimiter in body text is literal content, so it is written back as a
                    // semicolon.
                    case TokenType.GroupDelimiter:
                        InsertPlainText(";");
                        break;

                    case TokenType.LeftQuote:
                        InsertPlainText("‘");
                        break;

                    case TokenType.RightQuote:
                        InsertPlainText("’");
                        break;

                    case TokenType.Alignment:
                        var alignmentToken = (Alignment)token;
                        ChangeAlignment(alignmentToken.ParagraphAlignment);
                        break;

                    case TokenType.Bold:
                        var boldToken = (Bold)token;

                        if (boldToken.IsActive)
                            StartBold();
                        else
                            EndBold();
                        break;

                    case TokenType.ClearScript:
                        EndScript();
                        break;

                    case TokenType.CharacterSpacing:
                        var spacingToken = (CharacterSpacing)token;
                        ChangeCharacterSpacing(spacingToken.Spacing);
                        break;

                    case TokenType.FillColor:
                        var fillColorToken = (FillColor)token;
                        SetFillColor(_colorTable.GetColor(fillColorToken.ColorIndex));
                        break;

                    case TokenType.FirstLineIndent:
                        var firstLineIndentToken = (FirstLineIndent)token;
                        SetFirstLineIndent(firstLineIndentToken.Indentation);
                        break;

                    case TokenType.FontIndex:
                        var fontToken = (Tokens.Font)token;
                        var font = _fontTable.GetFontData(fontToken.FontIndex);
                        SwitchFont(font.Name);

                        // The new encoding applies to bytes later in this group and in groups
                        // nested in it; a code page takes precedence over a character set, and a
                        // font with neither keeps the current encoding.
                        if (font.CodePage != null)
                            encoding = Encoding.GetEncoding(font.CodePage.Value);
                        else if (font.CharacterSet != null)
                            encoding = font.CharacterSet.Value.GetEncoding();
                        break;

                    case TokenType.FontSize:
                        var fontSizeToken = (FontSize)token;
                        ChangeFontSize(fontSizeToken.CharacterSize);
                        break;

                    case TokenType.HexCharacter:
                        var hexCharacterToken = (HexCharacter)token;
                        encodedCharacters.Add(hexCharacterToken.EncodedCharacter);
                        break;

                    case TokenType.Italic:
                        var italicToken = (Italic)token;

                        if (italicToken.IsActive)
                            StartItalic();
                        else
                            EndItalic();
                        break;

                    case TokenType.LeftIndent:
                        var leftIndentToken = (LeftIndent)token;
                        SetLeftIndent(leftIndentToken.Indentation);
                        break;

                    case TokenType.LevelIndex:
                        var levelIndexToken = (LevelIndex)token;
                        ChangeLevel(levelIndexToken.Index);
                        break;

                    case TokenType.LineSpacing:
                        var lineSpacingToken = (LineSpacing)token;
                        double lineSpacing = lineSpacingToken.Spacing;
                        var lineSpacingMode = Tokens.LineSpacingMode.SpacingMode.Absolute;

                        // A mode token right after the value is consumed together with it; without
                        // one, the value is handled as absolute.
                        if (nextToken?.TokenType == TokenType.LineSpacingMode)
                        {
                            lineSpacingMode = ((Tokens.LineSpacingMode)nextToken).Mode;
                            skipToken = true;
                        }

                        switch (lineSpacingMode)
                        {
                            case Tokens.LineSpacingMode.SpacingMode.Absolute:
                                // In absolute mode, a negative value is passed on as an exact
                                // spacing and a non-negative value is passed on as relative. The
                                // value is negated, so the callback gets the exact line height.
                                if (lineSpacing < 0)
                                    ChangeLineSpacing(LineSpacingMode.Absolute, -lineSpacing);
                                else
                                    ChangeLineSpacing(LineSpacingMode.Relative, lineSpacing);
                                break;

                            default:
                                // In multiple mode the value is divided by
                                // Constants.SingleLineSpacing, so a value equal to that constant
                                // reports a multiple of 1 and twice that value reports 2.
                                ChangeLineSpacing(LineSpacingMode.Multiple, lineSpacing / Constants.SingleLineSpacing);
                                break;
                        }
                        break;

                    case TokenType.ListIndex:
                        var listToken = (ListIndex)token;
                        var listIndex = listToken.Index;

                        // List index 0 clears the list, and so does an index that the list
                        // override table did not load, such as that of a declined list.
                        if (listIndex > 0 && _listOverrideTableLookup.TryGetValue(listIndex, out var list))
                            ChangeList(list);
                        else
                            ResetList();
                        break;

                    case TokenType.PaperWidth:
                        var paperWidth = (PaperWidth)token;
                        ChangePaperWidth(paperWidth.Width);
                        break;

                    case TokenType.Margin:
                        var marginToken = (Margin)token;
                        switch (marginToken.Edge)
                        {
                            case Margin.MarginEdge.Left:
                                ChangeLeftMargin(marginToken.Value);
                                break;

                            case Margin.MarginEdge.Right:
                                ChangeRightMargin(marginToken.Value);
                                break;

                            case Margin.MarginEdge.Top:
                                ChangeTopMargin(marginToken.Value);
                                break;

                            case Margin.MarginEdge.Bottom:
                                ChangeBottomMargin(marginToken.Value);
                                break;
                        }
                        break;

                    // Each paragraph break closes the open paragraph and starts a new one; the
                    // document's first paragraph is open from the start. The final EndParagraph
                    // after the root group closes the last paragraph even when no break was seen.
                    case TokenType.ParagraphBreak:
                        EndParagraph();
                        StartParagraph();
                        break;

                    case TokenType.ParagraphReset:
                        ResetParagraphSettings();
                        break;

                    case TokenType.ParagraphSpacing:
                        var paragraphSpacingToken = (ParagraphSpacing)token;
                        ChangeParagraphSpacing(paragraphSpacingToken.IsBefore, paragraphSpacingToken.Spacing);
                        break;

                    case TokenType.RightIndent:
                        var rightIndentToken = (RightIndent)token;
                        SetRightIndent(rightIndentToken.Indentation);
                        break;

                    case TokenType.RunReset:
                        ResetRunSettings();
                        break;

                    case TokenType.Shadow:
                        var shadow = (Tokens.Shadow)token;

                        if (shadow.IsActive)
                            StartShadow();
                        else
                            EndShadow();
                        break;

                    case TokenType.ShadowColor:
                        ChangeShadowColor(_colorTable.GetColor(((ShadowColor)token).ColorIndex));
                        break;

                    case TokenType.ShadowOpacity:
                        ChangeShadowOpacity(((ShadowOpacity)token).Opacity);
                        break;

                    case TokenType.ShadowPosX:
                        // Shadow offsets are reported only as a pair, whichever of X and Y comes
                        // first; a lone X or Y token is dropped.
                        if (nextToken?.TokenType == TokenType.ShadowPosY)
                        {
                            skipToken = true;
                            ChangeShadowPosition(((ShadowPosX)token).X, ((ShadowPosY)nextToken).Y);
                        }
                        break;

                    case TokenType.ShadowPosY:
                        if (nextToken?.TokenType == TokenType.ShadowPosX)
                        {
                            skipToken = true;
                            ChangeShadowPosition(((ShadowPosX)nextToken).X, ((ShadowPosY)token).Y);
                        }
                        break;

                    case TokenType.ShadowRadius:
                        ChangeShadowBlurRadius(((ShadowRadius)token).Radius);
                        break;

                    case TokenType.Strikethrough:
                        var strikethroughToken = (Strikethrough)token;

                        if (strikethroughToken.IsActive)
                            StartStrikethrough();
                        else
                            EndStrikethrough();
                        break;

                    case TokenType.StrikethroughColor:
                        var strikethroughColorToken = (StrikethroughColor)token;
                        SetStrikethroughColor(_colorTable.GetColor(strikethroughColorToken.ColorIndex));
                        break;

                    case TokenType.StrokeColor:
                        var strokeColorToken = (StrokeColor)token;
                        SetStrokeColor(_colorTable.GetColor(strokeColorToken.ColorIndex));
                        break;

                    case TokenType.StrokeThickness:
                        var strokeThicknessToken = (StrokeThickness)token;
                        // The thickness is reported as a magnitude, so a negative value gives the
                        // same stroke as its positive counterpart.
                        SetStrokeThickness(MathHelper.Abs(strokeThicknessToken.Thickness));
                        break;

                    case TokenType.Subscript:
                        var subscriptToken = (Subscript)token;
                        StartSubscript(subscriptToken.Level);
                        break;

                    case TokenType.Superscript:
                        var superscriptToken = (Superscript)token;
                        StartSuperscript(superscriptToken.Level);
                        break;

                    case TokenType.TabStop:
                        var tabToken = (Tokens.TabStop)token;
                        // A bare tab stop position is reported with the default left alignment.
                        AddTabStop(tabToken.Position);
                        break;

                    case TokenType.TabStopCenter:
                    case TokenType.TabStopRight:
                    case TokenType.TabStopDecimal:
                        // A center, right or decimal token applies to the tab stop that follows it
                        // and consumes it; a kind token without a following position is ignored.
                        // The discard arm cannot be reached for these three token types.
                        if (nextToken is Tokens.TabStop nextTabStopToken)
                        {
                            var position = nextTabStopToken.Position;
                            var type = token.TokenType switch
                            {
                                TokenType.TabStopCenter => TabStopType.Center,
                                TokenType.TabStopRight => TabStopType.Right,
                                TokenType.TabStopDecimal => TabStopType.Decimal,
                                _ => TabStopType.Left
                            };

                            AddTabStop(position, type);
                            skipToken = true;
                        }
                        break;

                    case TokenType.Underline:
                        var underlineToken = (Underline)token;
                        ChangeUnderline(underlineToken.UnderlineType);
                        break;

                    case TokenType.UnderlineColor:
                        var underlineColorIndex = ((UnderlineColor)token).ColorIndex;
                        var underlineColor = _colorTable.GetColor(underlineColorIndex);
                        // Index 0, or a color equal to UnderlineColor.DefaultColor, ends the
                        // underline color instead of starting one; highlight and background colors
                        // below follow the same rule with their own defaults.
                        if (underlineColorIndex > 0 && underlineColor != UnderlineColor.DefaultColor)
                            StartUnderlineColor(underlineColor);
                        else
                            EndUnderlineColor();
                        break;

                    case TokenType.HighlightColor:
                        var highlightColorIndex = ((HighlightColor)token).ColorIndex;
                        var highlightColor = _colorTable.GetColor(highlightColorIndex);
                        if (highlightColorIndex > 0 && highlightColor != HighlightColor.DefaultColor)
                            StartHighlightColor(highlightColor);
                        else
                            EndHighlightColor();
                        break;

                    case TokenType.BackgroundColor:
                        var backgroundColorIndex = ((BackgroundColor)token).ColorIndex;
                        var backgroundColor = _colorTable.GetColor(backgroundColorIndex);
                        if (backgroundColorIndex > 0 && backgroundColor != BackgroundColor.DefaultColor)
                            StartBackgroundColor(backgroundColor);
                        else
                            EndBackgroundColor();
                        break;

                    case TokenType.UnicodeCharacter:
                        var unicodeToken = (UnicodeCharacter)token;
                        // The Unicode character is emitted first; then its fallback,
                        // placeholderCount characters long, is dropped from what follows.
                        InsertPlainText(unicodeToken.Character.ToString());

                        // A count of 0 leaves the following token untouched. A hex fallback is
                        // dropped byte by byte instead, through skipCount, which makes the next
                        // placeholderCount hex tokens be skipped at the top of the loop.
                        if (placeholderCount > 0)
                        {
                            // Example: with placeholderCount 1 and a following text token "?abc",
                            // Substring(1) leaves "abc", which is inserted, and the text token is
                            // marked as consumed.
                            if (nextToken?.TokenType == TokenType.PlainText)
                            {
                                var remainder = ((PlainText)nextToken).Text.Substring(placeholderCount);
                                if (!string.IsNullOrEmpty(remainder))
                                    InsertPlainText(remainder);

                                skipToken = true;
                            }
                            else if (nextToken?.TokenType == TokenType.HexCharacter)
                                skipCount = placeholderCount;
                        }
                        break;

                    case TokenType.UnicodeCharacterPlaceholder:
                        var placeholderToken = (UnicodeCharacterPlaceholder)token;
                        // The count is local to this group call, so it applies to later Unicode
                        // characters here and in nested groups only.
                        placeholderCount = placeholderToken.CharacterCount;
                        break;

                    case TokenType.EmDash:
                        InsertPlainText(EmDash.UnicodeCharacter);
                        break;
                }
            }

            // Bytes still buffered at the end of the group are flushed, before the caller goes on
            // or, after the root group, closes the last paragraph.
            parseEncodedCharacters();
        }

        /// <summary>
        /// Each font entry is read into an index, an optional character set and code page, and a
        /// family name built from plain text, decoded hex bytes and Unicode characters in order.
        /// Entries without a non-negative index or with an empty name are not loaded.
        /// placeholderCount is a parameter of this call, so a count set in one entry carries over
        /// to the entries after it.
        /// </summary>
        private void ParseFontTable(Group fontGroup, Encoding encoding, int placeholderCount = 1)
        {
            // Nested groups inside entries are inlined first, so each entry can be read as one
            // flat sequence between delimiters.
            FlattenGroup(fontGroup);

            // The group's first token is skipped, and the rest is cut into one sequence per
            // delimiter.
            foreach (var fontGroupTokens in fontGroup.Tokens.Skip(1).Split(x => x.TokenType == TokenType.GroupDelimiter, true))
            {
                var fontIndex = -1;
                int? characterSet = null;
                int? codepage = null;
                var family = string.Empty;
                var skipToken = false;

                var encodedCharacters = new List<byte>();
                // Bytes are decoded with the document encoding passed in, not the entry's own code
                // page or character set, and appended without trimming.
                void parseEncodedCharacters()
                {
                    if (encodedCharacters.Empty())
                        return;

                    family += encoding.GetString(encodedCharacters.ToArray());
                    encodedCharacters.Clear();
                }

                foreach (var token in fontGroupTokens)
                {
                    if (skipToken)
                    {
                        skipToken = false;
                        continue;
                    }

                    var nextToken = fontGroupTokens.GetNext(token);

                    if (token.TokenType != TokenType.HexCharacter)
                        parseEncodedCharacters();

                    switch (token.TokenType)
                    {
                        case TokenType.FontIndex:
                            var fontToken = (Tokens.Font)token;
                            fontIndex = fontToken.FontIndex;
                            break;

                        case TokenType.FontCharacterSet:
                            var characterSetToken = (FontCharacterSet)token;
                            characterSet = characterSetToken.CharacterSet;
                            break;

                        case TokenType.CodePage:
                            var codepageToken = (CodePage)token;
                            codepage = codepageToken.Page;
                            break;

                        case TokenType.PlainText:
                            var plainTextToken = (PlainText)token;
                            // Each text piece is trimmed on its own, so spaces around keywords and
                            // before the delimiter stay out of the name.
                            family += plainTextToken.Text.Trim();
                            break;

                        case TokenType.HexCharacter:
                            var hexCharacterToken = (HexCharacter)token;
                            encodedCharacters.Add(hexCharacterToken.EncodedCharacter);
                            break;

                        case TokenType.UnicodeCharacter:
                            var unicodeToken = (UnicodeCharacter)token;
                            family += unicodeToken.Character.ToString();

                            // Only a text fallback is removed here: placeholderCount characters
                            // are cut from the start of the next text token, whose rest is
                            // appended untrimmed before the token is skipped.
                            if (placeholderCount > 0 && nextToken is PlainText fallbackText)
                            {
                                family += fallbackText.Text.Substring(placeholderCount);
                                skipToken = true;
                            }
                            break;

                        case TokenType.UnicodeCharacterPlaceholder:
                            var placeholderToken = (UnicodeCharacterPlaceholder)token;
                            placeholderCount = placeholderToken.CharacterCount;
                            break;
                    }
                }

                // Bytes left at the end of an entry are decoded before the entry is checked and
                // stored.
                parseEncodedCharacters();

                if (fontIndex >= 0 && !string.IsNullOrEmpty(family))
                    _fontTable.LoadFont(characterSet, codepage, family, fontIndex);
            }
        }

        /// <summary>
        /// Each delimiter-separated entry loads one color, in the order of the entries. Channels
        /// missing from an entry keep the red, green and blue of ColorTable.DefaultColor, and alpha
        /// always comes from it, so an entry with no components loads that default color outright.
        /// For example, an entry holding only a red of 255 gives red 255 with the default green and
        /// blue.
        /// </summary>
        private void ParseColorTable(Group colorGroup)
        {
            foreach (var colorGroupTokens in colorGroup.Tokens.Skip(1).Split(x => x.TokenType == TokenType.GroupDelimiter, true))
            {
                var red = ColorTable.DefaultColor.R;
                var green = ColorTable.DefaultColor.G;
                var blue = ColorTable.DefaultColor.B;

                // Only component tokens are read; a repeated component overwrites the earlier
                // value.
                foreach (var component in colorGroupTokens.OfType<ColorComponent>())
                {
                    switch (component.Component)
                    {
                        case ColorComponent.ComponentType.Red:
                            red = component.Value;
                            break;

                        case ColorComponent.ComponentType.Green:
                            green = component.Value;
                            break;

                        case ColorComponent.ComponentType.Blue:
                            blue = component.Value;
                            break;
                    }
                }

                _colorTable.LoadRGBAColor(red, green, blue, ColorTable.DefaultColor.A);
            }
        }

        /// <summary>
        /// Each entry names a color space with its first token, followed by component values.
        /// Missing components are filled in with 0 for a channel and 1 for alpha: a grayscale entry
        /// with the single value 0.5 loads gray 0.5 with alpha 1, and an sRGB entry with three
        /// values loads an opaque color. An empty entry or an unrecognised color space loads the
        /// default color.
        /// </summary>
        private void ParseExpandedColorTable(Group expandedColorGroup)
        {
            // Two leading tokens of the group are skipped here, one more than in the plain color
            // table.
            foreach (var colorGroupTokens in expandedColorGroup.Tokens.Skip(2).Split(x => x.TokenType == TokenType.GroupDelimiter, true))
            {
                if (!colorGroupTokens.Any())
                {
                    _colorTable.LoadDefaultColor();
                    continue;
                }

                var components = colorGroupTokens.OfType<ExpandedColorComponent>().Select(c => c.Value).ToArray();
                // Returns the value at a position, or a default when the entry gives fewer values:
                // 1, opaque, for alpha and 0 for any other channel.
                double getComponent(int index, bool isAlpha)
                {
                    if (index >= components.Length)
                        return isAlpha ? 1 : 0.0;

                    return components[index];
                }

                // The color space comes from the first token only; an entry whose first token is
                // no known color space falls to the default color even if it holds values.
                switch (colorGroupTokens[0].TokenType)
                {
                    case TokenType.ColorSpaceGrayscale:
                        _colorTable.LoadGrayscaleColor(
                            getComponent(0, false),
                            getComponent(1, true));
                        break;

                    case TokenType.ColorSpaceCMYK:
                        _colorTable.LoadCMYKAColor(
                            getComponent(0, false),
                            getComponent(1, false),
                            getComponent(2, false),
                            getComponent(3, false),
                            getComponent(4, true));
                        break;

                    // P3, sRGB and generic RGB are loaded the same way, as normalized RGB with
                    // alpha in fourth place.
                    case TokenType.ColorSpaceP3:
                    case TokenType.ColorSpaceSRGB:
                    case TokenType.ColorSpaceGenericRGB:
                        _colorTable.LoadNormalizedRGBAColor(
                            getComponent(0, false),
                            getComponent(1, false),
                            getComponent(2, false),
                            getComponent(3, true));
                        break;

                    default:
                        _colorTable.LoadDefaultColor();
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces every nested group, at any depth, with its own tokens in place, so only
        /// non-group tokens remain. Children are flattened before being spliced in, and they are
        /// copied to an array first because the token list changes during the loop. Each child's
        /// index is looked up again, since earlier splices shift positions. Example: tokens A, {B,
        /// {C}}, D become A, B, C, D.
        /// </summary>
        private void FlattenGroup(Group rootGroup)
        {
            foreach (var group in rootGroup.Tokens.OfType<Group>().ToArray())
            {
                FlattenGroup(group);
                var index = rootGroup.Tokens.IndexOf(group);
                rootGroup.Tokens.RemoveAt(index);
                rootGroup.Tokens.InsertRange(index, group.Tokens);
            }
        }

        /// <summary>
        /// Lists are parsed first to fill the list ID lookup, which each override then maps from
        /// its index to a list. An override whose list ID was never added, because its list was
        /// declined, is not recorded.
        /// </summary>
        private void ParseListTable(Group listGroup, Group listOverrideGroup, bool macRTF)
        {
            foreach (var list in listGroup.Tokens.OfType<Group>().Where(g => g.GroupType == TokenType.List))
                ParseListGroup(list, macRTF);

            foreach (var listOverride in listOverrideGroup.Tokens.OfType<Group>().Where(g => g.GroupType == TokenType.ListOverride))
            {
                var listID = listOverride.Tokens.FirstOrDefaultOf<ListID>();
                var listIndex = listOverride.Tokens.FirstOrDefaultOf<ListIndex>();
                // An override lacking either an ID or an index is skipped; a repeated override
                // index makes Dictionary.Add throw ArgumentException.
                if (listID != null && listIndex != null && _listTableLookup.TryGetValue(listID.ID, out var list))
                    _listOverrideTableLookup.Add(listIndex.Index, list);
            }
        }

        /// <summary>
        /// Adds one list through AddList, reads its levels in order of appearance, and records its
        /// list ID so overrides can find it. A list without a hybrid marker token is declined
        /// before AddList is called, and a negative result from AddList, which the base class
        /// always returns, declines it too; a declined list adds no levels and no ID.
        /// </summary>
        private void ParseListGroup(Group listGroup, bool macRTF)
        {
            if (!listGroup.Tokens.AnyOf<ListHybrid>())
                return;

            var currentList = AddList();
            if (currentList < 0)
                return;

            foreach (var levelGroup in listGroup.Tokens.OfType<Group>().Where(g => g.GroupType == TokenType.ListLevel))
                ParseLevelGroup(levelGroup, currentList, macRTF);

            var originalListID = listGroup.Tokens.FirstOrDefaultOf<ListID>();
            // A list without an ID still gets its levels, but no override can refer to it; a
            // repeated ID makes Add throw.
            if (originalListID != null)
                _listTableLookup.Add(originalListID.ID, currentList);
        }

        /// <summary>
        /// Builds a level's number format from two groups: the level numbers group gives, as byte
        /// values, the 1-based positions in the level text where a level number stands, and the
        /// level text group starts with a byte holding the text's length. The text is rebuilt from
        /// the tokens after that byte, cut to the length, and each numbered position is wrapped in
        /// braces to become a format placeholder. Without both groups the format stays empty.
        /// Defaults are a tab follower, Arabic numbering, no bullet and a start of 1.
        /// </summary>
        private void ParseLevelGroup(Group levelGroup, int listIndex, bool macRTF)
        {
            var followType = FollowType.Tab;
            var numberingScheme = NumberingScheme.Arabic;
            var numberingFormat = string.Empty;
            var isBullet = false;
            var startNumber = 1;

            var followToken = levelGroup.Tokens.FirstOrDefaultOf<LevelFollow>();
            var numberTypeToken = levelGroup.Tokens.FirstOrDefaultOf<LevelNumberType>();
            var numberStartToken = levelGroup.Tokens.FirstOrDefaultOf<LevelStartAt>();
            var levelNumbersGroup = levelGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.LevelNumbers);
            var levelTextGroup = levelGroup.Tokens.FirstOrDefaultOf<Group>(g => g.GroupType == TokenType.LevelText);

            if (followToken != null)
                followType = followToken.Follow;

            if (numberTypeToken != null)
                numberingScheme = ParseNumberingType(numberTypeToken.Numbering, out isBullet);

            if (numberStartToken != null)
                startNumber = numberStartToken.StartingNumber;

            if (levelNumbersGroup != null && levelTextGroup != null)
            {
                var indices = new List<int>();
                // Positions are made 0-based here: a byte of 1 refers to the first character of
                // the text.
                indices.AddRange(levelNumbersGroup.Tokens.OfType<HexCharacter>().Select(h => h.EncodedCharacter - 1));

                var countHex = levelTextGroup.Tokens.FirstOf<HexCharacter>();
                var format = string.Empty;

                // Only tokens after the length byte are read; token kinds other than the three
                // below, such as delimiters, are left out of the text.
                foreach (var t in levelTextGroup.Tokens.Skip(levelTextGroup.Tokens.IndexOf(countHex) + 1))
                {
                    switch (t.TokenType)
                    {
                        case TokenType.PlainText:
                            format += ((PlainText)t).Text;
                            break;

                        case TokenType.HexCharacter:
                            // A hex byte becomes the decimal digits of its value, so a byte of 0
                            // adds the character 0, which the braces later turn into the
                            // placeholder {0}.
                            format += ((HexCharacter)t).EncodedCharacter.ToString();
                            break;

                        case TokenType.UnicodeCharacter:
                            format += ((UnicodeCharacter)t).Character.ToString();
                            break;
                    }
                }

                // The length byte limits the text; text shorter than the length is kept whole.
                format = format.Substring(0, Math.Min(format.Length, countHex.EncodedCharacter));

                // Positions are wrapped from last to first so inserting braces never moves a
                // position still to be handled. Example: position bytes 1 and 3 and text bytes 0,
                // ".", 1, "." with length 4 give "0.1." and indices 2 then 0, so index 2 yields
                // "0.{1}." and index 0 yields "{0}.{1}.".
                foreach (var index in indices.OrderByDescending(p => p))
                    format = format.Insert(index + 1, "}").Insert(index, "{");

                numberingFormat = format;
            }

            // In Mac RTF a level whose whole format is the single placeholder {0} is reported as
            // not a bullet, even when its number type said bullet.
            if (macRTF && numberingFormat == "{0}")
                isBullet = false;

            AddLevel(listIndex, followType, numberingScheme, numberingFormat, isBullet, startNumber);
        }

        /// <summary>
        /// Reads only the first fill color and font size in list text and reports them as the
        /// bullet's color and size; the list text itself is not emitted.
        /// </summary>
        private void ParseListText(Group group)
        {
            var fillColor = group.Tokens.FirstOrDefaultOf<FillColor>();
            var fontSize = group.Tokens.FirstOrDefaultOf<FontSize>();

            if (fillColor != null)
                SetBulletColor(_colorTable.GetColor(fillColor.ColorIndex));

            if (fontSize != null)
                SetBulletSize(fontSize.CharacterSize);
        }

        /// <summary>
        /// Maps a number type onto the scheme passed to AddLevel. A bullet returns Arabic with
        /// isBullet set, and any type without a case also falls back to Arabic, with isBullet
        /// false.
        /// </summary>
        private NumberingScheme ParseNumberingType(LevelNumberType.NumberType numberType, out bool isBullet)
        {
            isBullet = false;

            switch (numberType)
            {
                case LevelNumberType.NumberType.Bullet:
                    isBullet = true;
                    return NumberingScheme.Arabic;
                case LevelNumberType.NumberType.OrdinalNumber:
                    return NumberingScheme.OrdinalNumber;
                case LevelNumberType.NumberType.ArabicWithLeadingZero:
                    return NumberingScheme.ArabicWithLeadingZero;
                case LevelNumberType.NumberType.UppercaseRomanNumeral:
                    return NumberingScheme.UppercaseRomanNumeral;
                case LevelNumberType.NumberType.LowercaseRomanNumeral:
                    return NumberingScheme.LowercaseRomanNumeral;
                case LevelNumberType.NumberType.UppercaseLetter:
                    return NumberingScheme.UppercaseLetter;
                case LevelNumberType.NumberType.LowercaseLetter:
                    return NumberingScheme.LowercaseLetter;
                case LevelNumberType.NumberType.UppercaseRussianAlphabet:
                    return NumberingScheme.UppercaseRussianAlphabet;
                case LevelNumberType.NumberType.LowercaseRussianAlphabet:
                    return NumberingScheme.LowercaseRussianAlphabet;
                case LevelNumberType.NumberType.UppercaseGreekNumerals:
                    return NumberingScheme.UppercaseGreekNumerals;
                case LevelNumberType.NumberType.LowercaseGreekNumerals:
                    return NumberingScheme.LowercaseGreekNumerals;
                default:
                    return NumberingScheme.Arabic;
            }
        }

        /// <summary>
        /// Hooks for the subclass; each does nothing here, so a subclass overrides only the events
        /// it needs. They are called in document order, and PushSettings and PopSettings surround
        /// each nested group walked as content.
        /// </summary>
        protected virtual void AddTabStop(double position, TabStopType type = TabStopType.Left) { }
        protected virtual void ChangeAdditionalLineSpacing(double spacing) { }
        protected virtual void ChangeAlignment(ParagraphAlignment alignment) { }
        protected virtual void ChangeCharacterSpacing(double spacing) { }
        protected virtual void ChangeFontSize(int fontSize) { }
        protected virtual void ChangeLevel(int levelIndex) { }
        protected virtual void ChangeLineSpacing(LineSpacingMode spacingMode, double spacing) { }
        protected virtual void ChangeList(int listIndex) { }
        protected virtual void ChangePaperWidth(double width) { }
        protected virtual void ChangeLeftMargin(double margin) { }
        protected virtual void ChangeRightMargin(double margin) { }
        protected virtual void ChangeTopMargin(double margin) { }
        protected virtual void ChangeBottomMargin(double margin) { }
        protected virtual void ChangeParagraphSpacing(bool isBefore, double spacing) { }
        protected virtual void ChangeShadowBlurRadius(double radius) { }
        protected virtual void ChangeShadowColor(Color color) { }
        protected virtual void ChangeShadowOpacity(double opacity) { }
        protected virtual void ChangeShadowPosition(double x, double y) { }
        protected virtual void ChangeUnderline(BarType underline) { }
        protected virtual void StartUnderlineColor(Color color) { }
        protected virtual void EndUnderlineColor() { }
        protected virtual void StartHighlightColor(Color color) { }
        protected virtual void StartBackgroundColor(Color color) { }
        protected virtual void EndHighlightColor() { }
        protected virtual void EndBackgroundColor() { }
        protected virtual void EndBold() { }
        protected virtual void EndItalic() { }
        protected virtual void EndParagraph() { }
        protected virtual void EndScript() { }
        protected virtual void EndShadow() { }
        protected virtual void EndStrikethrough() { }
        protected virtual void InsertPlainText(string text) { }
        protected virtual void InsertTab() { }
        protected virtual void PopSettings() { }
        protected virtual void PushSettings() { }
        protected virtual void ResetList() { }
        protected virtual void ResetParagraphSettings() { }
        protected virtual void ResetRunSettings() { }
        protected virtual void SetFirstLineIndent(double indent) { }
        protected virtual void SetFillColor(Color color) { }
        protected virtual void SetLeftIndent(double indent) { }
        protected virtual void SetRightIndent(double indent) { }
        protected virtual void SetStrikethroughColor(Color color) { }
        protected virtual void SetStrokeColor(Color color) { }
        protected virtual void SetStrokeThickness(double thickness) { }
        protected virtual void SetBulletColor(Color color) { }
        protected virtual void SetBulletSize(int fontSize) { }
        protected virtual void StartBold() { }
        protected virtual void StartItalic() { }
        protected virtual void StartParagraph() { }
        protected virtual void StartShadow() { }
        protected virtual void StartStrikethrough() { }
        protected virtual void StartSubscript(int level) { }
        protected virtual void StartSuperscript(int level) { }
        protected virtual void SwitchFont(string name) { }
        /// <summary>
        /// Returns the subclass's index for a new list, or a negative value to decline it. The base
        /// returns -1, so without an override no lists, levels or override mappings are loaded and
        /// every ListIndex token resets the list.
        /// </summary>
        protected virtual int AddList() => -1;
        /// <summary>
        /// Called once per level, in order of appearance, with the list index that AddList
        /// returned.
        /// </summary>
        protected virtual void AddLevel(int listIndex, FollowType follow, NumberingScheme numberingScheme, string numberingFormat, bool isBullet, int startNumber) { }
    }
}
