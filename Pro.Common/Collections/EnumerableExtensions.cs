using Pro.Common.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pro.Common.Collections
{
	/// <summary>
	/// Extensions on sequences, lists and single items.
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Calls <paramref name="action"/> for each item, in order.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
				action(item);
		}

		/// <summary>
		/// Returns whether the sequence has no items.
		/// </summary>
		public static bool Empty<T>(this IEnumerable<T> source) => !source.Any();

		/// <summary>
		/// Returns whether no item satisfies <paramref name="predicate"/>.
		/// </summary>
		public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate) => !source.Any(predicate);

		/// <summary>
		/// Returns the index of the first item equal to <paramref name="item"/>, or -1 when there is
		/// none.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> source, T item)
		{
			var comparer = EqualityComparer<T>.Default;
			var index = 0;
			foreach (var current in source)
			{
				if (comparer.Equals(current, item))
					return index;
				index++;
			}

			return -1;
		}

		/// <summary>
		/// Returns a sequence that holds only <paramref name="item"/>.
		/// </summary>
		public static IEnumerable<T> ToEnumerable<T>(this T item)
		{
			yield return item;
		}

		/// <summary>
		/// Returns an array that holds only <paramref name="item"/>.
		/// </summary>
		public static T[] MakeArray<T>(this T item) => new[] { item };

		/// <summary>
		/// Projects each item with <paramref name="selector"/>.
		/// </summary>
		public static IEnumerable<TResult> Collect<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) => source.Select(selector);

		/// <summary>
		/// Returns the sum of the counts that <paramref name="counter"/> gives for the items.
		/// </summary>
		public static int CountMany<T>(this IEnumerable<T> source, Func<T, int> counter) => source.Sum(counter);

		/// <summary>
		/// Returns whether both sequences hold equal items in the same order. Two null sequences
		/// match; a null and a non-null one do not.
		/// </summary>
		public static bool ContentsMatchExactly<T>(this IEnumerable<T> source, IEnumerable<T> other)
		{
			if (source == null || other == null)
				return source == null && other == null;

			return source.SequenceEqual(other);
		}

		/// <summary>
		/// Returns a clone of each item, in order.
		/// </summary>
		public static IEnumerable<T> CloneItems<T>(this IEnumerable<T> source) where T : ICloneable<T> => source.Select(item => item.Clone());

		/// <summary>
		/// Splits the sequence into runs of adjacent items: an item joins the run of the item
		/// before it when <paramref name="belongTogether"/> returns true for the two.
		/// </summary>
		public static IEnumerable<IList<T>> ContiguousGroups<T>(this IEnumerable<T> source, Func<T, T, bool> belongTogether)
		{
			List<T> group = null;
			foreach (var item in source)
			{
				if (group != null && !belongTogether(group[group.Count - 1], item))
				{
					yield return group;
					group = null;
				}

				if (group == null)
					group = new List<T>();

				group.Add(item);
			}

			if (group != null)
				yield return group;
		}

		/// <summary>
		/// Groups the items that <paramref name="equal"/> finds equal, wherever they stand. Items
		/// that are equal must get the same <paramref name="hash"/>. Groups come in the order of
		/// their first items, and each keeps the order of its items.
		/// </summary>
		public static IEnumerable<IGrouping<T, T>> GroupBy<T>(this IEnumerable<T> source, Func<T, T, bool> equal, Func<T, int> hash)
			=> Enumerable.GroupBy(source, item => item, new DelegateEqualityComparer<T>(equal, hash));

		/// <summary>
		/// Returns the index of the first item at or after <paramref name="startIndex"/> that
		/// satisfies <paramref name="predicate"/>, or -1 when there is none or when
		/// <paramref name="startIndex"/> is negative.
		/// </summary>
		public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> predicate, int startIndex = 0)
		{
			if (startIndex < 0)
				return -1;

			var index = 0;
			foreach (var item in source)
			{
				if (index >= startIndex && predicate(item))
					return index;
				index++;
			}

			return -1;
		}

		/// <summary>
		/// Returns the index of the last item at or before <paramref name="startIndex"/> that
		/// satisfies <paramref name="predicate"/>, searching backwards from there, or -1 when there
		/// is none.
		/// </summary>
		public static int FindLastIndex<T>(this IEnumerable<T> source, Predicate<T> predicate, int startIndex)
		{
			var found = -1;
			var index = 0;
			foreach (var item in source)
			{
				if (index > startIndex)
					break;
				if (predicate(item))
					found = index;
				index++;
			}

			return found;
		}

		/// <summary>
		/// Removes <paramref name="count"/> items starting at <paramref name="index"/>.
		/// </summary>
		public static void RemoveAtRange<T>(this IList<T> list, int index, int count)
		{
			for (var i = index + count - 1; i >= index; i--)
				list.RemoveAt(i);
		}

		/// <summary>
		/// Returns whether <paramref name="value"/> equals one of <paramref name="values"/>.
		/// </summary>
		public static bool IsAnyOf<T>(this T value, params T[] values) => values.Contains(value);

		private class DelegateEqualityComparer<T> : IEqualityComparer<T>
		{
			private readonly Func<T, T, bool> _equal;
			private readonly Func<T, int> _hash;

			public DelegateEqualityComparer(Func<T, T, bool> equal, Func<T, int> hash)
			{
				_equal = equal;
				_hash = hash;
			}

			public bool Equals(T x, T y) => _equal(x, y);

			public int GetHashCode(T obj) => _hash(obj);
		}
	}
}
