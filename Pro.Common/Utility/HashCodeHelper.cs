using System;
using System.Collections;

namespace Pro.Common.Utility
{
	/// <summary>
	/// Combines the hash codes of several values into one.
	/// </summary>
	public static class HashCodeHelper
	{
		/// <summary>
		/// Combines the hash codes of <paramref name="values"/>, in order; a null value counts as 0.
		/// </summary>
		public static int GenerateHashCode(params object[] values) => GenerateHashCode(Array.Empty<IEnumerable>(), values);

		/// <summary>
		/// Combines the hash codes of the items of each of <paramref name="collections"/>, in
		/// order, and then of <paramref name="values"/>. A null collection adds nothing, and a null
		/// item or value counts as 0.
		/// </summary>
		public static int GenerateHashCode(IEnumerable[] collections, params object[] values)
		{
			unchecked
			{
				var hash = 17;

				foreach (var collection in collections)
				{
					if (collection == null)
						continue;

					foreach (var item in collection)
						hash = hash * 31 + (item?.GetHashCode() ?? 0);
				}

				foreach (var value in values)
					hash = hash * 31 + (value?.GetHashCode() ?? 0);

				return hash;
			}
		}
	}
}
