using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pro.Common.Extensions
{
	/// <summary>
	/// Extensions that pick items of one type out of a mixed sequence, and that split a sequence
	/// on separator items.
	/// </summary>
	public static class SequenceExtensions
	{
		/// <summary>
		/// Returns the first item of type <typeparamref name="T"/>, or null when there is none.
		/// </summary>
		public static T FirstOrDefaultOf<T>(this IEnumerable source) => source.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Returns the first item of type <typeparamref name="T"/> that satisfies
		/// <paramref name="predicate"/>, or null when there is none.
		/// </summary>
		public static T FirstOrDefaultOf<T>(this IEnumerable source, Func<T, bool> predicate) => source.OfType<T>().FirstOrDefault(predicate);

		/// <summary>
		/// Returns the first item of type <typeparamref name="T"/>; throws
		/// <see cref="InvalidOperationException"/> when there is none.
		/// </summary>
		public static T FirstOf<T>(this IEnumerable source) => source.OfType<T>().First();

		/// <summary>
		/// Returns whether the sequence holds an item of type <typeparamref name="T"/>.
		/// </summary>
		public static bool AnyOf<T>(this IEnumerable source) => source.OfType<T>().Any();

		/// <summary>
		/// Splits the sequence into the groups of items between separators; the separators
		/// themselves are left out. Each separator ends a group, so the items after the last
		/// separator form a last group only when there are any.
		/// </summary>
		/// <param name="source">The sequence to split.</param>
		/// <param name="isSeparator">Returns true for the items that separate the groups.</param>
		/// <param name="keepEmptyGroups">
		/// True yields a group with no items for each separator that follows the start or another
		/// separator, so that the groups keep their positions (as in a table where an empty entry
		/// still counts); false leaves those groups out.
		/// </param>
		public static IEnumerable<IList<T>> Split<T>(this IEnumerable<T> source, Func<T, bool> isSeparator, bool keepEmptyGroups)
		{
			var group = new List<T>();
			foreach (var item in source)
			{
				if (!isSeparator(item))
				{
					group.Add(item);
					continue;
				}

				if (keepEmptyGroups || group.Count > 0)
					yield return group;

				group = new List<T>();
			}

			if (group.Count > 0)
				yield return group;
		}

		/// <summary>
		/// Returns the item that follows the first occurrence of <paramref name="item"/>, or the
		/// default value (null) when <paramref name="item"/> is the last item or not in the
		/// sequence.
		/// </summary>
		public static T GetNext<T>(this IEnumerable<T> source, T item)
		{
			var comparer = EqualityComparer<T>.Default;
			var found = false;
			foreach (var current in source)
			{
				if (found)
					return current;

				found = comparer.Equals(current, item);
			}

			return default;
		}
	}
}
