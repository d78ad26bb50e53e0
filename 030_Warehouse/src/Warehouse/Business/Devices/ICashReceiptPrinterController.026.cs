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

namespace Warehouse.Business.Devices
{
	/// <summary>The text commands 026's receipt exporter prints a report with; a driver without them refuses.</summary>
	public partial interface ICashReceiptPrinterController
	{
		int NonFiscalTextCharsPerLine => 40;

		void PrintTitleNonFiscal (string title) => PrintTextNonFiscal (title);

		void PrintTextFiscal (string text) => throw new NotSupportedException ();

		void PrintKeyValueNonFiscal (string key, string value, string tag) => PrintTextNonFiscal (key + " " + value);
	}
}
