using System.Collections.Generic;
using Warehouse.Business.Devices;

namespace App.Export
{
	public static partial class ReceiptCommands
	{
		/// <summary>A customer-order receipt queued as text: each field after the message's header a line of a non-fiscal receipt.</summary>
		private static void _PrintReceiptManual (DeviceManagerBase deviceManager, ICashReceiptPrinterController printer, List<string> receipt)
		{
			deviceManager.TryDeviceCommand (() => {
				printer.OpenNonFiscal (false);
				for (int i = 1; i < receipt.Count; i++)
					printer.PrintTextNonFiscal (receipt [i]);
				printer.CloseNonFiscal ();
			}, false);
		}
	}
}
