/*
 * Wraps a List<T> behind both IList<T> and the non-generic IList, forwarding every member to that
 * list. Converting a List<T> implicitly wraps that same list, so changes on either side show on
 * the other. The public constructors build a list of their own. The non-generic members cast
 * values to T, and for lookups and removal they treat values of another type as absent.
 */
using System.Collections;
using System.Collections.Generic;

namespace Warehouse.Data.DataBinding
{
	/// <summary>
	/// A list that grids bind to. Made from a <see cref="List{T}"/> it is a view of that very list
	/// (what is added reaches it); made from other items it holds a copy.
	/// </summary>
	public class BindList<T> : IList<T>, IList
	{
		/// <summary>
		/// When made by the implicit conversion, this is the caller's own list.
		/// </summary>
		private readonly List<T> items;

		public BindList ()
		{
			items = new List<T> ();
		}

		public BindList (IEnumerable<T> source)
		{
			// A null source gives an empty list instead of throwing.
			items = new List<T> (source ?? new T [0]);
		}

		/// <summary>
		/// Keeps the given list itself rather than a copy; only the implicit conversion calls it.
		/// </summary>
		private BindList (List<T> list, bool wrap)
		{
			items = list;
		}

		/// <summary>
		/// A null list converts to a null BindList. For example, after BindList&lt;int&gt; b =
		/// list; b.Add (1), list.Count has grown by one.
		/// </summary>
		public static implicit operator BindList<T> (List<T> list) => list == null ? null : new BindList<T> (list, true);

		public T this [int index] { get => items [index]; set => items [index] = value; }
		/// <summary>
		/// Setting a value that is not a T throws InvalidCastException.
		/// </summary>
		object IList.this [int index] { get => items [index]; set => items [index] = (T) value; }
		public int Count => items.Count;
		public bool IsReadOnly => false;
		bool IList.IsFixedSize => false;
		bool ICollection.IsSynchronized => false;
		/// <summary>
		/// Locking on SyncRoot locks the inner list.
		/// </summary>
		object ICollection.SyncRoot => items;
		public void Add (T item) => items.Add (item);
		/// <summary>
		/// The new item is always last, so its index is Count - 1.
		/// </summary>
		int IList.Add (object value) { items.Add ((T) value); return items.Count - 1; }
		public void AddRange (IEnumerable<T> range) => items.AddRange (range);
		public void Clear () => items.Clear ();
		public bool Contains (T item) => items.Contains (item);
		/// <summary>
		/// A value of another type is reported as absent rather than throwing.
		/// </summary>
		bool IList.Contains (object value) => value is T t && items.Contains (t);
		public void CopyTo (T [] array, int arrayIndex) => items.CopyTo (array, arrayIndex);
		/// <summary>
		/// Copying goes through the inner list's ICollection.CopyTo, with that method's checks on
		/// array type and space.
		/// </summary>
		void ICollection.CopyTo (System.Array array, int index) => ((ICollection) items).CopyTo (array, index);
		public IEnumerator<T> GetEnumerator () => items.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => items.GetEnumerator ();
		public int IndexOf (T item) => items.IndexOf (item);
		/// <summary>
		/// -1 is returned for a value of another type, as for an item that is not found.
		/// </summary>
		int IList.IndexOf (object value) => value is T t ? items.IndexOf (t) : -1;
		public void Insert (int index, T item) => items.Insert (index, item);
		void IList.Insert (int index, object value) => items.Insert (index, (T) value);
		public bool Remove (T item) => items.Remove (item);
		/// <summary>
		/// A value of another type is ignored.
		/// </summary>
		void IList.Remove (object value) { if (value is T t) items.Remove (t); }
		public void RemoveAt (int index) => items.RemoveAt (index);
		public T [] ToArray () => items.ToArray ();
	}
}
