using System;
using System.Windows.Media;

namespace Pro.Common.Utility
{
	/// <summary>
	/// Builds colours from components in the range 0 to 1.
	/// </summary>
	public static class ColorExtensions
	{
		/// <summary>
		/// Creates a colour from red, green, blue and alpha, each from 0 to 1.
		/// </summary>
		public static Color FromNormalizedRGBA(double r, double g, double b, double a)
			=> Color.FromArgb(ToByte(a), ToByte(r), ToByte(g), ToByte(b));

		/// <summary>
		/// Creates a grey from its lightness and alpha, each from 0 to 1.
		/// </summary>
		public static Color FromGrayscale(double gray, double alpha)
			=> FromNormalizedRGBA(gray, gray, gray, alpha);

		/// <summary>
		/// Creates a colour from cyan, magenta, yellow, black and alpha, each from 0 to 1.
		/// </summary>
		public static Color FromCMYKA(double c, double m, double y, double k, double a)
			=> FromNormalizedRGBA((1 - c) * (1 - k), (1 - m) * (1 - k), (1 - y) * (1 - k), a);

		/// <summary>
		/// Scales a component from 0..1 to 0..255; values outside the range are clamped.
		/// </summary>
		private static byte ToByte(double value) => (byte)Math.Round(Math.Min(Math.Max(value, 0), 1) * 255);
	}
}
