using System.Runtime.InteropServices;
using Pro.Common.Mathematics;

namespace Pro.Common.Win32
{
	/// <summary>
	/// The Win32 POINT structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		/// <summary>The x coordinate.</summary>
		public int X;

		/// <summary>The y coordinate.</summary>
		public int Y;

		/// <summary>Converts an integer vector.</summary>
		public static explicit operator POINT(Vector2<int> vector)
			=> new POINT { X = vector.X, Y = vector.Y };
	}
}
