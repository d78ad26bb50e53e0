// TEMPORARY (019 developer, until 016's ComboService members land on main): a combo's lines as the retail page
// keeps them. Reconcile with 016's HasChildren/Remove when merging main.
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Operations
{
	public partial class SaleDetail
	{
		/// <summary>The line of the combo this line is an option of; null for a line of its own.</summary>
		public SaleDetail ComboParent { get; set; }

		public bool IsComboChild => ComboParent != null;
	}
}

namespace Warehouse.Business.Restaurant.Combo
{
	public static partial class ComboService
	{
		public static void SetParent (SaleDetail child, SaleDetail parent)
		{
			child.ComboParent = parent;
		}

		public static bool HasChildren (IEnumerable<SaleDetail> details, SaleDetail parent)
		{
			return details.Any (d => d.ComboParent == parent);
		}

		/// <summary>Removes the combo's line and its options' lines.</summary>
		public static void Remove<T> (Sale<T> sale, SaleDetail parent, bool undo) where T : SaleDetail
		{
			sale.Details.RemoveAll (d => d == parent || d.ComboParent == parent);
		}
	}
}
