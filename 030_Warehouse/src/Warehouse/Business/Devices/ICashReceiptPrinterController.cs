/*
 * Declares what a cash receipt printer can do: report its status, open and close a fiscal receipt,
 * add items and payments, and open the cash drawer. SupportedCommands lists the DeviceCommands the
 * device offers.
 */
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	/// <summary>The cash receipt printer as the device manager hands it out.</summary>
	public partial interface ICashReceiptPrinterController
	{
		List<DeviceCommands> SupportedCommands { get; }

		void GetStatus ();

		void OpenFiscal ();

		void AddItem (string code, string name, double qty, string unitCode, double price, double sumWithoutTax, double tax, FiscalPrinterTaxGroup taxGroup);

		/// <summary>
		/// When left out, the transaction code is empty and the tip is zero.
		/// </summary>
		void Payment (double amount, BasePaymentType type, string changeRcp, string txnResponseCode = "", double tipAmount = 0);

		void CloseFiscal ();

		void OpenCashDrawer ();
	}
}
