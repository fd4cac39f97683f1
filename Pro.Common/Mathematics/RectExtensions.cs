using System;
using System.Collections.Generic;

namespace Pro.Common.Mathematics
{
	/// <summary>
	/// Helpers on collections of rectangles.
	/// </summary>
	public static class RectExtensions
	{
		/// <summary>
		/// Gets the smallest rectangle that holds every rectangle of <paramref name="rects"/>, or
		/// <see cref="Rect{T}.Empty"/> when there are none.
		/// </summary>
		public static Rect<double> GetBoundingBox(this IEnumerable<Rect<double>> rects)
		{
			var any = false;
			double left = 0, top = 0, right = 0, bottom = 0;
			foreach (var rect in rects)
			{
				if (!any)
				{
					left = rect.Left;
					top = rect.Top;
					right = rect.Right;
					bottom = rect.Bottom;
					any = true;
					continue;
				}

				left = Math.Min(left, rect.Left);
				top = Math.Min(top, rect.Top);
				right = Math.Max(right, rect.Right);
				bottom = Math.Max(bottom, rect.Bottom);
			}

			return any ? new Rect<double>(left, top, right - left, bottom - top) : Rect<double>.Empty;
		}
	}
}
