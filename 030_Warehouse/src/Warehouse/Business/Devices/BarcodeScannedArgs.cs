/*
 * Carries the text of one scanned barcode to event handlers; the text can't be changed after
 * construction.
 */
using System;

namespace Warehouse.Business.Devices
{
	public class BarcodeScannedArgs : EventArgs
	{
		public BarcodeScannedArgs (string barcode)
		{
			Barcode = barcode;
		}

		public string Barcode { get; }
	}
}
