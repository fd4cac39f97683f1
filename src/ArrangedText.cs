/*
 * Lays out a text document into lines of positioned characters inside an optional maximum size,
 * draws them into a WPF DrawingContext, and answers caret, selection and hit-test queries on the
 * result. Queries and rendering call EnsureArranged first. It runs DoArrange lazily and, when the
 * document's scale mode allows, repeats it with different text scalars until the text fills the
 * available height. EnsureRenderPrepared then builds the data for the chosen rendering strategy.
 * Setters and document change events mark layout or render data stale and raise
 * ArrangeInvalidated. Freeze arranges and prepares once, then lets go of the document so the
 * instance can no longer change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Pro.Common.Collections;
using Pro.Common.Extensions;
using Pro.Common.Mathematics;
using Pro.Common.Utility;
using Pro.Text.Runs;

namespace Pro.Text
{
    /// <summary>
    /// Holds the results of the last layout (lines, arranged size, overflow state) and render
    /// caches. Both are rebuilt lazily after the Invalidate methods mark them stale.
    /// </summary>
    public class ArrangedText
    {
        /// <summary>
        /// Receives each arranged line in order. It gets the paragraph alignment, a rectangle from
        /// the line's left and top that is Right minus Left wide and one line height tall, and
        /// whether any character on the line is not whitespace.
        /// </summary>
        public delegate void LineIteratorDelegate(
            ParagraphAlignment alignment,
            Rect<double> bounds,
            bool hasNonWhitespaceCharacters);

        /// <summary>
        /// Selects which passes DoImmediateRender runs. UnderlineOnly skips highlights, outlines,
        /// fills and strikethroughs and draws only underlines. NoUnderline draws everything except
        /// underlines.
        /// </summary>
        public enum RenderMode
        {
            Normal,
            UnderlineOnly,
            NoUnderline,
        }

        /// <summary>
        /// These count as whitespace for layout but are never treated as breaking, so they are
        /// never recorded as word breaks and a line is not wrapped at them.
        /// </summary>
        private static readonly char[] NonBreakingSpaces = new char[]
        {
            '\u00A0', // Nonbreaking space
            '\u202F', // Narrow no-break space
            '\u2007', // Figure space
        };

        /// <summary>
        /// Layout box that includes the document margins. Infinite components, the default on both
        /// axes, turn off wrapping or vertical overflow in that direction. A change only marks
        /// layout stale; the arrange happens at the next query.
        /// </summary>
        public Vector2<double> MaxSize
        {
            get => _maxSize;
            set
            {
                EnsureUnfrozen();
                if (_maxSize != value)
                {
                    _maxSize = value;
                    InvalidateArrange();
                }
            }
        }

        public bool IsFrozen { get; private set; }

        /// <summary>
        /// When set, rendering clips to the finite axes of MaxSize, starting at the origin. It
        /// defaults to true.
        /// </summary>
        public bool ClipToMaxBounds
        {
            get => _clipToMaxBounds;
            set
            {
                EnsureUnfrozen();
                if (_clipToMaxBounds != value)
                {
                    _clipToMaxBounds = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// When set, each run's non-blank ChordAnnotation is laid out as extra characters that
        /// consume no document index, and annotated documents get extra Multiple line spacing.
        /// </summary>
        public bool RenderAnnotations
        {
            get => _renderAnnotations;
            set
            {
                EnsureUnfrozen();
                if (_renderAnnotations != value)
                {
                    _renderAnnotations = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Size of the laid-out text with the left and top margins subtracted. Reading it forces an
        /// arrange.
        /// </summary>
        public Vector2<double> ArrangedSize
        {
            get
            {
                EnsureArranged();
                return _arrangedSize;
            }
        }

        /// <summary>
        /// Unlike the other setters, this one drops only render data, not layout, and it does so
        /// even when the value has not changed.
        /// </summary>
        public RenderingStrategy RenderingStrategy
        {
            get => _renderingStrategy;
            set
            {
                EnsureUnfrozen();
                _renderingStrategy = value;
                InvalidateRender();
            }
        }

        public OverflowMode OverflowMode
        {
            get => _overflowMode;
            set
            {
                EnsureUnfrozen();
                if (_overflowMode != value)
                {
                    _overflowMode = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Any mode other than Continue makes layout stop at the first character or empty line that
        /// runs past the bottom of the available height.
        /// </summary>
        public bool StopOnOverflow => OverflowMode != OverflowMode.Continue;

        public bool DidOverflow
        {
            get
            {
                EnsureArranged();
                return _didOverflow;
            }
        }

        /// <summary>
        /// Document index of the first character, or the offset of the empty line, that did not fit
        /// vertically. It is -1 when nothing overflowed.
        /// </summary>
        public int OverflowCharacterIndex
        {
            get
            {
                EnsureArranged();
                return _overflowCharacterIndex;
            }
        }

        /// <summary>
        /// With StopWithSingleLinePadding this is the end index of the line committed before the
        /// most recent one. Otherwise it is the last breaking character, tab or line end seen
        /// before the overflow. It is -1 when nothing overflowed.
        /// </summary>
        public int OverflowBreakIndex
        {
            get
            {
                EnsureArranged();
                return _overflowBreakIndex;
            }
        }

        public int LineCount
        {
            get
            {
                EnsureArranged();
                return _lines.Length;
            }
        }

        /// <summary>
        /// Union of each character's glyph box moved to the character's position, where each box is
        /// widened to at least the advance minus the glyph offset. It is computed on first read and
        /// kept until the next DoArrange resets it.
        /// </summary>
        public Rect<double> RenderBounds
        {
            get
            {
                EnsureArranged();
                if (!_renderBounds.HasValue)
                {
                    // Use the slow boi if it hasn't been precomputed
                    _renderBounds = _lines.SelectMany(l => l.Characters).Select(
                            c => new Rect<double>(
                                c.Position + c.GlyphBounds.Position,
                                c.GlyphBounds.Size.Max(c.Advance - c.GlyphBounds.Position)))
                        .GetBoundingBox();
                }

                return _renderBounds.Value;
            }
        }

        /// <summary>
        /// When false, DoArrange ignores the document's text transform and lays out as if it were
        /// None.
        /// </summary>
        public bool CanTransform
        {
            get => _canTransform;
            set
            {
                EnsureUnfrozen();
                if (_canTransform != value)
                {
                    _canTransform = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// True only when a composition has a non-negative index and non-empty text. Layout then
        /// inserts that text at the index.
        /// </summary>
        public bool IsComposing => _compositionIndex >= 0 && !string.IsNullOrEmpty(_compositionString);

        /// <summary>
        /// Moves the DocumentChanged subscription from the old document to the new one, so only the
        /// current document's edits mark layout stale. Only a change of reference has any effect.
        /// </summary>
        public TextDocument Document
        {
            get => _document;
            set
            {
                EnsureUnfrozen();
                if (!ReferenceEquals(_document, value))
                {
                    if (_document != null)
                        _document.DocumentChanged -= OnDocumentChanged;
                    _document = value;
                    InvalidateArrange();
                    if (_document != null)
                        _document.DocumentChanged += OnDocumentChanged;
                }
            }
        }

        /// <summary>
        /// When set and the last arrange produced a margin box, which needs both MaxSize axes
        /// finite, rendering also clips to that box.
        /// </summary>
        public bool ClipToMargins
        {
            get => _clipToMargins;
            set
            {
                EnsureUnfrozen();
                if (_clipToMargins != value)
                {
                    _clipToMargins = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Target size for the smallest run. When scaling is allowed, the base scalar becomes this
        /// value divided by the smallest character size, e.g. 24 / 12 = 2.
        /// </summary>
        private const double BaseFontSize = 24;

        /// <summary>
        /// The fitting loop stops once arranged height divided by available height is between 0.95
        /// and 1.
        /// </summary>
        private const double FillRatioLowerBound = 0.95;
        private const double FillRatioUpperBound = 1;

        /// <summary>
        /// Convergence tolerances for the bounds gap in the fitting loop. The tighter one applies
        /// after an overflowing try, the looser one after a fitting try.
        /// </summary>
        private const double LowerTolerance = 0.00001;
        private const double UpperTolerance = 0.001;

        /// <summary>
        /// Weights for the next trial scalar, 0.55 × minimum + 0.45 × maximum, which leans slightly
        /// toward the smaller bound.
        /// </summary>
        private const double LowerWeight = 0.55;
        private const double UpperWeight = 0.45;


        /// <summary>
        /// Exponents applied to the first fill ratio when the text fits, to get the first bounds.
        /// For a fill ratio of 2 they give a minimum of 2^0.25 ≈ 1.19 and a maximum of 2^0.98 ≈
        /// 1.97.
        /// </summary>
        private const double LowerDecay = 0.25;
        private const double UpperDecay = 0.98;

        /// <summary>
        /// Every scaled character size is clamped into this range. For example, 12 × 0.5 × 1 = 6 is
        /// raised to 10.
        /// </summary>
        private const double LowerLimit = 10;
        private const double UpperLimit = 4000;

        /// <summary>
        /// On the try after this many, the fitting loop gives up and arranges with the largest
        /// scalar that fitted.
        /// </summary>
        private const int MaximumResizeAttempts = 20;

        private const double MiterLimit = 4;

        /// <summary>
        /// A strikethrough or underline segment recorded by the cached preparation and drawn again
        /// on each DoCacheRender.
        /// </summary>
        private struct CachedLine
        {
            public CachedLine(Pen pen, Vector2<double> start, Vector2<double> end)
            {
                Pen = pen;
                Start = start;
                End = end;
            }

            public Pen Pen { get; }

            public Vector2<double> Start { get; }

            public Vector2<double> End { get; }
        }

        private readonly TypefaceLibrary _library;
        private TextDocument _document;
        /// <summary>
        /// Margin box from the last arrange. It is set only when both MaxSize axes are finite.
        /// </summary>
        private Rect<double>? _marginClipBounds;
        private bool _clipToMargins;
        private bool _renderAnnotations;
        private RenderingStrategy _renderingStrategy = RenderingStrategy.Auto;

        /// <summary>
        /// False until EnsureArranged completes; InvalidateArrange resets it.
        /// </summary>
        private bool _arrangeValid;
        private Line[] _lines;
        private Vector2<double> _arrangedSize = Vector2<double>.Zero;
        /// <summary>
        /// Copied from the document's settings at the end of each EnsureArranged. Freeze clones it
        /// so the frozen instance keeps its own copy.
        /// </summary>
        private Shadow _shadow;
        private OverflowMode _overflowMode;
        private bool _didOverflow;
        private int _overflowCharacterIndex = -1;
        private int _overflowBreakIndex = -1;

        /// <summary>
        /// Clip for the immediate outline pass. It excludes the glyph shapes of stroked characters
        /// with translucent fill, so strokes are painted only outside those glyphs.
        /// </summary>
        private Geometry _fillMask;

        /// <summary>
        /// Strategy resolved by EnsureRenderPrepared. Null means render data must be rebuilt before
        /// drawing.
        /// </summary>
        private RenderingStrategy? _currentStrategy;
        private List<RenderGroup> _renderGroups;
        private List<CachedLine> _cachedLines;

        /// <summary>
        /// Set by EnsureRenderPrepared. When true, the shadow is drawn even with zero offset and
        /// zero blur.
        /// </summary>
        private bool _isTextTranslucent;

        /// <summary>
        /// _baseScalar brings the smallest run to BaseFontSize, and _textScalar is the factor the
        /// fitting loop searches for. Each character size is multiplied by both before clamping.
        /// </summary>
        private double _baseScalar = 1;
        private double _textScalar = 1;

        private Rect<double>? _renderBounds;

        /// <summary>
        /// An index of -1 with a null string means no composition is active.
        /// </summary>
        private int _compositionIndex = -1;
        private string _compositionString;

        /// <summary>
        /// The document's last character index, captured by Freeze so hit tests below the text
        /// still work after the document is released.
        /// </summary>
        private int _frozenLastCharacterIndex;

        private bool _canTransform = true;
        /// <summary>
        /// Set by DoArrange when a line is committed because a non-whitespace character did not
        /// fit. The fitting loop treats it as overflow.
        /// </summary>
        private bool _wordWrapped;

        public ArrangedText(TypefaceLibrary library)
        {
            _library = library;
        }

        /// <summary>
        /// Freezing lays out and prepares rendering once, then detaches from the document. A frozen
        /// instance never re-arranges, and setters throw. The document's last character index is
        /// kept for clicks below the text.
        /// </summary>
        public void Freeze()
        {
            if (IsFrozen)
                return;

            // Unsubscribes before IsFrozen is set. A later document change would otherwise reach
            // InvalidateArrange, which throws once the instance is frozen.
            if (_document != null)
                _document.DocumentChanged -= OnDocumentChanged;

            // Arranging and preparing do not call EnsureUnfrozen, so they still run after the flag
            // is set.
            IsFrozen = true;
            EnsureArranged();
            EnsureRenderPrepared();
            _frozenLastCharacterIndex = _document?.LastCharacterIndex ?? 0;
            // After this, hit tests below the last line use _frozenLastCharacterIndex, and no code
            // reads the document again.
            _document = null;
            _shadow = _shadow?.Clone();
        }

        /// <summary>
        /// Guard used by every setter and by both invalidation methods. It throws
        /// InvalidOperationException once the instance is frozen.
        /// </summary>
        private void EnsureUnfrozen()
        {
            if (IsFrozen)
                throw new InvalidOperationException();
        }

        #region Render

        /// <summary>
        /// Draws all text with document colours, the whole range, normal mode and the shadow.
        /// </summary>
        public void RenderText(DrawingContext dc)
        {
            RenderText(dc, null, null, null, null, Range.All, RenderMode.Normal, true);
        }

        public void RenderText(DrawingContext dc, Range range, RenderMode renderMode)
        {
            RenderText(dc, null, null, null, null, range, renderMode, true);
        }

        public void RenderText(
            DrawingContext dc,
            Brush overrideFillBrush,
            Brush overrideStrokeBrush,
            Brush overrideUnderlineBrush,
            Brush overrideStrikeBrush,
            bool renderTextShadow = true)
        {
            RenderText(
                dc,
                overrideFillBrush,
                overrideStrokeBrush,
                overrideUnderlineBrush,
                overrideStrikeBrush,
                Range.All,
                RenderMode.Normal,
                renderTextShadow);
        }

        /// <summary>
        /// Main render entry that the other overloads call. Override brushes replace the document
        /// colours for fill, outline, underline and strikethrough, and only characters whose index
        /// lies in range are drawn on the immediate path.
        /// </summary>
        public void RenderText(
            DrawingContext dc,
            Brush overrideFillBrush,
            Brush overrideStrokeBrush,
            Brush overrideUnderlineBrush,
            Brush overrideStrikeBrush,
            Range range,
            RenderMode renderMode,
            bool renderTextShadow)
        {
            // Range.All becomes an open-ended index range so the immediate path can compare
            // character indices. isAllRange keeps the original choice for the cached-path check.
            var isAllRange = range == Range.All;
            if (isAllRange)
                range = new Range(0, int.MaxValue);

            EnsureArranged();
            EnsureRenderPrepared();

            // When StopOnOverflow is set and layout stopped at an overflow, rendering throws
            // instead of drawing.
            if (StopOnOverflow && _didOverflow)
                throw new InvalidOperationException("Rendering overflowing text that hasn't been fully arranged is not supported");

            var dcToUse = dc;
            DrawingVisual visualToUse = null;
            // A shadow needs an enabled shadow setting, the caller's consent, and either
            // translucent text or a non-zero offset or blur.
            var hasShadow = (_shadow?.IsEnabled ?? false) && renderTextShadow && (_isTextTranslucent || _shadow.Offset > 0 || _shadow.BlurRadius > 0);
            if (hasShadow)
            {
                // Text is drawn into a separate visual that carries a DropShadowEffect. After the
                // visual's context is closed, the visual is painted into dc through a VisualBrush.
                visualToUse = new DrawingVisual
                {
                    Effect = new System.Windows.Media.Effects.DropShadowEffect
                    {
                        BlurRadius = _shadow.BlurRadius,
                        Color = _shadow.Color,
                        Opacity = _shadow.Opacity,
                        Direction = _shadow.Angle.CartesianValue,
                        ShadowDepth = _shadow.Offset,
                        RenderingBias = System.Windows.Media.Effects.RenderingBias.Quality,
                    },
                };
                dcToUse = visualToUse.RenderOpen();
            }

            // Max-bounds clipping applies only if at least one MaxSize axis is finite. An infinite
            // axis leaves that direction unclipped.
            var hasMaxBounds = ClipToMaxBounds && (!double.IsInfinity(MaxSize.X) || !double.IsInfinity(MaxSize.Y));
            var hasMarginBounds = ClipToMargins && _marginClipBounds.HasValue;
            var hasBounds = hasMaxBounds || hasMarginBounds;
            if (hasBounds)
            {
                // Starts from a huge rectangle so each finite axis and the margin box can only
                // shrink it.
                var bounds = new Rect<double>(int.MinValue, int.MinValue, uint.MaxValue - 1, uint.MaxValue - 1);

                if (hasMaxBounds)
                {
                    if (!double.IsInfinity(MaxSize.X))
                    {
                        bounds.Left = Math.Max(bounds.Left, 0);
                        bounds.Right = Math.Min(bounds.Right, MaxSize.X);
                    }

                    if (!double.IsInfinity(MaxSize.Y))
                    {
                        bounds.Top = Math.Max(bounds.Top, 0);
                        bounds.Bottom = Math.Min(bounds.Bottom, MaxSize.Y);
                    }
                }

                if (hasMarginBounds)
                {
                    var marginBounds = _marginClipBounds.Value;
                    bounds.Left = Math.Max(bounds.Left, marginBounds.Left);
                    bounds.Top = Math.Max(bounds.Top, marginBounds.Top);
                    bounds.Right = Math.Min(bounds.Right, marginBounds.Right);
                    bounds.Bottom = Math.Min(bounds.Bottom, marginBounds.Bottom);
                }

                dcToUse.PushClip(new RectangleGeometry(bounds));
            }

            // EnsureRenderPrepared has already resolved the strategy, and it only ever yields
            // Cached or Immediate.
            switch (_currentStrategy)
            {
                case RenderingStrategy.Cached:
                    if (!isAllRange || renderMode != RenderMode.Normal)
                        throw new NotImplementedException("Never wrote range and render mode handling for the cached render path because cached path wasn't used");
                    DoCacheRender(dcToUse, overrideFillBrush, overrideStrokeBrush);
                    break;
                case RenderingStrategy.Immediate:
                    DoImmediateRender(dcToUse, overrideFillBrush, overrideStrokeBrush, overrideUnderlineBrush, overrideStrikeBrush, range, renderMode);
                    break;
            }

            if (hasBounds)
                dcToUse.Pop();

            if (hasShadow)
            {
                // The visual's drawing context must be closed before its ContentBounds can be
                // read.
                dcToUse.Close();

                if (visualToUse.ContentBounds.IsEmpty == false)
                {
                    // Turns the shadow offset into a vector along the shadow angle. The painted
                    // rectangle covers both the padded content box and that box moved by the
                    // offset.
                    var offsetVector = new Vector2<double>(_shadow.Offset, 0).Rotate(Vector2<double>.Zero, _shadow.Angle.InvertedCartesianValue);
                    var visualBounds = ((Rect<double>)visualToUse.ContentBounds).Pad(_shadow.BlurRadius);
                    var offsetBounds = new Rect<double>(visualBounds.Position + offsetVector, visualBounds.Size);
                    var totalBounds = new[] { visualBounds, offsetBounds }.GetBoundingBox();
                    dc.DrawRectangle(new VisualBrush(visualToUse), null, totalBounds);
                }
            }
        }

        /// <summary>
        /// Stores in-progress input text and the document index where layout should insert it. Only
        /// a change of index or text marks layout stale.
        /// </summary>
        public void SetComposition(int index, string value)
        {
            EnsureUnfrozen();
            var hasChange = _compositionIndex != index ||
                            _compositionString != value;
            _compositionIndex = index;
            _compositionString = value;
            if (hasChange)
                InvalidateArrange();
        }

        /// <summary>
        /// Marks layout stale only if a composition was actually showing.
        /// </summary>
        public void ClearComposition()
        {
            EnsureUnfrozen();
            var wasComposing = IsComposing;
            _compositionIndex = -1;
            _compositionString = null;
            if (wasComposing)
                InvalidateArrange();
        }

        /// <summary>
        /// Resolves Auto through GuessRenderingStrategy, which returns Immediate. Cached and
        /// Immediate pass through unchanged, and any other value throws NotSupportedException.
        /// </summary>
        private RenderingStrategy GetRenderingStrategy()
        {
            switch (RenderingStrategy)
            {
                case RenderingStrategy.Auto:
                    return GuessRenderingStrategy();
                case RenderingStrategy.Cached:
                case RenderingStrategy.Immediate:
                    return RenderingStrategy;
                default:
                    throw new NotSupportedException();
            }
        }

        private RenderingStrategy GuessRenderingStrategy()
        {
            return RenderingStrategy.Immediate;
        }

        /// <summary>
        /// Groups every glyph-bearing character by fill, stroke and scalars into one frozen
        /// geometry per group, each with a brush, a pen and an optional fill mask. Strikethrough
        /// and underline segments are recorded into _cachedLines through the handlers' callbacks.
        /// </summary>
        private void PrepareCacheRender()
        {
            var maxStrokeThickness = 0.0;

            // The handlers append segments instead of drawing them, and they get unit scale
            // because the recorded lines are drawn later without a pushed scale.
            var strikeHandler = new LineHandler(LineHandler.LineType.Strikethrough,
                (pen, start, end) => { _cachedLines.Add(new CachedLine(pen, start, end)); }, true);
            var underlineHandler =
                new LineHandler(LineHandler.LineType.Underline, (pen, start, end) => { _cachedLines.Add(new CachedLine(pen, start, end)); }, true);

            _renderGroups = new List<RenderGroup>();
            _cachedLines = new List<CachedLine>();
            _fillMask = null;

            // Groups are formed with CanRenderGroup as the equality test and
            // GenerateRenderGroupHashcode as the hash. Characters from different lines can share a
            // group.
            var groupedCharacters = _lines.SelectMany(l => l.Characters.Where(c => c.Glyph != null)).GroupBy(CanRenderGroup, GenerateRenderGroupHashcode);
            foreach (var characterGroup in groupedCharacters)
            {
                var isFillVisible = true;
                var drawFillMask = false;
                RenderGroup currentRenderGroup = null;
                var currentGeometryGroup = new GeometryGroup { FillRule = FillRule.Nonzero };

                foreach (var character in characterGroup)
                {
                    // The first character of a group decides its pen, brush, fill visibility and
                    // scalar. Later characters only add geometry.
                    if (currentRenderGroup == null)
                    {
                        var renderGroupStrokePen = character.IsStroked
                            ? new Pen(new SolidColorBrush(character.StrokeColor), character.StrokeThickness)
                            {
                                MiterLimit = MiterLimit,
                            }
                            : null;

                        // A transparent fill gives the group no brush, so DoCacheRender skips the
                        // group in its fill pass.
                        if (character.Fill?.IsTransparent ?? false)
                            isFillVisible = false;

                        if (character.Fill?.IsTranslucent ?? false)
                            drawFillMask = true;

                        // maxStrokeThickness is never reset between groups, so each fill mask is
                        // padded for the thickest stroke seen so far.
                        maxStrokeThickness = Math.Max(maxStrokeThickness, renderGroupStrokePen?.Thickness ?? 0);

                        currentRenderGroup = new RenderGroup(
                            currentGeometryGroup,
                            isFillVisible ? GetCharacterFillBrush(character, MaxSize) : null,
                            renderGroupStrokePen,
                            character.CharInfo.FinalScalar);
                    }

                    // Each outline is cloned and translated by its position divided by the group
                    // scalar, because DoCacheRender pushes that scalar as a ScaleTransform before
                    // drawing.
                    var translatedCharacter = character.Glyph.Geometry.Clone();
                    translatedCharacter.Transform = GetCharacterTransform(character, currentRenderGroup.Scalar);
                    translatedCharacter.Freeze();
                    currentGeometryGroup.Children.Add(translatedCharacter);
                }

                currentGeometryGroup.Freeze();

                // Only stroked groups with a translucent fill get a mask, so their strokes are
                // painted outside the glyph shapes only.
                if (currentRenderGroup.StrokePen != null && drawFillMask)
                    currentRenderGroup.FillMask = SetupFillMask(currentGeometryGroup, maxStrokeThickness);
                _renderGroups.Add(currentRenderGroup);
            }

            // Every character on every line goes through both handlers, with or without a glyph,
            // and each line ends with HandleLineEnd.
            foreach (var line in _lines)
            {
                foreach (var character in line.Characters)
                {
                    strikeHandler.HandleCharacter(line, character, new SolidColorBrush(character.LineColor), Vector2<double>.One);
                    underlineHandler.HandleCharacter(line, character, new SolidColorBrush(character.UnderlineColor), Vector2<double>.One);
                }

                strikeHandler.HandleLineEnd(line, Vector2<double>.One);
                underlineHandler.HandleLineEnd(line, Vector2<double>.One);
            }
        }

        /// <summary>
        /// Builds only the fill mask for the immediate path. It collects the outlines of stroked
        /// glyphs with translucent fill, placed in document coordinates, and cuts them out of a
        /// rectangle padded for the thickest such stroke. When no character qualifies, the mask is
        /// null.
        /// </summary>
        private void PrepareImmediateRender()
        {
            var maxStrokeThickness = 0.0;
            GeometryGroup fillMaskGeometryGroup = null;
            foreach (var line in _lines)
                foreach (var character in line.Characters.Where(c => c.Glyph != null && c.StrokeThickness != 0 && (c.Fill?.IsTranslucent ?? false)))
                {
                    if (fillMaskGeometryGroup == null)
                        fillMaskGeometryGroup = new GeometryGroup { FillRule = FillRule.Nonzero };
                    var translatedCharacter = character.Glyph.Geometry.Clone();
                    var transformGroup = new TransformGroup();
                    // Translating by position divided by the scalar and then scaling by the scalar
                    // puts the outline at its final document position. This matters because the
                    // mask is pushed while no scale is active.
                    transformGroup.Children.Add(GetCharacterTransform(character, character.CharInfo.FinalScalar));
                    transformGroup.Children.Add(new ScaleTransform(character.CharInfo.FinalScalar.X,
                        character.CharInfo.FinalScalar.Y));
                    translatedCharacter.Transform = transformGroup;
                    translatedCharacter.Freeze();
                    fillMaskGeometryGroup.Children.Add(translatedCharacter);
                    maxStrokeThickness = Math.Max(maxStrokeThickness, character.StrokeThickness);
                }

            _fillMask = SetupFillMask(fillMaskGeometryGroup, maxStrokeThickness);
        }

        /// <summary>
        /// Returns null for a null group. Otherwise it returns a rectangle around the glyphs,
        /// padded by four times the thickest stroke, with the glyph shapes cut out. Clipping to it
        /// lets strokes paint only outside the glyphs.
        /// </summary>
        private Geometry SetupFillMask(GeometryGroup geometryGroup, double maxStrokeThickness)
        {
            if (geometryGroup == null)
                return null;

            var geometryRectangle = new RectangleGeometry(((Rect<double>)geometryGroup.Bounds).Pad(maxStrokeThickness * 4));
            geometryRectangle.Freeze();
            geometryGroup.Freeze();

            var notGeometry = new CombinedGeometry
            {
                GeometryCombineMode = GeometryCombineMode.Exclude,
                Geometry1 =
                    new RectangleGeometry(((Rect<double>)geometryGroup.Bounds).Pad(maxStrokeThickness * 4)),
                Geometry2 = geometryGroup
            };
            notGeometry.Freeze();

            return notGeometry;
        }

        /// <summary>
        /// Two characters may share one cached geometry only if their fill, stroke thickness,
        /// stroke colour, base scalar and script scalar all match.
        /// </summary>
        private static bool CanRenderGroup(Character lhs, Character rhs)
            => lhs.Fill == rhs.Fill &&
               lhs.StrokeThickness == rhs.StrokeThickness &&
               lhs.StrokeColor == rhs.StrokeColor &&
               lhs.CharInfo.BaseScalar == rhs.CharInfo.BaseScalar &&
               lhs.CharInfo.ScriptScalar == rhs.CharInfo.ScriptScalar;

        /// <summary>
        /// Hash over the same fields the equality compares, so characters that match also hash
        /// alike.
        /// </summary>
        private static int GenerateRenderGroupHashcode(Character character)
            => HashCodeHelper.GenerateHashCode(
                character.Fill,
                character.StrokeColor,
                character.StrokeThickness,
                character.CharInfo.BaseScalar,
                character.CharInfo.ScriptScalar);

        /// <summary>
        /// Draws the prepared groups in three passes: strokes (each clipped by its group's mask),
        /// then fills on top, then the recorded lines. Group geometry is stored divided by the
        /// group scalar, so each group pushes that scalar first. An override stroke brush keeps the
        /// group's pen thickness.
        /// </summary>
        private void DoCacheRender(DrawingContext dc, Brush overrideFillBrush, Brush overrideStrokeBrush)
        {
            // Characters with stroke
            foreach (var renderGroup in _renderGroups.Where(g => g.StrokePen != null))
            {
                dc.PushTransform(new ScaleTransform(renderGroup.Scalar.X, renderGroup.Scalar.Y));

                if (renderGroup.FillMask != null)
                    dc.PushClip(renderGroup.FillMask);

                dc.DrawGeometry(
                    null,
                    overrideStrokeBrush != null ?
                        new Pen(overrideStrokeBrush, renderGroup.StrokePen.Thickness) { MiterLimit = MiterLimit } :
                        renderGroup.StrokePen,
                    renderGroup.RenderGeometry);

                if (renderGroup.FillMask != null)
                    dc.Pop();

                dc.Pop();
            }

            // All characters' fill
            foreach (var renderGroup in _renderGroups.Where(g => g.FillBrush != null))
            {
                dc.PushTransform(new ScaleTransform(renderGroup.Scalar.X, renderGroup.Scalar.Y));
                dc.DrawGeometry(overrideFillBrush ?? renderGroup.FillBrush, null, renderGroup.RenderGeometry);
                dc.Pop();
            }

            // Strikethroughs and underlines
            foreach (var line in _cachedLines)
                dc.DrawLine(line.Pen, line.Start, line.End);
        }

        /// <summary>
        /// Draws character by character from _lines, limited to indices in [range.Start,
        /// range.End). The order is highlights, then outlines under the fill mask, then fills with
        /// strikethroughs and underlines handled per character. One ScaleTransform for the current
        /// scalar stays pushed, is replaced only when the scalar changes, and is popped at the end.
        /// </summary>
        private void DoImmediateRender(DrawingContext dc, Brush overrideFillBrush, Brush overrideStrokeBrush, Brush overrideUnderlineBrush, Brush overrideStrikeBrush, Range range, RenderMode renderMode)
        {
            bool characterInRange(Character character) => character.Index >= range.Start && character.Index < range.End;

            Vector2<double>? currentScalar = null;

            if (renderMode != RenderMode.UnderlineOnly)
            {
                // Highlights
                foreach (var line in _lines)
                    foreach (var lineRun in line.Characters.Where(characterInRange).ContiguousGroups((a, b) => a.HighlightColor == b.HighlightColor))
                    {
                        var highlightColor = lineRun.First().HighlightColor;
                        if (highlightColor == null)
                            continue;
                        var highlightRectangle =
                            lineRun.Where(c => c.Glyph != null && c.IsWhitespace == false)
                                .Select(c => new Rect<double>(c.Position.X, line.Top, c.Advance.X, line.LineHeight))
                                .GetBoundingBox();
                        dc.DrawRectangle(new SolidColorBrush(highlightColor.Value), null, highlightRectangle);
                    }

                // The mask is pushed before any scale, which matches the document-space geometry
                // PrepareImmediateRender built.
                if (_fillMask != null)
                    dc.PushClip(_fillMask);

                // Outline
                foreach (var line in _lines)
                    foreach (var character in line.Characters.Where(c => characterInRange(c) && c.Glyph != null && c.StrokeThickness != 0 && c.StrokeColor.A > 0))
                    {
                        PushCharacterScalar(dc, ref currentScalar, character);
                        dc.PushTransform(GetCharacterTransform(character, currentScalar.Value));
                        dc.DrawGeometry(
                            null,
                            new Pen(overrideStrokeBrush ?? new SolidColorBrush(character.StrokeColor), character.StrokeThickness)
                            {
                                MiterLimit = MiterLimit,
                            },
                            character.Glyph.Geometry);
                        dc.Pop();
                    }

                if (_fillMask != null)
                {
                    // The scale pushed inside the clip has to be popped before the clip, because
                    // DrawingContext pops in stack order. Clearing currentScalar makes the fill
                    // pass push a fresh scale.
                    ClearCharacterScalar(dc, ref currentScalar);
                    dc.Pop();
                }
            }

            // Both handlers draw straight into dc. Strikethroughs are left out for UnderlineOnly
            // and underlines for NoUnderline.
            var strikeHandler = renderMode == RenderMode.UnderlineOnly
                ? null
                : new LineHandler(LineHandler.LineType.Strikethrough, (pen, start, end) => dc.DrawLine(pen, start, end), overrideFillBrush == null);
            var underlineHandler = renderMode == RenderMode.NoUnderline
                ? null
                : new LineHandler(LineHandler.LineType.Underline, (pen, start, end) => dc.DrawLine(pen, start, end), overrideFillBrush == null);

            // Fill and lines
            foreach (var line in _lines)
            {
                foreach (var character in line.Characters.Where(characterInRange))
                {
                    PushCharacterScalar(dc, ref currentScalar, character);

                    // Fill is drawn when there is a glyph and either an override brush or a fill
                    // that is not transparent. A null fill counts as transparent.
                    if (character.Glyph != null && (overrideFillBrush != null || (character.Fill?.IsTransparent ?? true) == false))
                    {
                        if (renderMode != RenderMode.UnderlineOnly)
                        {
                            var brush = overrideFillBrush ?? GetCharacterFillBrush(character, MaxSize);
                            dc.PushTransform(GetCharacterTransform(character, currentScalar.Value));
                            dc.DrawGeometry(brush, null, character.Glyph.Geometry);
                            dc.Pop();
                        }
                    }

                    // Handlers see every in-range character, whitespace and glyphless ones
                    // included, with the pushed scalar or unit scale when none is pushed.
                    strikeHandler?.HandleCharacter(line, character, overrideStrikeBrush ?? new SolidColorBrush(character.LineColor), currentScalar ?? Vector2<double>.One);
                    underlineHandler?.HandleCharacter(line, character, overrideUnderlineBrush ?? new SolidColorBrush(character.UnderlineColor), currentScalar ?? Vector2<double>.One);
                }

                strikeHandler?.HandleLineEnd(line, currentScalar ?? Vector2<double>.One);
                underlineHandler?.HandleLineEnd(line, currentScalar ?? Vector2<double>.One);
            }

            // Pops the scale that is still pushed from the last character that had one.
            if (currentScalar != null)
                dc.Pop();
        }

        /// <summary>
        /// Keeps at most one scale pushed. When the character's FinalScalar differs from the pushed
        /// one, the old scale is popped and the new one pushed. A character without CharInfo leaves
        /// both the context and currentScalar untouched.
        /// </summary>
        private static void PushCharacterScalar(DrawingContext dc, ref Vector2<double>? currentScalar, Character character)
        {
            if (character.CharInfo == null)
                return;
            if (currentScalar is null || character.CharInfo.FinalScalar != currentScalar)
            {
                if (currentScalar is object)
                    dc.Pop();
                dc.PushTransform(new ScaleTransform(character.CharInfo.FinalScalar.X, character.CharInfo.FinalScalar.Y));
            }

            currentScalar = character.CharInfo.FinalScalar;
        }

        /// <summary>
        /// Pops the pushed scale, if any, and records that none is active.
        /// </summary>
        private static void ClearCharacterScalar(DrawingContext dc, ref Vector2<double>? currentScalar)
        {
            if (currentScalar is object)
            {
                dc.Pop();
                currentScalar = null;
            }
        }

        /// <summary>
        /// Divides the position by the pushed scale so the glyph lands on its document position
        /// once scaled. For example, position (30, 10) under scale (2, 2) translates by (15, 5).
        /// </summary>
        private static Transform GetCharacterTransform(Character character, Vector2<double> currentScale)
        {
            var unscaledPos = character.Position.ComponentwiseQuotient(currentScale);
            return new TranslateTransform(unscaledPos.X, unscaledPos.Y);
        }

        /// <summary>
        /// A solid fill gives a solid brush. A gradient fill gives a linear gradient whose ends are
        /// expressed relative to this glyph's own box, so neighbouring glyphs continue one gradient
        /// across their fill group, or across the MaxSize box when StretchToDocumentBounds is set
        /// and both sizes are real. Other fill types give null.
        /// </summary>
        private static Brush GetCharacterFillBrush(Character character, Vector2<double> maxSize)
        {
            switch (character.Fill.TextFillType)
            {
                case TextFillType.SolidColor:
                    return new SolidColorBrush(((SolidTextFill)character.Fill).Color);

                case TextFillType.Gradient:
                    var gradientTextFill = (GradientTextFill)character.Fill;

                    // The span box is rotated by the inverse gradient angle. Its left and right
                    // centre points are then rotated back about its centre, which gives the
                    // gradient's two ends in document coordinates.
                    var bounds =
                        (gradientTextFill.StretchToDocumentBounds && maxSize.X.IsReal() && maxSize.Y.IsReal() ?
                            new Rect<double>(maxSize) :
                            character.FillGroupBounds)
                        .Rotate(-gradientTextFill.Angle.InvertedCartesianValue);

                    var leftGradientUnscaledTextPoint = bounds.LeftCenter
                        .Rotate(bounds.Center, gradientTextFill.Angle.InvertedCartesianValue);
                    var rightGradientUnscaledTextPoint = bounds.RightCenter
                        .Rotate(bounds.Center, gradientTextFill.Angle.InvertedCartesianValue);

                    return new LinearGradientBrush(gradientTextFill.StartColor, gradientTextFill.EndColor, 0)
                    {
                        StartPoint = (leftGradientUnscaledTextPoint - (character.Position + character.GlyphBounds.Position))
                                .ComponentwiseQuotient(character.GlyphBounds.Size),
                        EndPoint = (rightGradientUnscaledTextPoint - (character.Position + character.GlyphBounds.Position))
                                .ComponentwiseQuotient(character.GlyphBounds.Size),
                    };
                default:
                    return null;
            }
        }

        #endregion Render

        #region Functional

        /// <summary>
        /// Scans selectable characters line by line. A caret at a character's index sits at that
        /// character's position when it is first on its line, otherwise at the end of the previous
        /// selectable character. A caret one past a paragraph-ending character sits after that
        /// character. Empty lines match on IndexOffset. An unknown index gives (0, 0) with height
        /// 0.
        /// </summary>
        public Vector2<double> GetCaretPosition(int caretIndex, out double caretHeight)
        {
            EnsureArranged();
            foreach (var line in _lines)
            {
                Character pastCharacter = null;
                foreach (var character in line.Characters.Where(c => c.IsSelectable))
                {
                    var currentIndex = character.Index;
                    // Example: if index 9 ends its paragraph, caret 10 matches it and returns its
                    // position plus its advance, with height taken from that character.
                    var isAfterCharacter = character.EndOfParagraph && currentIndex + 1 == caretIndex;
                    if (isAfterCharacter || currentIndex == caretIndex)
                    {
                        if (pastCharacter == null || isAfterCharacter)
                        {
                            // Caret height follows the character's script scalar, so smaller
                            // scaled characters get a shorter caret.
                            caretHeight = character.LineHeight * character.CharInfo.ScriptScalar.Y;
                            var additionalOffset = isAfterCharacter ? character.Advance : Vector2<double>.Zero;
                            return character.Position + additionalOffset;
                        }

                        caretHeight = pastCharacter.LineHeight * pastCharacter.CharInfo.ScriptScalar.Y;
                        return pastCharacter.Position + pastCharacter.Advance;
                    }

                    pastCharacter = character;
                }

                if (line.IndexOffset == caretIndex)
                {
                    caretHeight = line.LineHeight;
                    return new Vector2<double>(line.Left, line.Top);
                }
            }

            caretHeight = 0;
            return Vector2<double>.Zero;
        }

        /// <summary>
        /// Forces an arrange, then reports every line in layout order. A null iterator is allowed
        /// and gets no calls.
        /// </summary>
        public void IterateLines(LineIteratorDelegate iterator)
        {
            EnsureArranged();

            _lines.ForEach(l =>
            {
                iterator?.Invoke(
                    l.Alignment,
                    new Rect<double>(
                        new Vector2<double>(l.Left, l.Top),
                        new Vector2<double>(l.Right - l.Left, l.LineHeight)),
                    l.Characters.Any(c => !c.IsWhitespace));
            });
        }

        /// <summary>
        /// Rectangles over the composed text, from the composition index for its length. It does
        /// not include the box after a paragraph end.
        /// </summary>
        public IEnumerable<Rect<double>> GetCompositionRects()
        {
            if (!IsComposing)
                return Array.Empty<Rect<double>>();

            return GetSelectionRects(new Range(_compositionIndex, _compositionIndex + _compositionString.Length), false);
        }

        /// <summary>
        /// A null array yields no rectangles.
        /// </summary>
        public IEnumerable<Rect<double>> GetSelectionRects(Range[] ranges)
            => ranges?.SelectMany(GetSelectionRects) ?? Array.Empty<Rect<double>>();

        public IEnumerable<Rect<double>> GetSelectionRects(Range range)
            => GetSelectionRects(range, true);

        /// <summary>
        /// Visits each index in the range, finds its line and matching selectable character, and
        /// merges the boxes of consecutive hits on one line into a single bounding rectangle per
        /// line. Indices with no line are skipped without closing the open rectangle. With
        /// includeEndOfParagraph, the index just past a paragraph end selects that paragraph's last
        /// character box.
        /// </summary>
        private IEnumerable<Rect<double>> GetSelectionRects(Range range, bool includeEndOfParagraph)
        {
            Line lastLine = null;
            var lineRects = new List<Rect<double>>();
            var rects = new List<Rect<double>>();
            // Flushes the boxes gathered for one line as their bounding rectangle and starts an
            // empty set.
            var addRect = new Action(
                () =>
                {
                    if (lineRects.Any())
                    {
                        rects.Add(lineRects.GetBoundingBox());
                        lineRects.Clear();
                    }
                });

            for (var index = range.Start; index < range.End; index++)
            {
                var line = FindLine(index);
                if (line == null)
                    continue;

                var character = line
                    .Characters
                    .FirstOrDefault(c => c.IsSelectable && (c.Index == index || (includeEndOfParagraph && c.EndOfParagraph && c.Index + 1 == index)));

                // Moving to another line flushes the previous line's boxes first, so each line
                // yields its own rectangle.
                if (line != lastLine)
                    addRect();

                if (character != null)
                {
                    lineRects.Add(
                        new Rect<double>(
                            character.Position,
                            new Vector2<double>(
                                    character.Advance.X,
                                    character.LineHeight * character.CharInfo.ScriptScalar.Y)));
                }

                lastLine = line;
            }

            // Flushes the boxes of the last line visited.
            addRect();

            return rects;
        }

        /// <summary>
        /// Maps a point to a caret index. A vertical test picks a line whose band reaches half-way
        /// into the gaps around it. A horizontal test picks a character the same way, then rounds
        /// to the nearer edge. Points outside every character clamp to the line's first or last
        /// selectable index.
        /// </summary>
        public int FindCharacterIndex(Vector2<double> position)
        {
            EnsureArranged();
            Line searchedLine = null;

            // Positions above the first line map to index 0, and below the last line to the
            // document's last index, which Freeze keeps when it lets go of _document.
            if (!_lines.Any() || position.Y < _lines.Min(l => l.Top))
                return 0;

            // Points below the last line map to the document's last index, or to the index Freeze
            // kept once the document is gone.
            if (position.Y > _lines.Max(l => l.Top + l.LineHeight))
                return _document?.LastCharacterIndex ?? _frozenLastCharacterIndex;

            // Each line's band reaches half-way into the gaps above and below it, so a gap is
            // split evenly. For example, lines at 0–20 and 30–50 claim y up to 25 and from 25; the
            // first line wins at exactly 25.
            for (var lineIndex = 0; lineIndex < _lines.Length; lineIndex++)
            {
                // In the first case, we need to assume that we're the first line.
                var line = _lines[lineIndex];
                double topSpace = 0;
                double bottomSpace = 0;
                if (lineIndex > 0)
                    topSpace = GetLineSpace(_lines[lineIndex - 1], line) / 2;
                if (lineIndex + 1 < _lines.Length)
                    bottomSpace = GetLineSpace(line, _lines[lineIndex + 1]) / 2;

                if (line.Top - topSpace <= position.Y && line.Top + line.LineHeight + bottomSpace >= position.Y)
                {
                    searchedLine = line;
                    break;
                }
            }

            // Falls back to 0 when no line's band contains the point.
            if (searchedLine == null)
                return 0;

            // Non-selectable characters are never hit themselves, but they still count as
            // neighbours when the half-gaps are computed.
            for (int characterIndex = 0; characterIndex < searchedLine.Characters.Length; characterIndex++)
            {
                var character = searchedLine.Characters[characterIndex];
                double leftSpace = 0;
                double rightSpace = 0;
                if (character.IsSelectable == false)
                    continue;

                if (characterIndex > 0)
                    leftSpace = GetCharacterSpace(searchedLine.Characters[characterIndex - 1], character) / 2;
                if (characterIndex + 1 < searchedLine.Characters.Length)
                    rightSpace = GetCharacterSpace(character, searchedLine.Characters[characterIndex + 1]) / 2;

                if (character.Position.X - leftSpace <= position.X && character.Position.X + character.Advance.X + rightSpace >= position.X)
                {
                    // A point past the character's midpoint returns the next index. For example, a
                    // character at x 10 with advance 8 returns its own index for x 13 and the next
                    // index for x 15.
                    var returnIndex = character.Index;
                    if (position.X > character.Position.X + character.Advance.X / 2)
                        returnIndex++;

                    return returnIndex;
                }
            }

            // Left of every selectable character, or on a line with none, gives the first
            // selectable index, or the line's IndexOffset when the line has no selectable
            // character.
            if (!searchedLine.Characters.Any(c => c.IsSelectable) ||
                position.X < searchedLine.Characters.Where(c => c.IsSelectable).Min(c => c.Position.X))
            {
                var firstCharacter = searchedLine.Characters.FirstOrDefault(c => c.IsSelectable);
                if (firstCharacter == null)
                    return searchedLine.IndexOffset;

                return firstCharacter.Index;
            }

            // Right of everything gives the last selectable index, plus one only when that
            // character ends its paragraph.
            var lastCharacter = searchedLine.Characters.Last(c => c.IsSelectable);
            var returnValue = lastCharacter.Index;

            if (lastCharacter.EndOfParagraph)
                returnValue++;

            return returnValue;
        }

        /// <summary>
        /// Returns the input index when no line contains it.
        /// </summary>
        public int FindFirstIndexOfLine(int characterIndex)
            => FindLine(characterIndex)?.Characters.FirstOrDefault(c => c.IsSelectable)?.Index ?? characterIndex;

        /// <summary>
        /// One past the line's last selectable index, e.g. 15 when that index is 14. It falls back
        /// to the input index when no line holds it or the line has no selectable character.
        /// </summary>
        public int FindLastIndexOfLine(int characterIndex)
            => FindLine(characterIndex)?.Characters.LastOrDefault(c => c.IsSelectable)?.Index + 1 ?? characterIndex;

        public int FindIndexOnPreviousLine(int characterIndex)
            => FindIndexOnOtherLine(characterIndex, -1);

        public int FindIndexOnNextLine(int characterIndex)
            => FindIndexOnOtherLine(characterIndex, +1);

        /// <summary>
        /// Keeps the caret's x position and hit-tests the vertical middle of the target line. An
        /// index on the first or last line with no line in that direction comes back unchanged.
        /// </summary>
        private int FindIndexOnOtherLine(int characterIndex, int lineIndexChange)
        {
            var currentLine = FindLine(characterIndex);
            var lineIndex = Array.IndexOf(_lines, currentLine) + lineIndexChange;
            if (lineIndex >= 0 && lineIndex < _lines.Length)
            {
                var searchedLine = _lines[lineIndex];
                var caretPos = GetCaretPosition(characterIndex, out _);

                return FindCharacterIndex(new Vector2<double>(caretPos.X, searchedLine.Top + searchedLine.LineHeight / 2));
            }

            return characterIndex;
        }

        /// <summary>
        /// First line whose IndexOffset equals the index, or that holds a selectable character at
        /// the index or a paragraph end just before it. Returns null when there is none.
        /// </summary>
        private Line FindLine(int characterIndex)
        {
            EnsureArranged();
            return _lines.FirstOrDefault(l => l.IndexOffset == characterIndex || l.Characters.Where(c => c.IsSelectable).Any(c => c.Index == characterIndex || (c.EndOfParagraph && c.Index + 1 == characterIndex)));
        }

        /// <summary>
        /// Takes a line number, not a character index, and does not arrange first, so the number
        /// must be valid for the current layout. An empty line gives its IndexOffset.
        /// </summary>
        public int GetFirstIndexOfLine(int lineIndex)
            => _lines[lineIndex].Characters.FirstOrDefault(c => c.IsSelectable)?.Index ?? _lines[lineIndex].IndexOffset;

        /// <summary>
        /// One past the line's last selectable character, or the line's IndexOffset when it has
        /// none. The line number must be valid for the current layout.
        /// </summary>
        public int GetLastIndexOfLine(int lineIndex)
        {
            var lastCharacter = _lines[lineIndex].Characters.LastOrDefault(c => c.IsSelectable);
            return lastCharacter == null ? _lines[lineIndex].IndexOffset : (lastCharacter.Index + 1);
        }

        #endregion Functional

        #region Arrange / Invalidation

        /// <summary>
        /// Both axes start infinite, so a new instance neither wraps nor overflows.
        /// </summary>
        private Vector2<double> _maxSize = new Vector2<double>(double.PositiveInfinity);
        private bool _clipToMaxBounds = true;

        private void OnDocumentChanged(TextDocument document)
        {
            InvalidateArrange();
        }

        /// <summary>
        /// Marks layout stale and drops render data, so the next query arranges again. Listeners of
        /// ArrangeInvalidated are called synchronously. It throws once frozen, which is why Freeze
        /// unsubscribes before freezing.
        /// </summary>
        private void InvalidateArrange()
        {
            EnsureUnfrozen();
            _arrangeValid = false;
            InvalidateRender();
            ArrangeInvalidated?.Invoke();
        }

        /// <summary>
        /// Clearing _currentStrategy makes the next EnsureRenderPrepared rebuild.
        /// PrepareCacheRender recreates _cachedLines itself.
        /// </summary>
        private void InvalidateRender()
        {
            EnsureUnfrozen();
            _fillMask = null;
            _currentStrategy = null;
            _renderGroups = null;
        }

        /// <summary>
        /// Vertical gap between two lines, never negative, so overlapping lines give 0.
        /// </summary>
        private static double GetLineSpace(Line topLine, Line bottomLine)
        {
            return Math.Max(bottomLine.Top - (topLine.Top + topLine.LineHeight), 0);
        }

        /// <summary>
        /// Horizontal gap between two characters, never negative. Overlap or kerning into the
        /// neighbour gives 0.
        /// </summary>
        private static double GetCharacterSpace(Character leftCharacter, Character rightCharacter)
        {
            return Math.Max(rightCharacter.Position.X - (leftCharacter.Position.X + leftCharacter.Advance.X), 0);
        }

        /// <summary>
        /// Runs once per invalidation. It resolves the strategy and builds its render data, then
        /// sets _isTextTranslucent by scanning the document for a translucent bullet colour in list
        /// paragraphs, a visible translucent stroke, or a translucent fill. The scan returns at the
        /// first hit; without a document the flag is false.
        /// </summary>
        private void EnsureRenderPrepared()
        {
            if (_currentStrategy == null)
            {
                _currentStrategy = GetRenderingStrategy();
                switch (_currentStrategy)
                {
                    case RenderingStrategy.Cached:
                        PrepareCacheRender();
                        break;
                    case RenderingStrategy.Immediate:
                        PrepareImmediateRender();
                        break;
                    default:
                        throw new NotSupportedException();
                }

                if (_document != null)
                {
                    foreach (var paragraph in _document)
                    {
                        if (paragraph.Settings.IsPartOfList)
                        {
                            var bulletColor = paragraph.Settings.BulletColor;
                            if (bulletColor != null && bulletColor.Value.A < 255)
                            {
                                _isTextTranslucent = true;
                                return;
                            }
                        }

                        foreach (var run in paragraph)
                        {
                            if (run.Settings.IsStrokeVisible && run.Settings.StrokeColor.A < 255)
                            {
                                _isTextTranslucent = true;
                                return;
                            }
                            if (run.Settings.Fill.IsTranslucent)
                            {
                                _isTextTranslucent = true;
                                return;
                            }
                        }
                    }
                }
                _isTextTranslucent = false;
            }
        }

        /// <summary>
        /// Height of one line in the run's font at its unscaled character size. It looks the font
        /// up in the shared library, not in this instance's library.
        /// </summary>
        public static double GetEmptyTextHeight(RunSettings runSettings)
        {
            var font = SharedTypefaceLibrary.Library.FindFont(runSettings.Font);
            return font.GetLineHeight(runSettings.CharacterSize);
        }

        /// <summary>
        /// Arranges once at unit scale. Scaling is then attempted only when there is a document,
        /// the height is finite or text wrapped mid-word, and the scale mode allows the needed
        /// direction. In that case the method searches for a text scalar that makes the text fill
        /// 95–100% of the available height, narrowing a [minimum, maximum] interval from fitting
        /// and overflowing tries. Overflow state from the last fitting try is kept, and the shadow
        /// is refreshed at the end.
        /// </summary>
        private void EnsureArranged()
        {
            if (_arrangeValid)
                return;

            var scaleMode = _document?.Settings.ScaleMode ?? default;
            var isAllowedUpscale = scaleMode == ScaleMode.Up || scaleMode == ScaleMode.UpOrDown;
            var isAllowedDownscale = scaleMode == ScaleMode.Down || scaleMode == ScaleMode.UpOrDown;

            double fillRatio = FillRatioUpperBound;
            var overflow = false;

            // Skips layout when the scalar is unchanged, layout is valid and no new base scalar is
            // given. Otherwise it runs DoArrange and sets fillRatio to available height (MaxSize
            // minus vertical margins) over arranged height. For example, 500 over 400 gives 1.25
            // and fits, while 0.8 overflows.
            void arrange(double textScalar, double? baseScalar)
            {
                if (_textScalar == textScalar && _arrangeValid && baseScalar == null)
                    return;

                if (baseScalar != null)
                    _baseScalar = baseScalar.Value;
                _textScalar = textScalar;
                DoArrange();
                var yMargins = _document != null ? _document.Settings.Margins.Top + _document.Settings.Margins.Bottom : 0;
                fillRatio = (_maxSize.Y - yMargins) / _arrangedSize.Y;
                overflow = fillRatio < FillRatioUpperBound || _wordWrapped;
                _arrangeValid = true;
            }

            // The unit pass always runs, resetting the base scalar to 1, so _arrangeValid is set
            // and a fill ratio exists even when no scaling follows.
            arrange(1, 1);

            // Growing is tried only for text that fits and shrinking only for text that overflows,
            // each only if the scale mode allows it.
            if (_document != null)
            if (!double.IsInfinity(_maxSize.Y) || _wordWrapped)
            if (isAllowedUpscale && overflow == false || isAllowedDownscale && overflow == true)
            {
                int minFont = int.MaxValue;
                // Finds the smallest character size among all runs, so the next arrange can bring
                // it to BaseFontSize.
                _document.IterateRuns(Range.All, false, r => minFont = Math.Min(r.Settings.CharacterSize, minFont));

                // For example, a smallest size of 12 gives a base scalar of 2, so a 12 run lays
                // out at 24 and an 18 run at 36 before the text scalar applies.
                arrange(1, BaseFontSize / minFont);

                double minimum = 0, maximum = 0, lastGood = 0;
                bool isFirst = true, didOverflow = false;

                int resizeCount = 0;
                int overflowCharacterIndex = -1, overflowBreakIndex = -1;

                // Loops while text wrapped mid-word or the arranged-to-available ratio (1 /
                // fillRatio) lies outside 0.95–1. For example, a fillRatio of 1.02 gives about
                // 0.98, and the loop does not run.
                while (_wordWrapped || !(1 / fillRatio).IsInRangeInclusive(FillRatioLowerBound, FillRatioUpperBound))
                {
                    // resizeCount is compared before it is incremented, so the 21st entry gives up
                    // and arranges with lastGood.
                    if (resizeCount++ == MaximumResizeAttempts)
                    {
                        arrange(lastGood, null);
                        break;
                    }

                    // The first pass sets bounds from the current fill ratio. Overflowing text
                    // caps the scalar at fillRatio. Fitting text gets bounds of fillRatio^0.25 (at
                    // least 1) and fillRatio^0.98.
                    if (isFirst)
                    {
                        if (overflow)
                            maximum = fillRatio;
                        else
                        {
                            minimum = Math.Max(1, Math.Pow(fillRatio, LowerDecay));
                            maximum = Math.Pow(fillRatio, UpperDecay);
                        }

                        isFirst = false;
                    }
                    else
                    {
                        // Later passes tighten the bound on the side of the last try: an
                        // overflowing scalar lowers the maximum and a fitting one raises the
                        // minimum.
                        if (overflow)
                            maximum = Math.Min(_textScalar, maximum);
                        else
                            minimum = Math.Max(_textScalar, minimum);
                    }

                    // A fitting try becomes the best scalar so far. Its overflow fields are copied
                    // now, because the next DoArrange resets them.
                    if (!overflow)
                    {
                        lastGood = Math.Max(lastGood, _textScalar);
                        didOverflow = _didOverflow;
                        overflowCharacterIndex = _overflowCharacterIndex;
                        overflowBreakIndex = _overflowBreakIndex;
                    }

                    // After an overflowing try the gap must shrink to 0.00001. After a fitting
                    // try, 0.001 is enough.
                    var error = (maximum - minimum).Abs();
                    if (overflow && error <= LowerTolerance ||
                        !overflow && error <= UpperTolerance)
                    {
                        // An overflowing last try gives way to the largest scalar that fitted, so
                        // the kept layout is the one whose overflow state is captured.
                        if (overflow)
                            arrange(lastGood, null);

                        // Capture overflow state from the last fitting arrange.
                        _didOverflow = didOverflow;
                        _overflowCharacterIndex = overflowCharacterIndex;
                        _overflowBreakIndex = overflowBreakIndex;

                        break;
                    }

                    // Next try is 0.55 × minimum + 0.45 × maximum. For example, bounds 1.19 and
                    // 1.97 give about 1.54.
                    arrange(minimum * LowerWeight + maximum * UpperWeight, null);
                }
            }

            // The shadow is read from the document after each arrange. With no document it is
            // null.
            _shadow = _document?.Settings.Shadow;
        }

        /// <summary>
        /// Lays out the whole document into _lines in one pass. Per paragraph it groups
        /// neighbouring runs with equal type, font and features, shapes the text groups together,
        /// emits list bullets and tabs, and places characters left to right, wrapping at MaxSize
        /// minus margins. The local functions share the mutable layout state declared below, so
        /// they must be called in document order. It also records overflow, aligns lines and the
        /// document, and gives each same-fill run of glyphs a shared box for gradients.
        /// </summary>
        private void DoArrange()
        {
            // Resets every output so nothing from a previous arrange survives.
            _wordWrapped = false;
            _arrangedSize = Vector2<double>.Zero;
            _marginClipBounds = null;
            _didOverflow = false;
            _overflowCharacterIndex = -1;
            _overflowBreakIndex = -1;
            _renderBounds = null;

            // The text transform is applied only with a document and while CanTransform is set.
            var textTransform = _canTransform && _document != null ? _document.Settings.Transform : TextTransform.None;

            var transformsLineReturns = textTransform.TransformsLineReturns();
            bool hasDelimited = false;

            var document = _document;
            var fallbackFontProvider = _library.FallbackFontProvider;
            var needsNewLine = false;
            var lines = new List<Line>();
            var characters = new List<Character>();
            var wordBreaks = new List<int>();
            var hasBroken = false;
            var hasComposed = false;
            // consume adds to both counters. consumedCharacters counts characters consumed since
            // the last committed line and is added to indexOffset at each commit. characterCounter
            // is never reset and is compared with the composition index.
            var characterCounter = 0;
            var consumedCharacters = 0;
            var indexOffset = 0;
            var maxSize = MaxSize;
            var isXInfinite = double.IsInfinity(maxSize.X);
            var isYInfinite = double.IsInfinity(maxSize.Y);
            // startingPos is the top-left margin corner and layoutPosition is the pen.
            // annotationPosition marks where the last annotation ended, so the next annotation
            // starts no earlier.
            var startingPos = Vector2<double>.Zero;
            var layoutPosition = Vector2<double>.Zero;
            var annotationPosition = Vector2<double>.Zero;
            var lineLeft = 0.0;
            var lineHeight = 0.0;
            var documentHasAnnotation = false;
            // lastBreakIndex and the line-end indices are what the two overflow indices are taken
            // from.
            var lastBreakIndex = -1;
            int lineLastIndex = -1, previousLineLastIndex = -1;

            var paragraphSettings = new ParagraphSettings();
            var runSettings = new RunSettings();

            // List numbering state carried across paragraphs: the last list and level used, and a
            // running counter per level.
            int lastList = -1, lastLevel = -1;
            var levelCounter = new Dictionary<int, int>();

            // tabGroup collects the characters placed after a non-left tab, so tabLast can shift
            // them to the stop.
            var tabGroup = new List<Character>();
            Character tabChar = null;

            // For example, size 12 with a text scalar of 1.5 and a base scalar of 2 gives 36.
            // Results are clamped to 10–4000.
            double scaleCharacterSize(double characterSize) => (characterSize * _textScalar * _baseScalar).Clamp(LowerLimit, UpperLimit);

            void consume(int count)
            {
                consumedCharacters += count;
                characterCounter += count;
            }

            // Converts each shaped glyph lazily, asking settingsProvider for the settings at that
            // position and returning level offset, scaled size, script level and line height
            // through the callback. characterSizeScalar enlarges only the glyph size. The line
            // height uses the larger of the scaled and unscaled size, so a bullet scaled below 1
            // never shrinks the line. Callers enumerate the result before disposing the shaped
            // run.
            IEnumerable<ShapedCharacter> shapeRun(ShapedTextRun shapedTextRun, Func<int, (int overrideLevel, RunSettings overrideSettings, int? computedScriptLevel)> settingsProvider, double characterSizeScalar)
            {
                for (int j = 0; j < shapedTextRun.Length; j++)
                    yield return shapedTextRun.GetCharInfo(j, (int c, Font f, out int io, out double cs, out int sl, out double lh) =>
                    {
                        var (overrideLevel, overrideSettings, computedScriptLevel) = settingsProvider(c);
                        var characterSize = scaleCharacterSize(overrideSettings.CharacterSize * characterSizeScalar);
                        var unscaledCharacterSize = scaleCharacterSize(overrideSettings.CharacterSize);
                        io = overrideLevel;
                        cs = characterSize;
                        sl = computedScriptLevel ?? overrideSettings.ScriptLevel;
                        lh = f.GetLineHeight(Math.Max(characterSize, unscaledCharacterSize));
                    });
            }

            // Finishes the current line. It settles pending tab alignment, builds a Line from the
            // collected characters, grows _arrangedSize, moves the pen to the next line at the
            // given indent, and aligns the finished line. An empty line that lands past the bottom
            // records overflow and is not added. It then clears the per-line state.
            void commitLine(double indent, bool endOfParagraph)
            {
                tabLast();

                previousLineLastIndex = lineLastIndex;

                var line = new Line(characters, indexOffset, lineLeft, layoutPosition.X, layoutPosition.Y, lineHeight, documentHasAnnotation, paragraphSettings.Alignment);
                // The spacing added after the last character is not counted in the line's width.
                if (characters.Any())
                    layoutPosition.X -= runSettings.CharacterSpacing;
                // Width left for alignment is the available width minus the pen position and the
                // right indent. It is 0 when the width is infinite, which AlignLine treats as
                // nothing to do.
                var remainingWidth = isXInfinite
                    ? 0
                    : maxSize.X + startingPos.X - (layoutPosition.X + paragraphSettings.RightIndent);

                _arrangedSize = new Vector2<double>(
                    Math.Max(_arrangedSize.X, layoutPosition.X),
                    Math.Max(_arrangedSize.Y, layoutPosition.Y + line.LineHeight + line.NonAnnotatedOffset));

                indexOffset += consumedCharacters;
                consumedCharacters = 0;

                // The pen moves down by the line height after the paragraph's spacing mode is
                // applied, not by the raw font line height.
                layoutPosition.Y += GetLineHeight(line.LineHeight, documentHasAnnotation, paragraphSettings);
                layoutPosition.X = startingPos.X + indent;
                annotationPosition = layoutPosition;
                lineLeft = indent;

                // Empty line overflow handler.
                if (!characters.Any() && !_didOverflow && StopOnOverflow && layoutPosition.Y > maxSize.Y + startingPos.Y)
                {
                    _didOverflow = true;
                    _overflowCharacterIndex = line.IndexOffset;
                    _overflowBreakIndex = OverflowMode == OverflowMode.StopWithSingleLinePadding
                        ? previousLineLastIndex
                        : lastBreakIndex;

                    return;
                }

                // One past the line's last character, or the line's offset for an empty line.
                lineLastIndex = characters.LastOrDefault()?.Index + 1 ?? line.IndexOffset;
                lastBreakIndex = lineLastIndex;

                lines.Add(line);

                if (wordBreaks.Any() && wordBreaks.Last() == characters.Count - 1)
                {
                    // Don't break on trailing whitespace
                    wordBreaks.RemoveAt(wordBreaks.Count - 1);
                }

                // Justification applies only to lines that wrapped, not to the last line of a
                // paragraph.
                AlignLine(line, remainingWidth, !endOfParagraph, paragraphSettings.Alignment, wordBreaks);

                characters.Clear();
                wordBreaks.Clear();
                hasBroken = false;
                needsNewLine = false;
            }

            // Places a shaped sequence character by character. For each one it checks wrapping,
            // applies the single-word and single-character transforms, places annotations, records
            // word breaks, builds the Character with its index and style, and records vertical
            // overflow, returning early. It then corrects the script baseline and advances the pen
            // by advance plus spacing. settingsProvider maps a shaped character's text index to
            // its run settings.
            void commitShaping(string originalText, ShapedCharacter[] shapedCharacters, bool doesConsume, Func<int, RunSettings> settingsProvider, Func<TextFillBase> fillProvider, int paragraphLength, Action<int> handleAnnotation)
            {
                hasDelimited = false;
                for (int i = 0; i < shapedCharacters.Length; i++)
                {
                    var shapedChar = shapedCharacters[i];
                    runSettings = settingsProvider(shapedChar.Index);
                    lineHeight = shapedChar.LineHeight;

                    // Before the first character, if the sequence's first word would not fit after
                    // what is already on the line, the line is committed so the word starts on a
                    // new one.
                    if (!isXInfinite && i == 0 && characters.Any() && layoutPosition.X +
                        GetWordWidth(originalText, shapedCharacters, runSettings.CharacterSpacing, 0, 0) +
                        paragraphSettings.RightIndent
                            > maxSize.X + startingPos.X)
                        commitLine(paragraphSettings.LeftIndent, false);
                    var isDecimal = originalText[shapedChar.Index] == '.';
                    var advance = shapedChar.Advance;
                    var isWhitespace = char.IsWhiteSpace(originalText[shapedChar.Index]) || originalText[shapedChar.Index] == '\u200B';
                    // For example, a regular space is breaking, a no-break space is whitespace but
                    // not breaking, and a zero-width space is treated as breaking whitespace.
                    var isBreaking = isWhitespace && !NonBreakingSpaces.Contains(originalText[shapedChar.Index]);
                    if (!isXInfinite && layoutPosition.X + advance.X + paragraphSettings.RightIndent > maxSize.X + startingPos.X)
                    {
                        // The next character doesn't fit so lets commit this line
                        if (isBreaking || !characters.Any())
                        {
                            // If we have a whitespace, we can wait with the commit so that the upcoming word might fit onto this line
                            needsNewLine = true;
                        }
                        else
                        {
                            // If the last characters wasn't a whitespace and we don't need it so remove the word we have so far
                            commitLine(paragraphSettings.LeftIndent, false);
                            // Records that a line ended inside a word. EnsureArranged treats this
                            // as overflow.
                            _wordWrapped = true;
                        }
                    }

                    // SingleWordPerLine commits at every breaking character, with indent 0, before
                    // the whitespace is added, so the whitespace begins the next line.
                    if (isBreaking && textTransform == TextTransform.SingleWordPerLine)
                        commitLine(0, false);

                    // The annotation for this position is placed before the character, starting no
                    // earlier than the pen.
                    handleAnnotation?.Invoke(i);

                    // Only the first of consecutive breaking characters is recorded, and not while
                    // a line break is pending. The stored value is the character's slot in the
                    // line, which AlignLine uses for justification.
                    if (isBreaking && !needsNewLine && !hasBroken)
                    {
                        hasBroken = true;
                        wordBreaks.Add(characters.Count);
                    }
                    else if (!isBreaking)
                        hasBroken = false;

                    // The last argument is true for the character whose consumed position,
                    // consumedCharacters + i, equals paragraphLength - 1. Non-consuming sequences
                    // such as bullets never set it.
                    var character = new Character(
                        shapedChar,
                        doesConsume,
                        indexOffset + consumedCharacters,
                        isWhitespace,
                        runSettings.ScriptLevel,
                        layoutPosition,
                        fillProvider(),
                        runSettings.StrokeColor,
                        runSettings.UnderlineColor,
                        runSettings.HighlightColor,
                        runSettings.StrokeThickness,
                        runSettings.Strikethrough,
                        runSettings.Underline,
                        lineHeight,
                        false,
                        doesConsume && consumedCharacters + i == paragraphLength - 1);

                    character.IsDecimal = isDecimal;
                    // The first character whose line bottom passes the available height records
                    // overflow and ends the sequence without being added.
                    if (!isYInfinite && !_didOverflow && StopOnOverflow && layoutPosition.Y + lineHeight > maxSize.Y + startingPos.Y)
                    {
                        _didOverflow = true;
                        _overflowCharacterIndex = character.Index;
                        _overflowBreakIndex =
                            OverflowMode == OverflowMode.StopWithSingleLinePadding
                                ? previousLineLastIndex
                                : lastBreakIndex;

                        return;
                    }

                    // Mark breaking characters as last safe indices for overflow handling.
                    if (isBreaking)
                        lastBreakIndex = character.Index;

                    // Glyphs with a non-unit script scalar move down by the baseline times (1 -
                    // scale Y). For example, baseline 20 and scale 0.6 move the glyph down by 8.
                    if (character.CharInfo.ScriptScalar != Vector2<double>.One && character.Glyph != null)
                        character.Position = character.Position + new Vector2<double>(0, character.Baseline.Value * (1 - character.CharInfo.ScriptScalar.Y));
                    character.Position = character.Position + shapedChar.Offset + character.BaselineOffset;
                    characters.Add(character);
                    if (tabChar != null)
                        tabGroup.Add(character);

                    // Spacing after each character is scaled by its script scalar X.
                    advance.X += (runSettings.CharacterSpacing * character.CharInfo.ScriptScalar.X);
                    // After a breaking character, a new line is needed if the following word would
                    // not fit, so the line breaks at this whitespace.
                    if (!isXInfinite && !needsNewLine && isBreaking)
                        needsNewLine = layoutPosition.X + advance.X + GetWordWidth(originalText,
                                           shapedCharacters, runSettings.CharacterSpacing, i, i + 1) +
                                       paragraphSettings.RightIndent >
                                       maxSize.X +
                                       startingPos.X;

                    // Committing a line resets the pen to the new line's start, so the advance is
                    // applied only when no commit happened.
                    if (needsNewLine || textTransform == TextTransform.SingleCharacterPerLine)
                        commitLine(paragraphSettings.LeftIndent, false);
                    else
                        layoutPosition += advance;
                }
            }

            // Adds tabCount tab characters, each jumping from the pen to the next tab stop. A left
            // stop gives the tab its full distance as advance. Other stops give it zero advance
            // and keep the full distance in TabAdvance for tabLast. The pen still moves the full
            // distance per tab, then steps back by the last tab's distance for a non-left stop, so
            // the following text starts at the stop.
            void commitTab(int tabCount, bool doesConsume, bool allowDefault, int paragraphLength)
            {
                for (int i = 0; i < tabCount; i++)
                {
                    var nextPos = paragraphSettings.TabStops.FindNextStopPosition(layoutPosition.X, out var stopType, allowDefault);
                    var fullAdvance = nextPos - layoutPosition.X;
                    if (stopType != TabStopType.Left)
                        nextPos = layoutPosition.X;
                    var posAdvance = nextPos - layoutPosition.X;
                    var shapedChar = new ShapedCharacter(0, (uint)i, 0,
                        new Vector2<double>(posAdvance, 0),
                        Vector2<double>.Zero, 0, null, 1, Vector2<double>.One);

                    var character = new Character(shapedChar, doesConsume, indexOffset + consumedCharacters, true, 0,
                        layoutPosition, null, Colors.Transparent, null, null, 0,
                        false, false, lineHeight, false, doesConsume && consumedCharacters + i == paragraphLength - 1)
                    {
                        IsTab = true,
                        TabStopType = stopType,
                        TabAdvance = fullAdvance,
                    };
                    tabChar = character;
                    characters.Add(character);
                    layoutPosition.X += fullAdvance;

                    // Each tab counts as a break point for the overflow break index.
                    lastBreakIndex = character.Index;
                }

                if (tabChar != null && tabChar.TabStopType != TabStopType.Left)
                    layoutPosition.X -= tabChar.TabAdvance;
            }

            // For a pending non-left tab, measures the text collected after it and shifts it so it
            // ends at the stop. A centre stop centres the text on it, and a decimal stop puts the
            // middle of the first '.' on it. A shift that would cross the right edge is reduced so
            // the text ends at that edge. A negative shift leaves the text in place. The pen then
            // continues after the last collected character.
            void tabLast()
            {
                if (tabChar != null && tabChar.TabStopType != TabStopType.Left)
                    if (tabGroup.Any())
                    {
                        var originalWidth = GetCharactersWidth(tabGroup, runSettings.CharacterSpacing);
                        var width = originalWidth;
                        var stopType = tabChar.TabStopType;

                        switch (stopType)
                        {
                            case TabStopType.Center:
                                width /= 2;
                                break;
                            case TabStopType.Decimal:
                                var decimalChar = tabGroup.FirstOrDefault(c => c.IsDecimal);
                                if (decimalChar != null)
                                {
                                    var decimalIndex = tabGroup.IndexOf(decimalChar);
                                    width = GetCharactersWidth(tabGroup.Take(decimalIndex), runSettings.CharacterSpacing);
                                    width += decimalChar.Advance.X / 2;
                                }
                                break;
                        }

                        // For example, a tab distance of 100 and 40 units of text give a shift of
                        // 60, or 80 for a centre stop.
                        var correctedAdvance = tabChar.TabAdvance - width;
                        var extraOffset = new Vector2<double>(correctedAdvance, 0);

                        if (!isXInfinite)
                            if (tabGroup.Last().Position.X + tabGroup.Last().Advance.X + extraOffset.X + paragraphSettings.RightIndent > maxSize.X + startingPos.X)
                            {
                                correctedAdvance = maxSize.X + startingPos.X - tabGroup.First().Position.X - originalWidth;
                                extraOffset = new Vector2<double>(correctedAdvance, 0);
                            }

                        if (correctedAdvance >= 0)
                        {
                            foreach (var t in tabGroup)
                                t.Position += extraOffset;
                            tabChar.AdditionalAdvance = extraOffset;
                        }

                        var lastChar = tabGroup.Last();
                        layoutPosition = lastChar.Position + lastChar.Advance;
                    }

                tabChar = null;
                tabGroup.Clear();
            }

            // Counter for a level, defaulting to 1 when the level has never been set.
            int getLevelValue(int levelIndex) => levelCounter.TryGetValue(levelIndex, out int value) ? value : 1;

            if (document != null)
            {
                var margins = document.Settings.Margins;
                startingPos = new Vector2<double>(margins.Left, margins.Top);
                layoutPosition = startingPos;
                annotationPosition = layoutPosition;

                // Annotations count for line spacing only while enabled and when some run has a
                // non-blank chord annotation.
                documentHasAnnotation = RenderAnnotations && document.Any(p => p.Any(r => !string.IsNullOrWhiteSpace(r.Settings.ChordAnnotation)));

                // The available width and height shrink by the margins, and layout starts at the
                // top-left margin corner.
                if (!isXInfinite)
                    maxSize.X -= margins.Left + margins.Right;

                if (!isYInfinite)
                    maxSize.Y -= margins.Top + margins.Bottom;

                if (!isXInfinite && !isYInfinite)
                {
                    _marginClipBounds = new Rect<double>(startingPos, maxSize);
                }

                foreach (var paragraph in document)
                {
                    // With StopOnOverflow, an overflow ends layout of the rest of the document.
                    if (_didOverflow && StopOnOverflow)
                        break;

                    // Between paragraphs, the larger of the previous after-spacing and this
                    // before-spacing is used rather than their sum. For example, 12 after and 8
                    // before give 12.
                    if (lines.Any())
                        layoutPosition.Y += Math.Max(paragraphSettings.AfterParagraph, paragraph.Settings.BeforeParagraph);
                    paragraphSettings = paragraph.Settings;

                    // The first-line indent is added only here. Wrapped lines restart at
                    // LeftIndent through commitLine.
                    var addedIndent = paragraphSettings.LeftIndent + paragraphSettings.FirstLineIndent;
                    layoutPosition.X += addedIndent;
                    lineLeft += addedIndent;

                    // Text groups are accumulated here, with one settings entry and, when
                    // annotations are on, one annotation entry per character. A tab or the
                    // paragraph end flushes them through commitShapingStore.
                    var shapedText = string.Empty;
                    var shapedCharacters = new List<ShapedCharacter>();
                    var settingsLookup = new List<RunSettings>();
                    var annotationsLookup = new List<ShapedCharacter[]>();

                    // Lays out the accumulated text, then consumes its length so the next store's
                    // indices follow on. It does nothing when no text is pending.
                    void commitShapingStore()
                    {
                        if (string.IsNullOrEmpty(shapedText))
                            return;

                        commitShaping(
                            shapedText,
                            shapedCharacters.ToArray(),
                            true,
                            i => settingsLookup[i],
                            () => runSettings.Fill,
                            paragraph.TextLength,
                            i =>
                            {
                                if (!RenderAnnotations)
                                    return;

                                // Annotations are looked up by position in the accumulated text,
                                // in step with settingsLookup.
                                var annotation = annotationsLookup[i];
                                if (annotation != null)
                                {
                                    // Force annotation position past parent
                                    layoutPosition.X = Math.Max(layoutPosition.X, annotationPosition.X);
                                    annotationPosition = layoutPosition;

                                    foreach (var annotationChar in annotation)
                                    {
                                        // Annotation characters consume no document index, use the
                                        // ChordPro colour when the document sets one, and advance
                                        // annotationPosition instead of the pen.
                                        var character = new Character(
                                            annotationChar,
                                            false,
                                            indexOffset + consumedCharacters,
                                            false,
                                            0,
                                            annotationPosition,
                                            document.Settings.ChordPro.Color.HasValue
                                                ? new SolidTextFill(document.Settings.ChordPro.Color.Value)
                                                : runSettings.Fill,
                                            runSettings.StrokeColor,
                                            runSettings.UnderlineColor,
                                            runSettings.HighlightColor,
                                            runSettings.StrokeThickness,
                                            runSettings.Strikethrough,
                                            runSettings.Underline,
                                            annotationChar.LineHeight,
                                            true,
                                            false);
                                        character.Position += annotationChar.Offset + character.BaselineOffset;
                                        characters.Add(character);

                                        annotationPosition += annotationChar.Advance;
                                    }
                                }
                            });

                        consume(shapedText.Length);
                        shapedText = string.Empty;
                        shapedCharacters.Clear();
                        settingsLookup.Clear();
                        annotationsLookup.Clear();
                    }

                    bool firstInParagraph = true;
                    // The first run's font sets the starting line height, so a line with no
                    // characters still has a height. The paragraph must hold at least one run.
                    RunSettings runGroupSettings = paragraph.First().Settings;
                    lineHeight = _library.FindFont(runGroupSettings.Font).GetLineHeight(scaleCharacterSize(runGroupSettings.CharacterSize));

                    // Runs are grouped while type, font and features stay equal, so neighbouring
                    // text runs are shaped in one call.
                    foreach (var runGroup in
                        paragraph
                        .Select(r => (r, Font: _library.FindFont(r.Settings.Font), Features: GetTextFeatures(r.Settings)))
                        .ContiguousGroups((a, b) => a.r.RunType == b.r.RunType && a.Features == b.Features && a.Font == b.Font))
                    {
                        if (_didOverflow && StopOnOverflow)
                            break;

                        var font = runGroup.First().Font;
                        var runType = runGroup.First().r.RunType;
                        var features = runGroup.First().Features;

                        // Paragraph bullet handling.
                        if (firstInParagraph)
                        {
                            // A bullet is emitted only before the paragraph's first group, and
                            // only when the list index is valid.
                            if (paragraphSettings.IsPartOfList && paragraphSettings.ListIndex < document.ListSettingsCollection.Count)
                            {
                                // Switching to a different list restarts all level counters and
                                // the last level.
                                if (lastList != paragraphSettings.ListIndex)
                                {
                                    levelCounter.Clear();
                                    lastLevel = -1;
                                }

                                var list = document.ListSettingsCollection[paragraphSettings.ListIndex];
                                var currentLevel = paragraphSettings.LevelIndex;
                                var levelSettings = list.Levels.GetLevelSettings(currentLevel);

                                // Levels deeper than the last one used restart at their
                                // StartNumber. For example, going from level 0 to 2 resets levels
                                // 1 and 2, while going back up keeps the existing counters.
                                for (int level = lastLevel; level < currentLevel; level++)
                                    levelCounter[level + 1] = list.Levels.GetLevelSettings(level + 1).StartNumber;

                                // One number string per level from 0 to the current one is passed
                                // as format arguments to the level's NumberingFormat. A Space
                                // follow then appends a space.
                                var numbers = Enumerable.Range(0, currentLevel + 1)
                                    .Select(i => NumberingProvider.GetNumberString(getLevelValue(i), levelSettings.NumberingScheme))
                                    .ToArray();

                                using (var shapedBulletText = new ShapedTextRun(font, fallbackFontProvider,
                                    string.Format(levelSettings.NumberingFormat, numbers) + (levelSettings.Follow == FollowType.Space ? " " : string.Empty), GetTextFeatures(null)))
                                {
                                    // The bullet uses the first run's settings scaled by
                                    // BulletScalar and consumes no document index.
                                    var shapedBullet = shapeRun(shapedBulletText, _ => (0, runGroupSettings, null), paragraphSettings.BulletScalar).ToArray();
                                    commitShaping(
                                        shapedBulletText.Text,
                                        shapedBullet,
                                        false,
                                        _ => runGroupSettings,
                                        () => paragraphSettings.BulletColor.HasValue ? new SolidTextFill(paragraphSettings.BulletColor.Value) : runSettings.Fill,
                                        0,
                                        null);
                                }

                                if (levelSettings.Follow == FollowType.Tab)
                                {
                                    // Not a mistake, we don't want default tab stops be used here.
                                    commitTab(1, false, false, 0);
                                }

                                // The current level's counter advances, so the next paragraph at
                                // this level gets the next number.
                                levelCounter[currentLevel] = getLevelValue(currentLevel) + 1;
                                lastList = paragraphSettings.ListIndex;
                                lastLevel = currentLevel;
                                // The line's left edge is moved to the pen position after the
                                // bullet.
                                lineLeft = layoutPosition.X;
                            }
                            else
                            {
                                // A paragraph outside any valid list resets the numbering, so a
                                // later list starts fresh.
                                levelCounter.Clear();
                                lastList = -1;
                                lastLevel = -1;
                            }
                        }

                        if (runType == RunType.Text)
                        {
                            // Offset of this group within the paragraph's accumulated lookups. The
                            // shaping callback adds it to turn group-local indices into lookup
                            // positions.
                            var lookupOffset = settingsLookup.Count;
                            var runLength = runGroup.CountMany(r => r.r.Length);

                            string runText = string.Empty;

                            // The composition goes into this group when its index lies within
                            // characterCounter to characterCounter + runLength, both ends
                            // included. Only the first such group takes it.
                            var possibleCompositionPosition = IsComposing && !hasComposed && characterCounter <= _compositionIndex && _compositionIndex <= runLength + characterCounter;
                            var compositionStart = possibleCompositionPosition ? _compositionIndex - characterCounter : -1;

                            foreach (var run in runGroup.Select(r => (TextRun)r.r))
                            {
                                for (int i = 0; i < run.Length; i++)
                                    settingsLookup.Add(run.Settings);

                                // Capitalization is applied per run before shaping.
                                runText += run.Settings.CapitalizationType.CapitalizeText(run.Text);

                                if (RenderAnnotations)
                                {
                                    if (!string.IsNullOrWhiteSpace(run.Settings.ChordAnnotation))
                                    {
                                        // The annotation text is trimmed and followed by a
                                        // no-break space before it is shaped.
                                        using (var shapedAnnotation = new ShapedTextRun(font, fallbackFontProvider, run.Settings.ChordAnnotation.Trim() + '\u00A0', TextFeature.None))
                                        {
                                            annotationsLookup.Add(
                                                shapeRun(shapedAnnotation, i =>
                                                    {
                                                        // Annotation characters inside a
                                                        // ChordSuperscriptRanges range get script level 1,
                                                        // and all others get 0.
                                                        var isSuperscript = run.Settings.ChordSuperscriptRanges.Any(r => RangeExtensions.Contains(r, i));
                                                        return (0, run.Settings, isSuperscript ? 1 : 0);
                                                    }, 1)
                                                    .ToArray());
                                        }
                                    }
                                    else
                                        annotationsLookup.Add(null);
                                    // Each run adds exactly one annotation entry per character:
                                    // its annotation, if any, goes on the first character and null
                                    // on the rest.
                                    for (int i = 1; i < run.Length; i++)
                                        annotationsLookup.Add(null);
                                }

                                // Prepend the displayed composition to the first composed run.
                                if (possibleCompositionPosition && !hasComposed && runText.Length >= compositionStart)
                                {
                                    var capitalizedComposition = run.Settings.CapitalizationType.CapitalizeText(_compositionString);
                                    for (int i = 0; i < capitalizedComposition.Length; i++)
                                        settingsLookup.Add(run.Settings);
                                    // The composition carries no annotations, and the lookup keeps
                                    // one entry per character.
                                    if (RenderAnnotations)
                                        annotationsLookup.InsertRange(lookupOffset + compositionStart, new ShapedCharacter[capitalizedComposition.Length][]);

                                    // The composed text is inserted at its offset in the group
                                    // text and takes this run's settings.
                                    runText = runText.Insert(compositionStart, capitalizedComposition);
                                    hasComposed = true;
                                }
                            }

                            shapedText += runText;
                            using (var shapedRun = new ShapedTextRun(font, fallbackFontProvider, runText, features))
                                shapedCharacters.AddRange(shapeRun(shapedRun, i => (lookupOffset, settingsLookup[i + lookupOffset], null), 1));
                        }
                        else if (runType == RunType.Tab)
                        {
                            // A tab flushes pending text and any pending tab alignment before
                            // placing the tabs.
                            commitShapingStore();
                            tabLast();

                            var runCount = runGroup.CountMany(r => ((TabRun)r.r).TabCount);
                            commitTab(runCount, true, true, paragraph.TextLength);
                            consume(runCount);

                            // Prepend the displayed composition to the first composed run.
                            if (IsComposing && !hasComposed && characterCounter <= _compositionIndex && _compositionIndex <= runCount + characterCounter)
                            {
                                // A composition after tabs takes the last run's settings and is
                                // laid out straight after the tabs.
                                var compositionRunSettings = runGroup.Last().r.Settings;
                                using (var shapedComposition = new ShapedTextRun(font, fallbackFontProvider, compositionRunSettings.CapitalizationType.CapitalizeText(_compositionString), features))
                                {
                                    var compositionCharacters = shapeRun(shapedComposition, _ => (0, compositionRunSettings, null), 1).ToArray();
                                    commitShaping(shapedComposition.Text,
                                        compositionCharacters,
                                        true,
                                        _ => compositionRunSettings,
                                        () => compositionRunSettings.Fill,
                                        paragraph.TextLength,
                                        null);
                                }

                                consume(_compositionString.Length);
                                hasComposed = true;
                            }
                        }

                        firstInParagraph = false;
                    }

                    // The paragraph end flushes text and tabs, then consumes one index for the
                    // paragraph break.
                    commitShapingStore();
                    tabLast();
                    consume(1);

                    // Line-return transforms join paragraphs with a delimiter instead of starting
                    // a new line, except after the last paragraph, and the delimiter consumes no
                    // index. hasDelimited stays set until the next commitShaping, so paragraphs
                    // with nothing laid out between them add only one delimiter.
                    if (transformsLineReturns && !ReferenceEquals(paragraph, document.Last()))
                    {
                        if (!hasDelimited)
                        {
                            var delimiter = textTransform == TextTransform.ReplaceLineReturns ? document.Settings.TransformDelimiter : " ";
                            using (var shapedDelimiter = new ShapedTextRun(_library.FindFont(runSettings.Font), fallbackFontProvider, delimiter, TextFeature.None))
                            {
                                commitShaping(
                                    shapedDelimiter.Text,
                                    shapeRun(shapedDelimiter, _ => (0, runSettings, null), 1).ToArray(),
                                    false,
                                    i => runSettings,
                                    () => runSettings.Fill,
                                    paragraph.TextLength,
                                    null);
                            }
                        }

                        hasDelimited = true;
                    }
                    else
                    {
                        commitLine(0, true);
                    }
                }

                // Vertical alignment uses the height left below the text, and is skipped when
                // layout stopped at an overflow.
                if (!isYInfinite)
                    if (!_didOverflow || !StopOnOverflow)
                        AlignDocument(lines, maxSize.Y + startingPos.Y - _arrangedSize.Y, document.Settings.Alignment, document.Settings.Transform);

                // Cull margins since we're done with the layout pass
                _arrangedSize -= new Vector2<double>(margins.Left, margins.Top);
            }

            // Allow draw op merging for same-group characters.
            foreach (var group in lines
                .SelectMany(l => l.Characters)
                .Where(c => c.Glyph != null && c.IsSelectable)
                .OrderBy(c => c.Index)
                .ContiguousGroups((a, b) => a.Fill == b.Fill))
            {
                // Each run of selectable glyphs with the same fill, taken in index order, shares
                // the union of its glyph boxes, which GetCharacterFillBrush uses as the gradient
                // span.
                var fillBounds = group
                    .Select(
                        c =>
                        {
                            var bounds = c.GlyphBounds;
                            bounds.Position += c.Position;
                            return bounds;
                        })
                    .GetBoundingBox();
                foreach (var character in group)
                    character.FillGroupBounds = fillBounds;
            }

            // The new lines replace the previous layout only here, after all positions and
            // alignment are final.
            _lines = lines.ToArray();
        }

        /// <summary>
        /// Small caps adds its feature. Tabular numbers replace kerning; otherwise kerning is on.
        /// Null settings give kerning only.
        /// </summary>
        private static TextFeature GetTextFeatures(RunSettings settings)
        {
            var features = TextFeature.None;
            if (settings?.CapitalizationType == CapitalizationType.SmallCaps)
                features |= TextFeature.SmallCaps;
            if (settings?.TabularNumbers == true)
                features |= TextFeature.TabularNumbers;
            else
                features |= TextFeature.Kerning;

            return features;
        }

        /// <summary>
        /// Adds advances plus spacing from startingIndex until the first shaped character at or
        /// past the next whitespace after charIndex, then removes one trailing spacing. A negative
        /// search result means no whitespace, so the sum runs to the end. For example, advances 10,
        /// 12 and 8 with spacing 2 give 34.
        /// </summary>
        private static double GetWordWidth(string originalText, ShapedCharacter[] shapedCharacters, double characterSpacing, int charIndex, int startingIndex)
        {
            // Whitespaces can be ignored as they will break the loop.
            var nextIndex = originalText.FindIndex(char.IsWhiteSpace, shapedCharacters[charIndex].Index + 1);
            double finalWidth = 0;
            for (; startingIndex < shapedCharacters.Length; startingIndex++)
            {
                var currentChar = shapedCharacters[startingIndex];
                if (currentChar.Index >= nextIndex && nextIndex >= 0)
                    break;

                finalWidth += currentChar.Advance.X + characterSpacing;
            }

            if (finalWidth != 0)
                finalWidth -= characterSpacing;

            return finalWidth;
        }

        /// <summary>
        /// Adds CharInfo advances plus spacing and removes one trailing spacing. For example,
        /// advances 10 and 12 with spacing 2 give 24, and an empty sequence gives 0.
        /// </summary>
        private static double GetCharactersWidth(IEnumerable<Character> characters, double characterSpacing)
        {
            double finalWidth = 0;
            foreach (var character in characters)
            {
                var currentChar = character.CharInfo;
                finalWidth += currentChar.Advance.X + characterSpacing;
            }

            if (finalWidth != 0)
                finalWidth -= characterSpacing;

            return finalWidth;
        }

        /// <summary>
        /// Absolute replaces the height, Relative uses at least the given spacing, and Multiple
        /// multiplies. AdditionalLineSpacing is then added. For example, height 20 with Multiple
        /// 1.5 in an annotated document gives 20 × 2.75 = 55.
        /// </summary>
        private static double GetLineHeight(double lineHeight, bool hasAnnotation, ParagraphSettings settings)
        {
            switch (settings.SpacingMode)
            {
                case LineSpacingMode.Absolute:
                    lineHeight = settings.LineSpacing;
                    break;
                case LineSpacingMode.Relative:
                    lineHeight = Math.Max(lineHeight, settings.LineSpacing);
                    break;
                case LineSpacingMode.Multiple:
                    // Multiple equals auto for annotated
                    // The 1.25 constant is for accounting the annotation as achored to the line top and not
                    // the actual line we want.
                    lineHeight *= settings.LineSpacing + (hasAnnotation ? 1.25 : 0);
                    break;
            }

            return lineHeight + settings.AdditionalLineSpacing;
        }

        /// <summary>
        /// Left alignment or no remaining width leaves the line as it is. Justified spreads the
        /// remaining width evenly over the word breaks and shifts each character by the width added
        /// before it. Centre shifts the whole line by half the remaining width, and other
        /// alignments by all of it.
        /// </summary>
        private static void AlignLine(Line line, double remainingWidth, bool didParagraphWrap, ParagraphAlignment alignment, List<int> wordBreaks)
        {
            if (alignment == ParagraphAlignment.Left || remainingWidth == 0)
                return;

            if (alignment == ParagraphAlignment.Justified)
            {
                // Don't change alignment if we didn't break the paragraph manually or don't have justificatable characters
                if (!didParagraphWrap || !wordBreaks.Any())
                    return;

                line.Right += remainingWidth;
                // For example, 30 remaining over 3 breaks adds 10 at each break. Characters after
                // the first break move 10 and those after the second move 20, and each break
                // character gets 10 of extra advance.
                remainingWidth /= wordBreaks.Count;

                double cumulativeWidth = 0;
                for (int i = wordBreaks.Min(); i < line.Characters.Length; i++)
                {
                    line.Characters[i].Position += new Vector2<double>(cumulativeWidth, 0);
                    if (wordBreaks.Remove(i))
                    {
                        cumulativeWidth += remainingWidth;

                        line.Characters[i].AdditionalAdvance = new Vector2<double>(remainingWidth, 0);
                    }
                }
            }
            else
            {
                if (alignment == ParagraphAlignment.Center)
                    remainingWidth /= 2;

                line.Left += remainingWidth;
                line.Right += remainingWidth;
                var offset = new Vector2<double>(remainingWidth, 0);
                foreach (var character in line.Characters)
                    character.Position += offset;
            }
        }

        /// <summary>
        /// Shifts every line down by the leftover height, or by half of it for Middle. Top
        /// alignment and zero leftover do nothing. With the single-character or single-word
        /// transforms, text taller than the space stays top-aligned instead of moving up.
        /// </summary>
        private static void AlignDocument(IEnumerable<Line> lines, double remainingHeight, DocumentAlignment alignment, TextTransform textTransform)
        {
            static bool forcedTop(TextTransform transform) => transform.IsAnyOf(TextTransform.SingleCharacterPerLine, TextTransform.SingleWordPerLine);

            if (alignment == DocumentAlignment.Top || remainingHeight == 0 || forcedTop(textTransform) && remainingHeight < 0)
                return;

            if (alignment == DocumentAlignment.Middle)
                remainingHeight /= 2;

            lines.ForEach(l => l.OffsetLineTop(remainingHeight));
        }

        #endregion Arrange / Invalidation

        /// <summary>
        /// Raised synchronously from InvalidateArrange whenever a change needs a new layout,
        /// including document edits.
        /// </summary>
        public event Action ArrangeInvalidated;
    }
}
