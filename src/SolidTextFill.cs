/*
 * A text fill in one immutable color, with its translucency and transparency read from the alpha
 * channel.
 */
using Pro.Common.Utility;
using System.Windows.Media;

namespace Pro.Text
{
    public class SolidTextFill : TextFillBase
    {
        private static readonly Color DefaultColor = Colors.White;

        public override TextFillType TextFillType => TextFillType.SolidColor;

        public override Color PrimaryColor => Color;
        /// <summary>
        /// An alpha of 128 counts as translucent but not transparent. An alpha of 0 is both.
        /// </summary>
        public override bool IsTranslucent => Color.A < 255;
        public override bool IsTransparent => Color.A == 0;

        public Color Color { get; }

        public SolidTextFill() : this(DefaultColor) {
        }
        public SolidTextFill(Color color) {
            Color = color;
        }

        public override int GetHashCode() => HashCodeHelper.GenerateHashCode(TextFillType, Color);
        protected override bool OnEquals(TextFillBase other) {
            // The cast relies on other being a SolidTextFill.
            return Color == ((SolidTextFill)other).Color;
        }
    }
}
