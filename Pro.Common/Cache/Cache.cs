using System.Collections.Generic;

namespace Pro.Common.Cache
{
	/// <summary>
	/// A cache that generates the value of each key once, on its first request, and hands back the
	/// same value afterwards. It may be used from several threads.
	/// </summary>
	/// <typeparam name="TKey">The key type.</typeparam>
	/// <typeparam name="TValue">The value type.</typeparam>
	public abstract class Cache<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();

		/// <summary>
		/// Gets the value of <paramref name="key"/>, generating it on the first request.
		/// </summary>
		public TValue Get(TKey key)
		{
			lock (_values)
			{
				if (!_values.TryGetValue(key, out var value))
				{
					value = GenerateValue(key);
					_values.Add(key, value);
				}

				return value;
			}
		}

		/// <summary>
		/// Builds the value of a key that is not cached yet.
		/// </summary>
		protected abstract TValue GenerateValue(TKey key);
	}
}
