using System;

namespace Warehouse.Business.Devices
{
	/// <summary>The non-fiscal receipt of a cash receipt printer (026's print server); a driver without it refuses.</summary>
	public partial interface ICashReceiptPrinterController
	{
		void OpenNonFiscal (bool isKitchenReceipt) => throw new NotSupportedException ();

		void PrintTextNonFiscal (string text) => throw new NotSupportedException ();

		void CloseNonFiscal () => throw new NotSupportedException ();

		void PaperCut () => throw new NotSupportedException ();
	}
}
