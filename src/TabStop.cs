/*
 * A tab stop made of a position and an alignment type. Each setter notifies through SetValue and
 * commits an undo action when an UndoStack is set. Type changes commit with
 * mergeIfTopActionMatches set. Equality compares both values.
 */
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System;

namespace Pro.Text
{
    public class TabStop : NotifyPropertyChangedBase, IEquatable<TabStop>
    {
        private double _position;
        private TabStopType _type;

        public double Position {
            get => _position;
            set => SetValue(nameof(Position), ref _position, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextTabStopPosition.ToAction(), this, nameof(Position), o, n));
        }

        public TabStopType Type {
            get => _type;
            set => SetValue(nameof(Type), ref _type, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextTabStopType.ToAction(), this, nameof(Type), o, n, mergeIfTopActionMatches: true));
        }

        /// <summary>
        /// This stack is usually set by the owning TabStopCollection, which keeps it matched to its
        /// own.
        /// </summary>
        public UndoStack UndoStack { get; set; }

        /// <summary>
        /// The constructor writes the fields directly, so building a stop raises no notification
        /// and records no undo.
        /// </summary>
        public TabStop(double position, TabStopType type = TabStopType.Left) {
            _position = position;
            _type = type;
        }

        /// <summary>
        /// The hash is computed from the position only, so that it follows a moved stop. Equals
        /// also compares the type.
        /// </summary>
        public override int GetHashCode() {
            return HashCodeHelper.GenerateHashCode(_position);
        }
        public override bool Equals(object obj) {
            return obj is TabStop && Equals(obj as TabStop);
        }
        /// <summary>
        /// Position is compared with exact double equality, so nearly equal positions are treated
        /// as different.
        /// </summary>
        public bool Equals(TabStop other) {
            return _position == other._position && _type == other._type;
        }

        public static bool operator ==(TabStop lhs, TabStop rhs) => IEquatableExtensions.NullableEquals(lhs, rhs);
        public static bool operator !=(TabStop lhs, TabStop rhs) => !IEquatableExtensions.NullableEquals(lhs, rhs);
    }
}
