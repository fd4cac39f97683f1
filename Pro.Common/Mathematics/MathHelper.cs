namespace Pro.Common.Mathematics
{
	/// <summary>
	/// Static numeric helpers, for callers that prefer a static call to an extension method.
	/// </summary>
	public static class MathHelper
	{
		/// <summary>
		/// Limits <paramref name="value"/> to the range from <paramref name="min"/> to
		/// <paramref name="max"/>. When max is below min, max wins.
		/// </summary>
		public static int Clamp(int value, int min, int max) => value.Clamp(min, max);

		/// <summary>
		/// Gets the absolute value.
		/// </summary>
		public static double Abs(double value) => value.Abs();
	}
}
