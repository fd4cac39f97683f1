using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pro.Common.Collections
{
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> that can add several items at once.
	/// </summary>
	/// <typeparam name="T">The item type.</typeparam>
	public class RangeCollection<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Adds <paramref name="items"/> at the end, in order.
		/// </summary>
		/// <param name="items">The items to add.</param>
		/// <param name="notify">
		/// True raises CollectionChanged (and PropertyChanged) for each item added, as
		/// <see cref="Collection{T}.Add"/> does; false adds the items silently.
		/// </param>
		public void AddRange(IEnumerable<T> items, bool notify)
		{
			foreach (var item in items)
			{
				if (notify)
					Add(item);
				else
					Items.Add(item);
			}
		}
	}
}
