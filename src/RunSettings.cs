/*
 * Holds the character formatting of a text run: font, size, spacing, fill, stroke, underline,
 * highlight, capitalisation and chord data. Most setters go through SetValue with a callback that
 * hands o and n to UndoStack.Commit under an action type for that property. Clone writes the
 * fields directly and bypasses the setters.
 */
using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Mathematics;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Pro.Text
{
    public class RunSettings : NotifyPropertyChangedBase, IEquatable<RunSettings>, ICloneable<RunSettings>
    {
        #region Constructors

        /// <summary>
        /// Chains the defaults declared below: the default font, size 50, no extra spacing, a solid
        /// black fill and a white stroke at thickness 0, so no stroke shows by default.
        /// </summary>
        public RunSettings() : this(DefaultFont, DefaultCharacterSize, DefaultCharacterSpacing, DefaultFill, DefaultStrokeThickness, DefaultStrokeColor) { }

        /// <summary>
        /// Writes the fields directly, so nothing is clamped or committed here; a characterSize of
        /// 0 stays 0, whereas the CharacterSize setter would raise it to 1. Fields not taken here
        /// keep their initial values: ScriptLevel 0, all flags off and an empty superscript range
        /// array.
        /// </summary>
        public RunSettings(FontInfo font, int characterSize, double characterSpacing, TextFillBase fill, double strokeThickness, Color strokeColor)
        {
            _font = font;
            _characterSize = characterSize;
            _characterSpacing = characterSpacing;
            _fill = fill;
            _strokeThickness = strokeThickness;
            _strokeColor = strokeColor;
        }

        #endregion

        #region Public Members

        #region Properties

        /// <summary>
        /// Not part of Equals, GetHashCode or Clone; a clone starts with no stack, so its edits are
        /// not committed until one is assigned.
        /// </summary>
        public UndoStack UndoStack { get; set; }

        [TextDocument(TextAttributeType.Font)]
        public FontInfo Font
        {
            get { return _font; }
            set
            {
                // Because of the ?. operator, the commit is skipped while no UndoStack is
                // attached; the same holds for every setter below that passes a callback.
                SetValue(nameof(Font), ref _font, value, (o, n) => UndoStack?.Commit(UndoActionTypes.Font.ToAction(false), this, nameof(Font), o, n));
            }
        }

        public const int MinCharacterSize = 1;
        public const int MaxCharacterSize = 10000;

        [TextDocument(TextAttributeType.CharacterSize)]
        public int CharacterSize
        {
            get { return _characterSize; }
            set
            {
                // The value is clamped into MinCharacterSize..MaxCharacterSize before SetValue
                // sees it: 0 becomes 1, 20000 becomes 10000, and 72 stays 72.
                SetValue(nameof(CharacterSize), ref _characterSize, Math.Min(Math.Max(value, MinCharacterSize), MaxCharacterSize), (o, n) => UndoStack?.Commit(UndoActionTypes.CharacterSize.ToAction(false), this, nameof(CharacterSize), o, n, null, null, false));
            }
        }

        [TextDocument]
        public double CharacterSpacing
        {
            get { return _characterSpacing; }
            set
            {
                SetValue(nameof(CharacterSpacing), ref _characterSpacing, value, (o, n) => UndoStack?.Commit(UndoActionTypes.CharacterSpacing.ToAction(false), this, nameof(CharacterSpacing), o, n, null, null, false));
            }
        }

        [TextDocument(TextAttributeType.Ignore)]
        public int ScriptLevel
        {
            get { return _scriptLevel; }
            set
            {
                SetValue(nameof(ScriptLevel), ref _scriptLevel, value, (o, n) => UndoStack?.Commit(UndoActionTypes.ScriptLevel.ToAction(), this, nameof(ScriptLevel), o, n));
            }
        }

        [TextDocument(TextAttributeType.Fill)]
        public TextFillBase Fill
        {
            get { return _fill; }
            set
            {
                SetValue(nameof(Fill), ref _fill, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextFill.ToAction(), this, nameof(Fill), o, n));
            }
        }

        [TextDocument]
        public Color? HighlightColor
        {
            get { return _highlightColor; }
            set
            {
                SetValue(nameof(HighlightColor), ref _highlightColor, value, (o, n) => UndoStack?.Commit(UndoActionTypes.HighlightColor.ToAction(), this, nameof(HighlightColor), o, n));
            }
        }

        public bool IsStrokeVisible
        {
            // A stroke counts as visible whenever it is drawn, that is at any thickness above 0.
            get { return StrokeThickness > 0; }
            set
            {
                // Setting the current state again returns at once, so a repeated call neither
                // overwrites the saved thickness nor commits an extra undo step.
                if (value == IsStrokeVisible) return;
                // Turning the stroke on restores the thickness saved when it was last turned off,
                // raised to at least 1. A stroke hidden at 3 comes back at 3, one saved at 0.5
                // comes back at 1, and one never turned off here comes back at 1.
                if (value) SetStrokeThickness(Math.Max(_oldStrokeThickness, 1), true);
                else
                {
                    // Remembers the thickness before zeroing it. Setting StrokeThickness to 0
                    // directly does not update this field, so a later toggle back on uses whatever
                    // was saved before, or 1.
                    _oldStrokeThickness = StrokeThickness;
                    SetStrokeThickness(0, true);
                }
            }
        }

        [TextDocument]
        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set { SetStrokeThickness(value, false); }
        }

        [TextDocument(TextAttributeType.StrokeColor)]
        public Color StrokeColor
        {
            get { return _strokeColor; }
            set
            {
                SetValue(nameof(StrokeColor), ref _strokeColor, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextStrokeColor.ToAction(), this, nameof(StrokeColor), o, n));
            }
        }

        [TextDocument]
        public bool Underline
        {
            get { return _underline; }
            set
            {
                SetValue(nameof(Underline), ref _underline, value, (o, n) => UndoStack?.Commit(UndoActionTypes.Underline.ToAction(), this, nameof(Underline), o, n));
            }
        }

        [TextDocument]
        public Color? UnderlineColor
        {
            get { return _underlineColor; }
            set
            {
                SetValue(nameof(UnderlineColor), ref _underlineColor, value, (o, n) => UndoStack?.Commit(UndoActionTypes.UnderlineColor.ToAction(false), this, nameof(UnderlineColor), o, n, null, null, false));
            }
        }

        [TextDocument]
        public bool Strikethrough
        {
            get { return _strikethrough; }
            set
            {
                SetValue(nameof(Strikethrough), ref _strikethrough, value, (o, n) => UndoStack?.Commit(UndoActionTypes.Strikethrough.ToAction(), this, nameof(Strikethrough), o, n));
            }
        }

        [TextDocument]
        public CapitalizationType CapitalizationType
        {
            get { return _capitalizationType; }
            set
            {
                SetValue(nameof(CapitalizationType), ref _capitalizationType, value, (o, n) => UndoStack?.Commit(UndoActionTypes.Capitalization.ToAction(), this, nameof(CapitalizationType), o, n));
            }
        }

        [TextDocument]
        public bool TabularNumbers
        {
            get { return _tabularNumbers; }
            // TabularNumbers, ChordAnnotation and ChordSuperscriptRanges are set without a
            // callback, so changes to them are never committed to UndoStack.
            set { SetValue(nameof(TabularNumbers), ref _tabularNumbers, value); }
        }

        public string ChordAnnotation
        {
            get { return _chordAnnotation; }
            set { SetValue(nameof(ChordAnnotation), ref _chordAnnotation, value); }
        }

        public Range[] ChordSuperscriptRanges
        {
            get { return _chordSuperscriptRanges; }
            set { SetValue(nameof(ChordSuperscriptRanges), ref _chordSuperscriptRanges, value); }
        }

        public bool PreserveFillColor
        {
            get { return _preserveFillColor; }
            set
            {
                // Commits under the TextFill action type, the same type the Fill setter uses.
                SetValue(nameof(PreserveFillColor), ref _preserveFillColor, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextFill.ToAction(), this, nameof(PreserveFillColor), o, n));
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The hash is worked out on each call, so it follows every change. Like Equals, it leaves
        /// out the stroke colour while no stroke is drawn.
        /// </summary>
        public override int GetHashCode()
        {
            // _oldStrokeThickness and UndoStack are left out here just as they are in Equals, so
            // settings that differ only in those two have equal hashes and compare equal.
            return HashCodeHelper.GenerateHashCode(new IEnumerable[] { _chordSuperscriptRanges },
                _font,
                _characterSize,
                _characterSpacing,
                _scriptLevel,
                _fill,
                _strokeThickness,
                _strokeThickness == 0 ? default : _strokeColor,
                _underline,
                _underlineColor,
                _highlightColor,
                _strikethrough,
                _capitalizationType,
                _tabularNumbers,
                _chordAnnotation,
                _preserveFillColor);
        }

        /// <summary>
        /// A null or non-RunSettings argument fails the type pattern and returns false.
        /// </summary>
        public override bool Equals(object obj) => obj is RunSettings other && Equals(other);

        /// <summary>
        /// Stroke colour is compared only when the stroke thickness is non-zero. With no stroke
        /// drawn, two runs that differ only in colour count as equal.
        /// </summary>
        public bool Equals(RunSettings other) => _font == other._font &&
                                                       _characterSize == other._characterSize &&
                                                       _characterSpacing == other._characterSpacing &&
                                                       _scriptLevel == other._scriptLevel &&
                                                       _fill == other._fill &&
                                                       _strokeThickness == other._strokeThickness &&
                                                       (_strokeThickness == 0 || _strokeColor == other._strokeColor) &&
                                                       _underline == other._underline &&
                                                       _underlineColor == other._underlineColor &&
                                                       _highlightColor == other._highlightColor &&
                                                       _strikethrough == other._strikethrough &&
                                                       _capitalizationType == other._capitalizationType &&
                                                       _tabularNumbers == other._tabularNumbers &&
                                                       _chordAnnotation == other._chordAnnotation &&
                                                       _chordSuperscriptRanges.ContentsMatchExactly(other._chordSuperscriptRanges) &&
                                                       _preserveFillColor == other._preserveFillColor;

        #endregion

        #region ICloneable

        /// <summary>
        /// This is a shallow copy. The fill, the font and the range array are shared with the
        /// original. _oldStrokeThickness is copied so that toggling visibility on the clone
        /// restores the same thickness.
        /// </summary>
        public RunSettings Clone() => new RunSettings(_font, _characterSize, _characterSpacing, _fill, _strokeThickness, _strokeColor)
        {
            _scriptLevel = _scriptLevel,
            _underline = _underline,
            _underlineColor = _underlineColor,
            _highlightColor = _highlightColor,
            _strikethrough = _strikethrough,
            _capitalizationType = _capitalizationType,
            _tabularNumbers = _tabularNumbers,
            _chordAnnotation = _chordAnnotation,
            _chordSuperscriptRanges = _chordSuperscriptRanges,
            _preserveFillColor = _preserveFillColor,
            _oldStrokeThickness = _oldStrokeThickness
        };

        #endregion

        #region Operators

        /// <summary>
        /// Both operators defer to NullableEquals, so != is always the exact negation of ==.
        /// </summary>
        public static bool operator ==(RunSettings lhs, RunSettings rhs) => lhs.NullableEquals(rhs);

        public static bool operator !=(RunSettings lhs, RunSettings rhs) => !lhs.NullableEquals(rhs);

        #endregion

        #endregion

        #region Private Members

        /// <summary>
        /// Shared by StrokeThickness, which passes false, and IsStrokeVisible, which passes true;
        /// both commit under TextStrokeThickness, with autoFinalize forwarded as Commit's last
        /// argument.
        /// </summary>
        private void SetStrokeThickness(double thickness, bool autoFinalize) => SetValue(nameof(StrokeThickness), ref _strokeThickness, thickness, (o, n) => UndoStack?.Commit(UndoActionTypes.TextStrokeThickness.ToAction(), this, nameof(StrokeThickness), o, n, null, null, autoFinalize));

        private const int DefaultCharacterSize = 50;
        private const double DefaultCharacterSpacing = 0.0;
        private const double DefaultStrokeThickness = 0;

        /// <summary>
        /// A single fill instance is shared by every RunSettings built with the parameterless
        /// constructor.
        /// </summary>
        private static readonly TextFillBase DefaultFill = new SolidTextFill(Colors.Black);
        private static readonly Color DefaultStrokeColor = Colors.White;
        public static readonly FontInfo DefaultFont = new FontInfo("Arial", "Regular", "ArialMT");

        private FontInfo _font;
        private int _characterSize;
        private double _characterSpacing;
        private int _scriptLevel;
        private TextFillBase _fill;
        private Color? _highlightColor;
        private double _strokeThickness;
        /// <summary>
        /// Written only when IsStrokeVisible is turned off, and copied by Clone; it is read when
        /// the stroke is turned on again.
        /// </summary>
        private double _oldStrokeThickness;
        private Color _strokeColor;
        private bool _underline;
        private Color? _underlineColor;
        private bool _strikethrough;
        private CapitalizationType _capitalizationType;
        private bool _tabularNumbers;
        private string _chordAnnotation;
        /// <summary>
        /// Starts as an empty array rather than null, so a newly built instance already has a range
        /// array for Equals and GetHashCode.
        /// </summary>
        private Range[] _chordSuperscriptRanges = new Range[0];
        private bool _preserveFillColor;

        #endregion
    }
}
