using System.Windows.Media;

using Pro.Common.Mathematics;

namespace Pro.Text
{
    /// <summary>
    /// A callback to the renderer to draw a line underneath words
    /// </summary>
    /// <param name="pen">The WPF pen used to draw the line</param>
    /// <param name="lineStart">line origin</param>
    /// <param name="lineEnd">line end</param>
    internal delegate void DrawLineDelegate(Pen pen, Vector2<double> lineStart, Vector2<double> lineEnd);
}
