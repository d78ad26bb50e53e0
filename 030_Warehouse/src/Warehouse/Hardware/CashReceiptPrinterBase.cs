using System;
using Warehouse.Business.Devices;
using Warehouse.Data;

namespace Warehouse.Hardware.Drivers
{
	/// <summary>
	/// A fiscal cash register or receipt printer: a receipt is opened, gets its lines and payments,
	/// and is closed (printed). A command the driver doesn't have throws <see cref="NotSupportedException"/>.
	/// </summary>
	public abstract partial class CashReceiptPrinterBase<T> : ConnectorDriverBase<T>, ICashReceiptPrinterController where T : DeviceConnector, new ()
	{
		/// <summary>Checks that the device is there and ready; throws a <see cref="HardwareErrorException"/> when not.</summary>
		public virtual void GetStatus ()
		{
		}

		public virtual void OpenFiscal ()
		{
			throw new NotSupportedException ();
		}

		/// <summary>One line: code, name, quantity, unit, price, sum before tax, tax, tax group.</summary>
		public virtual void AddItem (string code, string name, double qty, string unitCode, double price, double sumWithoutTax, double tax, FiscalPrinterTaxGroup taxGroup)
		{
			throw new NotSupportedException ();
		}

		public virtual void Payment (double amount, BasePaymentType type, string changeRcp, string txnResponseCode = "", double tipAmount = 0)
		{
			throw new NotSupportedException ();
		}

		public virtual void CloseFiscal ()
		{
			throw new NotSupportedException ();
		}
	}
}
