using System;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Devices
{
	public abstract partial class DeviceManagerBase
	{
		/// <summary>
		/// Runs a device's command; with handleErrors a device's error asks the user and runs it again when told
		/// to, else the error goes to the caller (as in <see cref="TryReceiptPrinterCommand"/>, which asks).
		/// </summary>
		public void TryDeviceCommand (Action command, bool handleErrors = true)
		{
			HardwareErrorResponse response;
			do {
				response = new HardwareErrorResponse ();
				try {
					command ();
				} catch (HardwareErrorException ex) when (handleErrors) {
					response = HandleHardwareError (ex);
				}
			} while (response.Retry && !response.RetryWithoutPrint);
		}
	}

	public partial class DeviceManager
	{
		/// <summary>
		/// The order copies of a sale order 026's print server prints: a full print (<see cref="FinalizeAction.Print"/>) is
		/// the kitchen's and the customer's copy, a kitchen print the kitchen's; a non-fiscal print puts the sale's
		/// receipt on the customer-order printer.
		/// </summary>
		private void PrintOrders (FinalizeOperationOptions options)
		{
			FinalizeAction copies = (options.Action.HasFlag (FinalizeAction.Print) ? FinalizeAction.Kitchen | FinalizeAction.Customer : 0) |
				(options.Action.HasFlag (FinalizeAction.PrintKitchen) ? FinalizeAction.Kitchen : 0);
			if (copies != 0)
				foreach (FinalizeOperationOptions copy in OrderCopies (new FinalizeOperationOptions { KitchenSale = options.KitchenSale, KitchenTitle = options.KitchenTitle,
					CustomerOrderSale = options.CustomerOrderSale, CustomerOrderTitle = options.CustomerOrderTitle, Action = copies }))
					FinalizeOperation (copy);
			Sale sale = options.CashReceiptSale ?? options.Sale;
			if (options.Action.HasFlag (FinalizeAction.PrintNonFiscal) && sale != null && CustomerOrderPrinter is IKitchenPrinterController printer)
				printer.PrintFreeText (string.IsNullOrEmpty (options.Title) ? CustomerReceipt (sale) : options.Title + "\n" + CustomerReceipt (sale));
		}
	}
}
