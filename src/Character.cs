/*
 * Holds the layout and drawing data for one shaped character: its text index, glyph and bounds,
 * baseline, position and advance, fill and stroke colours, decoration metrics and tab settings.
 * The constructor derives the font-dependent values by scaling the font's metrics with the shaped
 * character's scalars. Without a font it falls back to empty bounds, a null baseline, a zero
 * offset and zero line metrics. Position, extra advance, fill-group bounds and tab fields stay
 * settable for later layout steps.
 */
using Pro.Common.Mathematics;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Pro.Text
{
    internal class Character
    {
        public ShapedCharacter CharInfo { get; }

        public bool IsSelectable { get; }

        public int Index { get; }

        public bool IsWhitespace { get; }

        public Glyph Glyph { get; }

        public Rect<double> GlyphBounds { get; }

        public double? Baseline { get; }

        public Vector2<double> BaselineOffset { get; }

        public Vector2<double> Position { get; set; }

        /// <summary>
        /// Extra spacing added on top of the shaped advance in Advance; zero until something sets
        /// it.
        /// </summary>
        public Vector2<double> AdditionalAdvance { get; set; } = Vector2<double>.Zero;

        public Vector2<double> Advance => CharInfo.Advance + AdditionalAdvance;

        public TextFillBase Fill { get; }

        public Rect<double> FillGroupBounds { get; set; }

        public Color StrokeColor { get; }

        /// <summary>
        /// Stroke colour when a visible stroke exists, otherwise the fill's primary colour, or
        /// transparent when there is no fill.
        /// </summary>
        public Color LineColor => IsStroked ? StrokeColor : Fill?.PrimaryColor ?? Colors.Transparent;

        public Color UnderlineColor { get; }

        public Color? HighlightColor { get; }

        public double StrokeThickness { get; }

        /// <summary>
        /// Needs both a nonzero thickness and a colour with nonzero alpha.
        /// </summary>
        public bool IsStroked { get => StrokeThickness != 0 && StrokeColor.A > 0; }

        public bool IsStrickenthrough { get; }

        public double StrikethroughOffset { get; }

        public double StrikethroughThickness { get; }

        public bool IsUnderlined { get; }

        public double UnderlineOffset { get; }

        public double UnderlineThickness { get; }

        public double LineHeight { get; }

        public bool IsAnnotation { get; }

        public bool EndOfParagraph { get; }

        public TabStopType TabStopType { get; set; }

        public bool IsTab { get; set; }

        public bool IsDecimal { get; set; }

        public double TabAdvance { get; set; }

        public Character(ShapedCharacter charInfo, bool isSelectable, int indexOffset, bool isWhitespace, int scriptLevel, Vector2<double> position, TextFillBase fill, Color strokeColor, Color? underlineColor, Color? highlightColor, double strokeThickness, bool isStrickenthrough, bool isUnderlined, double lineHeight, bool isAnnotation, bool endOfParagraph)
        {
            CharInfo = charInfo;
            IsSelectable = isSelectable;
            // Non-selectable characters all take the bare offset, so they share one index instead
            // of mapping to their own position.
            Index = IsSelectable ? indexOffset + charInfo.Index : indexOffset;
            IsWhitespace = isWhitespace;
            Glyph = charInfo.Font?.GetGlyph(charInfo.GlyphIndex);
            GlyphBounds = Glyph?.Bounds.Scale(charInfo.FinalScalar) ?? Rect<double>.Empty;
            //The line baseline should be the first glyph's baseline
            Baseline = Glyph?.Baseline * charInfo.BaseScalar.Y;
            // Script-level offset scaled per axis by BaseScalar; zero when there is no font.
            BaselineOffset = charInfo.Font?.ScriptInfo.GetBaselineOffset(scriptLevel).ComponentwiseProduct(charInfo.BaseScalar) ?? Vector2<double>.Zero;
            Position = position;
            Fill = fill;
            StrokeColor = strokeColor;
            //Normalize stroke thickness
            StrokeThickness = (strokeThickness / ((charInfo.FinalScalar.X + charInfo.FinalScalar.Y) / 2)) * 2;
            IsStrickenthrough = isStrickenthrough;
            // Font offset scaled by FinalScalar.Y, then shifted by the script baseline offset so
            // the line follows shifted text; offset 0.3 at scale 10 with shift 2 gives 5.
            StrikethroughOffset = (charInfo.Font?.StrikethroughOffset ?? 0) * charInfo.FinalScalar.Y + BaselineOffset.Y;
            StrikethroughThickness = (charInfo.Font?.StrikethroughThickness ?? 0) * charInfo.FinalScalar.Y;
            IsUnderlined = isUnderlined;
            // Must come after Fill, StrokeColor and StrokeThickness are set, because the LineColor
            // fallback reads them.
            UnderlineColor = underlineColor ?? LineColor;
            HighlightColor = highlightColor;
            UnderlineOffset = (charInfo.Font?.UnderlineOffset ?? 0) * charInfo.FinalScalar.Y + BaselineOffset.Y;
            UnderlineThickness = (charInfo.Font?.UnderlineThickness ?? 0) * charInfo.FinalScalar.Y;
            LineHeight = lineHeight;
            IsAnnotation = isAnnotation;
            EndOfParagraph = endOfParagraph;
        }
    }
}
