using System.Collections.Generic;

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// Connects the program to its devices (receipt printers, displays, scales); the device layer
	/// builds on it.
	/// </summary>
	public abstract partial class DeviceManagerBase
	{
		/// <summary>Prints what the options name on the connected devices.</summary>
		public abstract void FinalizeOperation (FinalizeOperationOptions options);

		/// <summary>The cash receipt printer (fiscal device), connected; null when none is set up.</summary>
		public abstract ICashReceiptPrinterController CashReceiptPrinterDriver { get; }

		public abstract bool CashReceiptPrinterConnected { get; }

		/// <summary>The devices set up to print orders and free text.</summary>
		public abstract List<DeviceSettings> KitchenPrinters { get; }

		/// <summary>A scale is set up and connects.</summary>
		public abstract bool ElectronicScaleConnected { get; }

		/// <summary>The weight on the scale, in kilograms, for an item of the price.</summary>
		public abstract double GetWeightFromElectronicScale (double price);

		/// <summary>The customer display: cleared, an item's line, the total, the change.</summary>
		public abstract void DisplayClear ();

		public abstract void DisplayNameQttyPrice (string name, double quantity, double price);

		public abstract void DisplayTotal (double total);

		public abstract void DisplayPayment (double total, double received);

		/// <summary>The payment link an electronic payment left to show as a QR code, and its note.</summary>
		public string QrUrl { get; set; }

		public string QrUrlNote { get; set; }

		/// <summary>The rate of the currency the customer receipt also gives the total in (0: none).</summary>
		public double ExchangeRate { get; set; }

		/// <summary>Once the customer receipt that carries them has printed: the next one carries no link, note or rate.</summary>
		protected void ClearPaymentRequest ()
		{
			QrUrl = QrUrlNote = null;
			ExchangeRate = 0;
		}
	}
}
