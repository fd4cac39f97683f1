/*
 * Holds one shaped glyph with its cluster, font and line height. The constructor multiplies the
 * advance and offset by FinalScalar, which is the base scale times the script scale, so the stored
 * values are already scaled.
 */
using Pro.Common.Mathematics;

namespace Pro.Text
{
    internal class ShapedCharacter
    {
        public uint GlyphIndex { get; }
        public uint Cluster { get; }
        public int IndexOffset { get; }

        /// <summary>
        /// For example, cluster 3 with an IndexOffset of 10 gives index 13.
        /// </summary>
        public int Index => (int)Cluster + IndexOffset;

        public Vector2<double> Advance { get; }
        public Vector2<double> Offset { get; }

        public double LineHeight { get; }

        public Font Font { get; }
        public Vector2<double> BaseScalar { get; }
        public Vector2<double> ScriptScalar { get; }

        public Vector2<double> FinalScalar { get; }

        public ShapedCharacter(uint glyphIndex, uint cluster, int indexOffset, Vector2<double> advance, Vector2<double> offset, double lineHeight, Font font, double baseScalar, Vector2<double> scriptScalar) {
            GlyphIndex = glyphIndex;
            Cluster = cluster;
            IndexOffset = indexOffset;
            Advance = advance;
            Offset = offset;
            LineHeight = lineHeight;
            Font = font;

            BaseScalar = new Vector2<double>(baseScalar);
            ScriptScalar = scriptScalar;
            // FinalScalar must be set before the next two lines, because both of them scale by it.
            FinalScalar = BaseScalar.ComponentwiseProduct(ScriptScalar);

            // This overwrites the raw advance assigned above. For example, an advance of (10, 0)
            // with a FinalScalar of (2, 0.5) becomes (20, 0).
            Advance = Advance.ComponentwiseProduct(FinalScalar);
            Offset = Offset.ComponentwiseProduct(FinalScalar);
        }
    }
}
