/*
 * Defines the abstract base for text fills and the equality scheme they share: two fills are equal
 * only when their TextFillType matches and the subclass's OnEquals agrees.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;
using Pro.Common.Utility;

namespace Pro.Text
{
    [DebuggerDisplay("{TextFillType}")]
    public abstract class TextFillBase : IEquatable<TextFillBase>
    {
        #region Properties

        public abstract TextFillType TextFillType { get; }
        public abstract Color PrimaryColor { get; }
        public abstract bool IsTranslucent { get; }
        public abstract bool IsTransparent { get; }

        #endregion Properties

        #region Methods

        #region IEquatable and Overrides

        /// <summary>
        /// Subclasses must hash the same values OnEquals compares, so that equal fills hash alike.
        /// </summary>
        public abstract override int GetHashCode();
        protected abstract bool OnEquals(TextFillBase other);
        public override bool Equals(object obj) => (obj is TextFillBase other) && Equals(other);
        /// <summary>
        /// Checking TextFillType first lets OnEquals cast other to its own type.
        /// </summary>
        public bool Equals(TextFillBase other) => TextFillType == other.TextFillType && OnEquals(other);

        public static bool operator ==(TextFillBase lhs, TextFillBase rhs) => lhs.NullableEquals(rhs);
        public static bool operator !=(TextFillBase lhs, TextFillBase rhs) => !lhs.NullableEquals(rhs);

        #endregion IEquatable and Overrides

        #endregion Methods
    }
}
