using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Utility;
using Pro.Text.Reversibility;

namespace Pro.Text
{
    /// <summary>
    /// Provides data for a bar that can be drawn along a text element.
    /// </summary>
    [SuppressMessage("ReSharper", "BaseObjectGetHashCodeCallInGetHashCode")]
    public class Bar : NotifyPropertyChangedBase, IEquatable<Bar>, ICloneable<Bar>
    {
        /// <summary>
        /// Gets or sets an undo stack where the action is chained to.
        /// </summary>
        public UndoStack UndoStack { get; set; }

        /// <summary>
        /// Gets or sets the bar type.
        /// </summary>
        public BarType Type
        {
            get => _type;
            set
            {
                // The undo entry is committed only through SetValue's change callback. With no
                // UndoStack set, the change still applies but is not recorded.
                SetValue("Type", ref _type, value, (o, n) =>
                {
                    UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.BarType, false), this, "Type", o, n);
                });
            }
        }

        /// <summary>
        /// Gets or sets the bar style.
        /// </summary>
        public BarStyle Style
        {
            get => _style;
            set
            {
                SetValue("Style", ref _style, value, (o, n) =>
                {
                    UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.BarStyle, false), this, "Style", o, n);
                });
            }
        }

        /// <summary>
        /// Gets or sets the bar color.
        /// </summary>
        public Color Color
        {
            get => _color;
            set
            {
                SetValue("Color", ref _color, value, (o, n) =>
                {
                    UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.BarColor, false), this, "Color", o, n);
                });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the bar should be drawn by a entire words only.
        /// </summary>
        public bool ByWord
        {
            get => _byWord;
            set
            {
                SetValue("ByWord", ref _byWord, value, (o, n) =>
                {
                    UndoStack?.Commit(new TaggedUndoAction<UndoActionTypes>(UndoActionTypes.BarByWord, false), this, "ByWord", o, n);
                });
            }
        }

        #region Implementation

        private BarType _type;
        private BarStyle _style;
        //color: Black
        private Color _color = Colors.Black;
        private bool _byWord;

        /// <summary>
        /// Returns a hash code of the bar's current type, style, colour and ByWord.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GenerateHashCode(_type, _style, _color, _byWord);
        }

        /// <summary>
        /// Checks instances for being equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Two bars are equal when type, style, colour and ByWord match. UndoStack is ignored.
            return obj is Bar && Equals(obj as Bar);
        }

        /// <summary>
        /// Checks instances for being equal.
        /// </summary>
        public bool Equals(Bar other)
        {
            return !(other is null) && _type == other._type && _style == other._style && _color == other._color && _byWord == other._byWord;
        }

        /// <summary>
        /// Creates a new instance that contains the same items as this parent instance.
        /// </summary>
        public Bar Clone()
        {
            // The clone writes the fields directly, so it raises no change notifications and
            // commits no undo entries. It also leaves UndoStack unset.
            return new Bar
            {
                _type = this._type,
                _style = this._style,
                _color = this._color,
                _byWord = this._byWord
            };
        }

        /// <inheritdoc/>
        public static bool operator ==(Bar lhs, Bar rhs)
        {
            return lhs.NullableEquals(rhs);
        }

        /// <inheritdoc/>
        public static bool operator !=(Bar lhs, Bar rhs)
        {
            return !lhs.NullableEquals(rhs);
        }

        #endregion
    }
}
