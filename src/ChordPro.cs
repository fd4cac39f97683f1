/*
 * Holds chord display settings (an enabled flag, a notation type and an optional color) as an
 * observable object whose setters go through SetValue and, when an UndoStack is attached, record
 * each change as an undo action. Equality, hashing and cloning use only the three backing fields,
 * so the UndoStack plays no part in comparisons and is not carried into a clone.
 */
using System;
using System.Windows.Media;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;

namespace Pro.Text
{
    public class ChordPro : NotifyPropertyChangedBase, IEquatable<ChordPro>, ICloneable<ChordPro>
    {
        #region Static Parameters

        public static readonly Color DefaultColor = System.Windows.Media.Color.FromArgb(0xFF, 0xFB, 0xB6, 0x0D);

        #endregion Static Parameters

        #region Instance Fields

        private bool _enabled;
        private ChordProNotationType _notation;
        private Color? _color;

        #endregion Instance Fields

        #region Instance Properties

        public UndoStack UndoStack { get; set; }
        /// <summary>
        /// Each setter hands SetValue a callback that commits an undo action tagged with its own
        /// UndoActionTypes value, this object, the property name and the two values the callback
        /// receives; with no UndoStack the null-conditional call records nothing.
        /// </summary>
        public bool Enabled { get => _enabled; set => SetValue(nameof(Enabled), ref _enabled, value, (o, n) => UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ChordProEnabled), this, nameof(Enabled), o, n, null, null)); }
        public ChordProNotationType Notation { get => _notation; set => SetValue(nameof(Notation), ref _notation, value, (o, n) => UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ChordProNotation), this, nameof(Notation), o, n, null, null)); }
        public Color? Color { get => _color; set => SetValue(nameof(Color), ref _color, value, (o, n) => UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.ChordProColor), this, nameof(Color), o, n, null, null)); }

        #endregion Instance Properties

        #region Methods

        #region Object Overrides

        public override int GetHashCode() => HashCodeHelper.GenerateHashCode(_enabled, _notation, _color);
        public override bool Equals(object obj) => obj is ChordPro && Equals(obj as ChordPro);
        #endregion Object Overrides

        public bool Equals(ChordPro other) => _enabled == other._enabled && _notation == other._notation && _color == other._color;

        /// <summary>
        /// Sets the backing fields directly, so building the clone raises no property change and
        /// commits no undo action; the clone starts with no UndoStack.
        /// </summary>
        public ChordPro Clone() => new ChordPro()
        {
            _enabled = _enabled,
            _notation = _notation,
            _color = _color,
        };

        #region Operators

        public static bool operator ==(ChordPro lhs, ChordPro rhs) => lhs.NullableEquals(rhs);
        public static bool operator !=(ChordPro lhs, ChordPro rhs) => !lhs.NullableEquals(rhs);
        #endregion Operators

        #endregion Methods
    }
}
