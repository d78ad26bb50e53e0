using Warehouse.Business.Operations;

namespace Warehouse.Business.Restaurant.Combo
{
	public static partial class ComboService
	{
		/// <summary>Takes the combo line and its components off the sale (as the retail page deletes a combo's row).</summary>
		public static void Remove<T> (Sale<T> sale, SaleDetail parent, bool undo) where T : SaleDetail
		{
			sale.Details.RemoveAll (d => d == parent || d.ComboParent == parent);
		}
	}
}
