using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Data.Model
{
	/// <summary>A list model over rows already read (a list the caller filtered).</summary>
	public class BindingListModel<T> : LazyListModel<T>
	{
		/// <summary>The rows, read now when <paramref name="readNow"/>, else on first use.</summary>
		public BindingListModel (IEnumerable<T> rows, bool readNow) : this (readNow ? rows.ToList () : null, rows)
		{
		}

		private BindingListModel (List<T> read, IEnumerable<T> rows) : base (() => read ?? rows.ToList ())
		{
		}
	}
}
