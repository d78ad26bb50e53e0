using System;
using System.Text;
using Warehouse.Business.Operations;
using Warehouse.Data;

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
		/// The kitchen's order of <see cref="FinalizeOperationOptions.KitchenSale"/> on each kitchen printer (a full print or
		/// a kitchen print, or the kitchen's), the customer's order of <see cref="FinalizeOperationOptions.CustomerOrderSale"/> on the
		/// customer-order printer (a full print, or the customer's), and a non-fiscal receipt of the sale there.
		/// </summary>
		private void PrintOrders (FinalizeOperationOptions options)
		{
			Sale kitchen = options.KitchenDeltaSale ?? options.KitchenSale;
			if (kitchen != null && kitchen.Details.Count > 0 && (options.Action & (FinalizeAction.Print | FinalizeAction.PrintKitchen | FinalizeAction.Kitchen)) != 0)
				foreach (DeviceSettings device in KitchenPrinters)
					((IKitchenPrinterController) GetDriver (device)).PrintFreeText (Titled (options.KitchenTitle, OrderText (kitchen)));

			Sale customerSale = null;
			string title = options.Title;
			Sale customer = options.CustomerOrderSale ?? options.CustomerOrderDeltaSale;
			if (customer != null && customer.Details.Count > 0 && (options.Action & (FinalizeAction.Print | FinalizeAction.Customer)) != 0) {
				customerSale = customer;
				title = options.CustomerOrderTitle ?? title;
			} else if (options.Action.HasFlag (FinalizeAction.PrintNonFiscal))
				customerSale = options.CashReceiptSale ?? options.Sale;
			if (customerSale != null && CustomerOrderPrinter is IKitchenPrinterController printer) {
				printer.PrintFreeText (Titled (title, CustomerReceipt (customerSale)));
				ClearPaymentRequest ();
			}
		}

		private static string Titled (string title, string text)
		{
			return string.IsNullOrEmpty (title) ? text : title + "\n" + text;
		}

		/// <summary>The lines of an order under its table, waiter and the time sent: the quantity and item, then its note.</summary>
		private static string OrderText (Sale sale)
		{
			StringBuilder text = new StringBuilder ();
			text.Append (sale.Location).Append (" - ").Append (sale.UserName).Append (" - ").Append (BusinessDomain.GetFormattedTime (BusinessDomain.Now)).Append ('\n');
			foreach (SaleDetail line in sale.Details) {
				text.Append (Number.ToString (line.Quantity)).Append (" x ").Append (line.ItemName).Append ('\n');
				if (!string.IsNullOrEmpty (line.Note))
					text.Append ("  ").Append (line.Note).Append ('\n');
			}
			return text.ToString ();
		}
	}
}
