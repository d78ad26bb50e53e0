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
			if (options.Action.HasFlag (FinalizeAction.Order) && options.RestaurantOrder != null)
				options.RestaurantOrder.Commit ();
			if (options.Action.HasFlag (FinalizeAction.Sale) && options.Sale != null) {
				Sale sale = options.Sale;
				sale.Commit ();
				sale.CommitPayments ();
				BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, Shift.CURRENT_SHIFTID);
				options.OnSaleCommitted?.Invoke ();
			}
		}

		/// <summary>The printouts of an order's copies the options ask for: the kitchen's (its new lines) and the customer's.</summary>
		protected static IEnumerable<FinalizeOperationOptions> OrderCopies (FinalizeOperationOptions options)
		{
			Sale kitchen = options.KitchenDeltaSale ?? options.KitchenSale;
			if (options.Action.HasFlag (FinalizeAction.Kitchen) && kitchen != null && kitchen.Details.Count > 0) {
				StringBuilder text = new StringBuilder ();
				if (options.RestaurantOrder != null)
					text.Append (options.RestaurantOrder.Location).Append (" #").Append (options.RestaurantOrder.Id).Append ('\n');
				foreach (SaleDetail line in kitchen.Details)
					text.Append (Quantity.ToString (line.Quantity)).Append (" x ").Append (line.ItemName)
						.Append (string.IsNullOrEmpty (line.Note) ? string.Empty : " (" + line.Note + ")").Append ('\n');
				yield return new FinalizeOperationOptions { Title = options.KitchenTitle, Text = text.ToString () };
			}
			Sale customer = options.CustomerOrderSale ?? options.CustomerOrderDeltaSale;
			if (options.Action.HasFlag (FinalizeAction.Customer) && customer != null && customer.Details.Count > 0)
				yield return new FinalizeOperationOptions { Sale = customer, CustomerOrderTitle = options.CustomerOrderTitle, Action = FinalizeAction.CreateCustomerOrder };
		}
	}
}
