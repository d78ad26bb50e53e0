using System;
using System.Collections;
using System.Collections.Generic;

namespace Warehouse.Data.Model
{
	/// <summary>
	/// The rows of a query, read on first use.
	/// </summary>
	public class LazyListModel<T> : IManageableListModel<T>, IDisposable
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
