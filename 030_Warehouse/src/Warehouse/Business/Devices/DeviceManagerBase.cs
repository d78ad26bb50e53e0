using System.Collections.Generic;

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// Connects the program to its devices (receipt printers, displays, scales); the device layer
	/// builds on it.
	/// </summary>
	public abstract class DeviceManagerBase
	{
		/// <summary>Prints what the options name on the connected devices.</summary>
		public abstract void FinalizeOperation (FinalizeOperationOptions options);

		/// <summary>The cash receipt printer (fiscal device), connected; null when none is set up.</summary>
		public abstract ICashReceiptPrinterController CashReceiptPrinterDriver { get; }

		public bool CashReceiptPrinterConnected => CashReceiptPrinterDriver != null;

		/// <summary>The devices set up to print orders and free text.</summary>
		public abstract List<DeviceSettings> KitchenPrinters { get; }

		/// <summary>The payment link an electronic payment left to show as a QR code, and its note.</summary>
		public string QrUrl { get; set; }

		public string QrUrlNote { get; set; }
	}
}
