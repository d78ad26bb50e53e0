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

		/// <summary>Called once the sale is saved (with <see cref="FinalizeAction.Sale"/>, <see cref="FinalizeAction.CommitEntities"/> or <see cref="FinalizeAction.ReceivableMode"/>).</summary>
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
			bool commitOnce = (options.Action & (FinalizeAction.CommitEntities | FinalizeAction.ReceivableMode)) != 0;
			if ((options.Action.HasFlag (FinalizeAction.Sale) || commitOnce) && options.Sale != null) {
				Sale sale = options.Sale;
				// The gym desk's sales (CommitEntities, or ReceivableMode: on the partner's account, without payments)
				// are saved once: a retry after a device's error does not save them again.
				if (options.Action.HasFlag (FinalizeAction.Sale) || sale.Id <= 0) {
					sale.Commit ();
					if (!options.Action.HasFlag (FinalizeAction.ReceivableMode))
						sale.CommitPayments ();
					BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, Shift.CURRENT_SHIFTID);
				}
				// A restaurant order paid (not saved in the same go): its table is free, its lines leave the orders.
				if (options.RestaurantOrder != null && (options.Action & (FinalizeAction.Order | FinalizeAction.Kitchen)) == 0) {
					options.RestaurantOrder.ClearDetails (true);
					options.RestaurantOrder.Commit ();
				}
				options.OnSaleCommitted?.Invoke ();
			}
		}
	}
}
