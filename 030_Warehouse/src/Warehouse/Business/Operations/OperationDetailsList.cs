using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// The lines of an operation as its details, whatever their class (<see cref="Operation.DetailsBase"/>):
	/// the operation's own list, read and changed through it.
	/// </summary>
	public class OperationDetailsList : IList, IReadOnlyList<OperationDetail>, Data.Model.IListModel
	{
		private readonly IList list;

		public OperationDetailsList (IList list)
		{
			this.list = list;
		}

		public OperationDetail this [int index] { get => (OperationDetail) list [index]; set => list [index] = value; }

		object IList.this [int index] { get => list [index]; set => list [index] = value; }

		object Data.Model.IListModel.this [int index] => list [index];


		/// <summary>The index of the first line that matches, -1 when none does.</summary>
		public int FindIndex (Predicate<OperationDetail> match)
		{
			for (int i = 0; i < list.Count; i++)
				if (match ((OperationDetail) list [i]))
					return i;
			return -1;
		}

		public int Count => list.Count;

		public bool IsReadOnly => list.IsReadOnly;

		public bool IsFixedSize => list.IsFixedSize;

		public bool IsSynchronized => list.IsSynchronized;

		public object SyncRoot => list.SyncRoot;

		public int Add (object value) => list.Add (value);

		public void Clear () => list.Clear ();

		public bool Contains (object value) => list.Contains (value);

		public int IndexOf (object value) => list.IndexOf (value);

		public void Insert (int index, object value) => list.Insert (index, value);

		public void Remove (object value) => list.Remove (value);

		public void RemoveAt (int index) => list.RemoveAt (index);

		public void CopyTo (Array array, int index) => list.CopyTo (array, index);

		public IEnumerator<OperationDetail> GetEnumerator () => list.Cast<OperationDetail> ().GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => list.GetEnumerator ();
	}

	/// <summary>The lines of an operation of TDetail lines (its type names the lines' class).</summary>
	public class OperationDetailsList<TDetail> : OperationDetailsList where TDetail : OperationDetail
	{
		public OperationDetailsList (List<TDetail> list) : base (list)
		{
		}
	}
}
