using System.Linq;
using Warehouse.Data.Model;

namespace Warehouse.Component.ListView
{
	public partial class ListView
	{
		/// <summary>Shows the rows ordered by the property; the model becomes the rows in that order.</summary>
		public void Sort (string property, SortDirection direction)
		{
			if (Model == null)
				return;
			object [] rows = Enumerable.Range (0, Model.Count).Select (i => Model [i]).ToArray ();
			object Key (object row) => row?.GetType ().GetProperty (property)?.GetValue (row);
			Model = new BindingListModel (direction == SortDirection.Descending ? rows.OrderByDescending (Key) : rows.OrderBy (Key));
		}
	}
}
