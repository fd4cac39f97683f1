/*
 * Turns a font glyph's outline into a frozen WPF path and caches one such glyph per glyph index.
 * GlyphCache.GenerateValue loads a native GlyphInfo for an index and hands it to the Glyph
 * constructor. It disposes that info right after, so Glyph must read everything it needs
 * (contours, points, baseline) while the info is still open. BuildGeometry makes one closed figure
 * per contour and one cubic Bezier segment per point, with y flipped about the baseline.
 */
using Pro.Common.Cache;
using Pro.Common.Components;
using Pro.Common.Mathematics;
using System.Windows.Media;

namespace Pro.Text
{
    internal class Glyph
    {
        #region Constructors

        internal Glyph(GlyphInfo glyphInfo)
        {
            Geometry = BuildGeometry(glyphInfo);
            Baseline = glyphInfo.Baseline;
            Bounds = (Rect<double>)Geometry.Bounds;
        }

        #endregion

        #region Public Members

        #region Properties

        public Geometry Geometry { get; }
        public double Baseline { get; }
        public Rect<double> Bounds { get; }

        #endregion

        #endregion

        #region Private Members

        private static Geometry BuildGeometry(GlyphInfo glyphInfo)
        {
            var figures = new PathFigure[glyphInfo.GetContourCount()];

            var baseline = glyphInfo.Baseline;
            // Flips y about the baseline so that y grows downward as WPF expects: with baseline
            // 800, a point at y 0 lands at 800 and one at y 800 lands at 0.
            Vector2<double> Transform(Vector2<double> v) => new Vector2<double>(v.X, baseline - v.Y);

            for (var c = 0; c < figures.Length; c++)
            {
                var numPoints = glyphInfo.GetContourPointCount(c);
                var figure = new PathFigure
                {
                    IsClosed = true
                };

                for (var i = 0; i < numPoints; i++)
                {
                    glyphInfo.GetPoint(c, i, out var v0, out var v1, out var v2);
                    // GetPoint's position comes out as v0 and its two control points as v1 and v2,
                    // so each segment curves through v1 and v2 and ends at v0.
                    figure.Segments.Add(new BezierSegment(Transform(v1), Transform(v2), Transform(v0), true));
                    // StartPoint is overwritten on each pass and ends as the last point's
                    // position; the first segment then runs from there to point 0, and the last
                    // segment returns to it, closing the loop.
                    figure.StartPoint = Transform(v0);
                }

                figures[c] = figure;
            }

            var geometry = new PathGeometry(figures)
            {
                FillRule = FillRule.Nonzero
            };
            geometry.Freeze();

            return geometry;
        }

        #endregion
    }

    internal class GlyphCache : Cache<uint, Glyph>
    {
        #region Constructors

        public GlyphCache(Font font)
        {
            _font = font;
        }

        #endregion

        #region Private Members

        protected override Glyph GenerateValue(uint target)
        {
            using (var glyphInfo = _font.LoadGlyphFromIndex(target))
            {
                return new Glyph(glyphInfo);
            }
        }

        private Font _font;

        #endregion
    }
}
