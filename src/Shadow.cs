/*
 * Holds the settings for a text shadow: whether it is on, blur, opacity, color, angle and offset.
 * Each property setter goes through SetValue, which is given a callback that commits an undo
 * action with the old and new values. That callback does nothing while UndoStack is null. The
 * enabled flag and the color commit with mergeIfTopActionMatches set. Equality ignores every
 * setting once both shadows are disabled, and the hash follows that rule. Clone writes the fields
 * directly, so it raises no notifications and records no undo.
 */
using Pro.Common.Components;
using Pro.Common.Components.Reversibility;
using Pro.Common.Mathematics;
using Pro.Common.Utility;
using Pro.Text.Reversibility;
using System;
using System.Windows.Media;

namespace Pro.Text
{
    public class Shadow : NotifyPropertyChangedBase, IEquatable<Shadow>, ICloneable<Shadow> {
        private bool _isEnabled = false;
        private double _blurRadius = 5;
        private double _opacity = 0.75;
        private Color _color = Colors.Black;
        /// <summary>
        /// The angle starts at 45 degrees and is built with normalize: false.
        /// </summary>
        private Angle<double> _angle = new Angle<double>(degrees: 45, normalize: false);
        private double _offset = 5;

        /// <summary>
        /// While this is null, property changes still notify but are not recorded for undo.
        /// </summary>
        public UndoStack UndoStack { get; set; }

        public bool IsEnabled {
            get => _isEnabled;
            set => SetValue(nameof(IsEnabled), ref _isEnabled, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextShadowEnabled.ToAction(), this, nameof(IsEnabled), o, n, mergeIfTopActionMatches: true));
        }

        public double BlurRadius {
            get => _blurRadius;
            set => SetValue(nameof(BlurRadius), ref _blurRadius, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextShadowBlurRadius.ToAction(), this, nameof(BlurRadius), o, n));
        }

        public double Opacity {
            get => _opacity;
            set => SetValue(nameof(Opacity), ref _opacity, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextShadowOpacity.ToAction(), this, nameof(Opacity), o, n));
        }

        public Color Color {
            get => _color;
            set => SetValue(nameof(Color), ref _color, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextShadowColor.ToAction(), this, nameof(Color), o, n, mergeIfTopActionMatches: true));
        }

        public Angle<double> Angle {
            get => _angle;
            set => SetValue(nameof(Angle), ref _angle, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextShadowAngle.ToAction(), this, nameof(Angle), o, n));
        }

        public double Offset {
            get => _offset;
            set => SetValue(nameof(Offset), ref _offset, value, (o, n) => UndoStack?.Commit(UndoActionTypes.TextShadowOffset.ToAction(), this, nameof(Offset), o, n));
        }

        /// <summary>
        /// The hash covers every field of an enabled shadow. Equals treats all disabled shadows as
        /// equal, so they all hash alike.
        /// </summary>
        public override int GetHashCode() => _isEnabled ? HashCodeHelper.GenerateHashCode(_isEnabled, _blurRadius, _opacity, _color, _angle, _offset) : HashCodeHelper.GenerateHashCode(_isEnabled);

        public override bool Equals(object obj) {
            return obj is Shadow && Equals(obj as Shadow);
        }
        /// <summary>
        /// If only one side is enabled, the short-circuit is skipped and the _isEnabled comparison
        /// returns false.
        /// </summary>
        public bool Equals(Shadow other) {
            // Don't bother checking other properties if not enabled...
            if (!_isEnabled && !other._isEnabled) {
                return true;
            }
            return _isEnabled == other._isEnabled
                && _blurRadius == other._blurRadius
                && _opacity == other._opacity
                && _color == other._color
                && _angle == other._angle
                && _offset == other._offset;
        }

        /// <summary>
        /// The copy gets no UndoStack, so its edits are not recorded until a stack is assigned.
        /// </summary>
        public Shadow Clone() {
            return new Shadow {
                _isEnabled = _isEnabled,
                _blurRadius = _blurRadius,
                _opacity = _opacity,
                _color = _color,
                _angle = _angle,
                _offset = _offset
            };
        }

        public static bool operator ==(Shadow lhs, Shadow rhs) => IEquatableExtensions.NullableEquals(lhs, rhs);
        public static bool operator !=(Shadow lhs, Shadow rhs) => !IEquatableExtensions.NullableEquals(lhs, rhs);
    }
}
