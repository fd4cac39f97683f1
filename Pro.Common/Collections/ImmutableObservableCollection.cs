using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pro.Common.Collections
{
	/// <summary>
	/// A collection that callers can read and observe but not change. Derived classes change it
	/// through <see cref="Collection"/>, and every change is raised as
	/// <see cref="CollectionChanged"/>.
	/// </summary>
	/// <typeparam name="T">The item type.</typeparam>
	public abstract class ImmutableObservableCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged
	{
		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		protected ImmutableObservableCollection()
		{
			Collection.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Raised when an item is added to or removed from the collection; the sender is this
		/// collection.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int Count => Collection.Count;

		/// <summary>
		/// Gets the item at <paramref name="index"/>.
		/// </summary>
		public T this[int index] => Collection[index];

		/// <summary>
		/// Gets the items, for derived classes to change.
		/// </summary>
		protected RangeCollection<T> Collection { get; } = new RangeCollection<T>();

		/// <summary>
		/// Returns an enumerator over the items.
		/// </summary>
		public IEnumerator<T> GetEnumerator() => Collection.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
