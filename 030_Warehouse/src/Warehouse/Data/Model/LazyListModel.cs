using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Data.Model
{
	public enum SortDirection
	{
		Ascending,
		ASC = Ascending,
		Descending,
		DESC = Descending,
		Desc = Descending
	}

	/// <summary>
	/// The rows of a query, read on first use.
	/// </summary>
	public partial class LazyListModel<T> : IManageableListModel<T>, IDisposable, IListModel, IFilterable
	{
		private Func<List<T>> load;
		private List<T> rows;

		public LazyListModel (Func<List<T>> load)
		{
			this.load = load;
		}

		private List<T> Rows => rows ??= load ();

		public int Count => Rows.Count;

		public T this [int index] => Rows [index];

		object IListModel.this [int index] => Rows [index];

		/// <summary>The value of the property of the row.</summary>
		public object this [int index, string property] => typeof (T).GetProperty (property)?.GetValue (Rows [index]);

		/// <summary>The properties of the rows that a search of the list looks in.</summary>
		public List<string> FilterProperties { get; } = new List<string> ();

		/// <summary>Orders the rows by the property.</summary>
		public void Sort (string property, SortDirection direction)
		{
			var key = typeof (T).GetProperty (property);
			var sorted = direction == SortDirection.Descending ? Rows.OrderByDescending (r => key.GetValue (r)) : Rows.OrderBy (r => key.GetValue (r));
			rows = sorted.ToList ();
			SortChanged?.Invoke (this, new SortChangedEventArgs (property, direction));
		}

		public IEnumerator<T> GetEnumerator ()
		{
			return Rows.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		public void Dispose ()
		{
			rows = null;
			load = () => new List<T> ();
		}
	}
}
