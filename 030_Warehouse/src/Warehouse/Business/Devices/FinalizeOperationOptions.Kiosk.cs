using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace Warehouse.Business
{
	/// <summary>A restaurant order's copies (kitchen, customer) and what is saved when the operation is finished.</summary>
	public partial class FinalizeOperationOptions
	{
		/// <summary>The lines of <see cref="Sale"/> new since it was last finished.</summary>
		public Sale DeltaSale { get; set; }

		/// <summary>The order saved with <see cref="FinalizeAction.Order"/>.</summary>
		public RestaurantOrder RestaurantOrder { get; set; }

		/// <summary>The customer's copy of the order (printed with <see cref="FinalizeAction.Customer"/>), and its new lines.</summary>
		public Sale CustomerOrderSale { get; set; }

		public Sale CustomerOrderDeltaSale { get; set; }

		/// <summary>The kitchen's copy of the order (printed with <see cref="FinalizeAction.Kitchen"/>), its new lines and its title.</summary>
		public Sale KitchenSale { get; set; }

		public Sale KitchenDeltaSale { get; set; }

		public string KitchenTitle { get; set; }

		/// <summary>Called once the sale is saved (with <see cref="FinalizeAction.Sale"/>).</summary>
		public Action OnSaleCommitted { get; set; }

		/// <summary>What the fiscal printer is told as it opens the receipt.</summary>
		public string OpenFiscalParameter { get; set; }
	}
}

namespace Warehouse.Business.Devices
{
	public abstract partial class DeviceManagerBase
	{
		/// <summary>
		/// Saves what the options finish: the restaurant order with <see cref="FinalizeAction.Order"/>, the sale with its
		/// payments in the current shift with <see cref="FinalizeAction.Sale"/> (then tells its caller).
		/// </summary>
		protected static void CommitFinalized (FinalizeOperationOptions options)
		{
			// The restaurant's orders are saved as they go to the kitchen too (018's save).
			if ((options.Action & (FinalizeAction.Order | FinalizeAction.Kitchen)) != 0 && options.RestaurantOrder != null)
				options.RestaurantOrder.Commit ();
			if (options.Action.HasFlag (FinalizeAction.Sale) && options.Sale != null) {
				Sale sale = options.Sale;
				sale.Commit ();
				sale.CommitPayments ();
				BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, Shift.CURRENT_SHIFTID);
				options.OnSaleCommitted?.Invoke ();
				// A restaurant order paid (not saved in the same go): its table is free, its lines leave the orders.
				if (options.RestaurantOrder != null && (options.Action & (FinalizeAction.Order | FinalizeAction.Kitchen)) == 0) {
					options.RestaurantOrder.ClearDetails (true);
					options.RestaurantOrder.Commit ();
				}
			}
		}
	}
}
