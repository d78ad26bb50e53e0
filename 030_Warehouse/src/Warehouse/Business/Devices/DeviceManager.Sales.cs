using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Business
{
	/// <summary>The sale whose receipt the cash receipt printer prints, and its payments.</summary>
	public partial class FinalizeOperationOptions
	{
		/// <summary>The sale the cash receipt is printed for, when not <see cref="Sale"/>.</summary>
		public Operations.Sale CashReceiptSale { get; set; }

		/// <summary>The payments printed on the receipt; none: the sale's own.</summary>
		public BindList<Payment> FinalPayments { get; set; }
	}
}

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// What the user chose after a device failed: try again (<see cref="Retry"/>), go on without
	/// printing (<see cref="RetryWithoutPrint"/> too) or stop (neither). The sales screens also keep
	/// in it whether their payment dialog is still to be asked.
	/// </summary>
	public struct HardwareErrorResponse
	{
		public bool Retry;
		public bool RetryWithoutPrint;
		public bool AskForPayment;
	}

	/// <summary>The calls of the sales screens: the cash drawer, the receipt printer's commands, a device's error, a sale's line on the display and its receipt.</summary>
	public abstract partial class DeviceManagerBase
	{
		/// <summary>The finishing actions that print a sale's receipt on the cash receipt printer.</summary>
		private const FinalizeAction CashReceiptActions = FinalizeAction.PrintCashReceipt | FinalizeAction.PrintFiscalReceipt |
			FinalizeAction.FiscalPrint | FinalizeAction.Receipt | FinalizeAction.PrintBill;

		/// <summary>Opens the cash drawer on the cash receipt printer, when one is set up that can; the options are those of the operation it opens for (none: opened by hand).</summary>
		public void OpenCashDrawer (FinalizeOperationOptions options = null)
		{
			ICashReceiptPrinterController printer = CashReceiptPrinterDriver;
			if (printer != null && printer.SupportedCommands.Contains (DeviceCommands.OpenCashDrawer))
				printer.OpenCashDrawer ();
		}

		/// <summary>
		/// Runs a command of the receipt printer until it passes or the user gives up: a device's error asks the
		/// user (with the buttons given) and runs it again when told to. With needsCashReceiptPrinter and none set
		/// up the user is told so (on the GTK thread) and nothing runs.
		/// </summary>
		public void TryReceiptPrinterCommand (Action<HardwareErrorResponse> command, bool needsCashReceiptPrinter = true, MessageButtons buttons = MessageButtons.YesNoCancel)
		{
			HardwareErrorResponse response = new HardwareErrorResponse ();
			do {
				response.Retry = false;
				try {
					if (needsCashReceiptPrinter && CashReceiptPrinterDriver == null) {
						// Shown on the GTK thread: a command run from another (the print server's poller) goes on meanwhile.
						Presentation.PresentationDomain.Invoke (() => MessageError.ShowDialog (Translator.GetString ("No cash receipt printer is set up."), ErrorSeverity.Warning));
						return;
					}
					command (response);
				} catch (HardwareErrorException ex) {
					response = HandleHardwareError (ex, buttons);
				}
			} while (response.Retry && !response.RetryWithoutPrint);
		}

		/// <summary>
		/// Shows the device's error and asks what to do: Yes (or OK) in the buttons offers to try again, No to go
		/// on without printing, Cancel (or Close) to stop.
		/// </summary>
		public HardwareErrorResponse HandleHardwareError (HardwareErrorException ex, MessageButtons buttons = MessageButtons.YesNoCancel)
		{
			ResponseType answer;
			using (HardwareErrorDialog dialog = new HardwareErrorDialog (ex, buttons))
				answer = dialog.Run ();
			return new HardwareErrorResponse {
				Retry = answer == ResponseType.Yes || answer == ResponseType.No,
				RetryWithoutPrint = answer == ResponseType.No
			};
		}

		/// <summary>Shows a line of the sale on the customer display: its item, quantity and price with tax.</summary>
		public void DisplaySaleDetail (Sale sale, SaleDetail detail)
		{
			DisplayNameQttyPrice (detail.ItemName, detail.Quantity, detail.PriceOut + detail.VAT);
		}

		/// <summary>
		/// Prints the fiscal receipt of the options' sale on the cash receipt printer, when the action asks for it
		/// and one is set up: its lines at their prices with tax, then its payments.
		/// </summary>
		protected void PrintSaleReceipt (FinalizeOperationOptions options)
		{
			Sale sale = options.CashReceiptSale ?? options.Sale;
			// A restaurant order sent on without being paid gets no receipt.
			if (sale == null || (options.Action & CashReceiptActions) == 0 || (options.RestaurantOrder != null && !options.Action.HasFlag (FinalizeAction.Sale)))
				return;
			ICashReceiptPrinterController printer = CashReceiptPrinterDriver;
			if (printer == null)
				return;
			printer.OpenFiscal ();
			foreach (SaleDetail detail in sale.Details) {
				double price = detail.PriceOut + detail.VAT;
				string code = string.IsNullOrEmpty (detail.ItemCode) ? detail.ItemId.ToString () : detail.ItemCode;
				printer.AddItem (code, detail.ItemName, detail.Quantity, Item.Cache.GetById (detail.ItemId)?.MUnit ?? string.Empty,
					price, price * detail.Quantity, 0, FiscalPrinterTaxGroup.A);
			}
			foreach (Payment payment in (IEnumerable<Payment>) options.FinalPayments ?? sale.Payments)
				printer.Payment (payment.Quantity, payment.Type?.BaseType ?? BasePaymentType.Cash, string.Empty);
			printer.CloseFiscal ();
		}

		/// <summary>A device's error with a button for each way on the caller offers.</summary>
		private class HardwareErrorDialog : MessageError
		{
			public HardwareErrorDialog (HardwareErrorException ex, MessageButtons buttons)
				: base (ex.Message, ErrorSeverity.Error, ex)
			{
				Buttons = MessageButtons.None;
				if ((buttons & (MessageButtons.Yes | MessageButtons.OK)) != 0)
					AddChoice ("Try again", ResponseType.Yes);
				if ((buttons & MessageButtons.No) != 0)
					AddChoice ("Go on without printing", ResponseType.No);
				if ((buttons & (MessageButtons.Cancel | MessageButtons.Close)) != 0 || hboButtons.Children.Count () == 0)
					AddChoice ("Cancel", ResponseType.Cancel);
			}

			private void AddChoice (string text, ResponseType response)
			{
				Button button = new Button { Label = Translator.GetString (text) };
				button.Clicked += (o, e) => dlgMessage.Respond (response);
				hboButtons.Append (button);
			}
		}
	}
}
