using System;

namespace Pro.Common.Utility
{
	/// <summary>
	/// Extensions on <see cref="IEquatable{T}"/>.
	/// </summary>
	public static class IEquatableExtensions
	{
		/// <summary>
		/// Compares two values with <see cref="IEquatable{T}.Equals(T)"/>, where either may be
		/// null: two nulls are equal, and a null never equals a non-null value.
		/// </summary>
		public static bool NullableEquals<T>(this T lhs, T rhs) where T : IEquatable<T>
		{
			if (lhs == null)
				return rhs == null;

			return rhs != null && lhs.Equals(rhs);
		}
	}
}
