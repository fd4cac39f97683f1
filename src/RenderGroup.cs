using System.Windows.Media;
using Pro.Common.Mathematics;

namespace Pro.Text
{
	/// <summary>
	/// Represents a geometry to be rendered with associated brush, pen, and
	/// size/positioning.
	/// </summary>
	internal class RenderGroup
	{
		public Geometry RenderGeometry { get; }
		public Geometry FillMask { get; set; }
		public Brush FillBrush { get; }
		public Pen StrokePen { get; }
		public Vector2<double> Scalar { get; }



		public RenderGroup(Geometry renderGeometry, Brush fillBrush, Pen strokePen, Vector2<double> scalar)
		{
			RenderGeometry = renderGeometry;
			FillBrush = fillBrush;
			StrokePen = strokePen;
			Scalar = scalar;

			// Freezing makes the brush and pen read-only so they can be shared while rendering;
			// Freeze throws for a brush or pen that cannot be frozen.
			FillBrush?.Freeze();
			StrokePen?.Freeze();
		}
	}
}
