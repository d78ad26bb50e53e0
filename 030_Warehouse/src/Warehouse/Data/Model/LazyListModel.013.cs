using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Warehouse.Data.Model
{
	/// <summary>What the front office's item grid calls on a list model.</summary>
	public partial class LazyListModel<T>
	{
		private string filterText;

		public T Find (Predicate<T> match)
		{
			return Rows.Find (match);
		}

		public List<T> FindAll (Predicate<T> match)
		{
			return Rows.FindAll (match);
		}

		/// <summary>Reads the rows again on next use.</summary>
		public void Restart ()
		{
			rows = null;
		}

		/// <summary>Keeps only the rows one of whose <see cref="FilterProperties"/> holds the text (all when empty).</summary>
		public void SetFilter (string text)
		{
			filterText = text ?? string.Empty;
			Func<List<T>> all = load;
			List<string> properties = FilterProperties;
			rows = all ().Where (r => filterText.Length == 0 || properties.Any (p =>
				Convert.ToString (typeof (T).GetProperty (p)?.GetValue (r), CultureInfo.CurrentCulture)?.Contains (filterText, StringComparison.CurrentCultureIgnoreCase) == true)).ToList ();
		}

		public static implicit operator LazyListModel<T> (List<T> list)
		{
			return list == null ? null : new LazyListModel<T> (() => list);
		}
	}
}
