using System;

namespace Pro.Common.Mathematics
{
	/// <summary>
	/// Numeric helpers as extension methods.
	/// </summary>
	public static class NumericExtensions
	{
		/// <summary>
		/// Gets the absolute value.
		/// </summary>
		public static double Abs(this double value) => Math.Abs(value);

		/// <summary>
		/// Gets the absolute value.
		/// </summary>
		public static int Abs(this int value) => Math.Abs(value);

		/// <summary>
		/// Gets -1, 0 or 1 for a negative, zero or positive value.
		/// </summary>
		public static int Sign(this int value) => Math.Sign(value);

		/// <summary>
		/// Limits <paramref name="value"/> to the range from <paramref name="min"/> to
		/// <paramref name="max"/>. When max is below min, max wins.
		/// </summary>
		public static double Clamp(this double value, double min, double max) => Math.Min(Math.Max(value, min), max);

		/// <summary>
		/// Limits <paramref name="value"/> to the range from <paramref name="min"/> to
		/// <paramref name="max"/>. When max is below min, max wins, so (5).Clamp(0, -1) is -1.
		/// </summary>
		public static int Clamp(this int value, int min, int max) => Math.Min(Math.Max(value, min), max);

		/// <summary>
		/// Whether <paramref name="value"/> lies between <paramref name="min"/> and
		/// <paramref name="max"/>, both included.
		/// </summary>
		public static bool IsInRangeInclusive<T>(this T value, T min, T max) where T : IComparable<T>
			=> value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;

		/// <summary>
		/// Whether the value is a finite number, neither NaN nor infinite.
		/// </summary>
		public static bool IsReal(this double value) => !double.IsNaN(value) && !double.IsInfinity(value);
	}
}
