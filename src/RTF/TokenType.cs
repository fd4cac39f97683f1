/*
 * Enumerates the RTF token kinds, and each token class reports its kind through IToken.TokenType.
 * StrokeColor, StrokeThickness, Subscript, Superscript, Underline and UnicodeCharacterPlaceholder
 * each return their matching member. After Unknown, the first four members describe document
 * structure and plain text, and the rest name formatting, table and list control words, mostly in
 * alphabetical order.
 */
namespace Pro.Text.RTF
{
    /// <summary>
    /// Identifies the kinds of RTF data that are supported by the framework.
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// Unknown is 0, so a default TokenType reads as Unknown; every value is explicit and they
        /// run to 90 with no gaps, so a new member needs an unused number such as 91 to leave
        /// existing numbers unchanged.
        /// </summary>
        Unknown                         = 0,  
        ExtendedMarker                  = 1,
        Group                           = 2,
        GroupDelimiter                  = 3,
        /// <summary>
        /// PlainText is the kind that IToken.IsText describes.
        /// </summary>
        PlainText                       = 4,
        AdditionalLineSpacing           = 5,
        Alignment                       = 6,
        BackgroundColor                 = 7,
        Bold                            = 8,
        CharacterSpacing                = 9,
        CodePage                        = 10,
        ClearScript                     = 11,
        ColorComponent                  = 12,
        ColorSpaceCMYK                  = 13,
        ColorSpaceP3                    = 14,
        ColorSpaceSRGB                  = 15,
        ColorSpaceGenericRGB            = 16,
        ColorSpaceGrayscale             = 17,
        ColorTable                      = 18,
        DefaultCharacterSet             = 19,
        DocumentVersion                 = 20,
        EmDash                          = 21,
        ExpandedColorComponent          = 22,
        ExpandedColorTable              = 23,
        FillColor                       = 24,
        FirstLineIndent                 = 25,
        FontCharacterSet                = 26,
        FontFamily                      = 27,
        FontIndex                       = 28,
        FontSize                        = 29,
        FontTable                       = 30,
        HexCharacter                    = 31,
        HighlightColor                  = 32,
        Italic                          = 33,
        LeftIndent                      = 34,
        LeftQuote                       = 35,
        LevelDepth                      = 36,
        LevelFollow                     = 37,
        LevelIndex                      = 38,
        LevelJustification              = 39,
        LevelNumbers                    = 40,
        LevelNumberType                 = 41,
        LevelStartAt                    = 42,
        LevelTemplate                   = 43,
        LevelText                       = 44,
        LineSpacing                     = 45,
        LineSpacingMode                 = 46,
        List                            = 47,
        ListHybrid                      = 48,
        ListID                          = 49,
        ListIndex                       = 50,
        ListLevel                       = 51,
        ListName                        = 52,
        ListText                        = 53,
        ListOverride                    = 54,
        ListOverrideCount               = 55,
        ListOverrideTable               = 56,
        ListSimple                      = 57,
        ListTable                       = 58,
        ListTemplate                    = 59,
        MacRTF                          = 60,
        Margin                          = 61,
        PaperWidth                      = 62,
        ParagraphBreak                  = 63,
        ParagraphReset                  = 64,
        ParagraphSpacing                = 65,
        RightIndent                     = 66,
        RightQuote                      = 67,
        RunReset                        = 68,
        Shadow                          = 69,
        ShadowColor                     = 70,
        ShadowOpacity                   = 71,
        ShadowPosX                      = 72,
        ShadowPosY                      = 73,
        ShadowRadius                    = 74,
        Strikethrough                   = 75,
        StrikethroughColor              = 76,
        /// <summary>
        /// StrokeColor matches 'strokec' followed by digits, which parse into an index into the
        /// document's color table.
        /// </summary>
        StrokeColor                     = 77,
        /// <summary>
        /// StrokeThickness matches 'strokewidth' with an optional minus sign; the number is divided
        /// by Constants.TwipMultiplier on read and multiplied back, truncated to int, on write.
        /// </summary>
        StrokeThickness                 = 78,
        StyleSheet                      = 79,
        /// <summary>
        /// Subscript and Superscript take an optional level: a missing number leaves Level at 1,
        /// and level 1 is written with no digits, so 'sub' round-trips as 'sub'.
        /// </summary>
        Subscript                       = 80,
        Superscript                     = 81,
        TabCharacter                    = 82,
        TabStop                         = 83,
        TabStopCenter                   = 84,
        TabStopRight                    = 85,
        TabStopDecimal                  = 86,
        /// <summary>
        /// Underline covers ul, ul0, ulnone, uld, uldash, uldashd and uldashdd, mapping each to a
        /// BarType; ulnone is written back as ul0.
        /// </summary>
        Underline                       = 87,
        UnderlineColor                  = 88,
        UnicodeCharacter                = 89,
        /// <summary>
        /// UnicodeCharacterPlaceholder matches 'uc' and digits, the count of fallback characters
        /// skipped after each UnicodeCharacter token.
        /// </summary>
        UnicodeCharacterPlaceholder     = 90
    }
}
