using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	public abstract partial class DeviceManagerBase
	{
		/// <summary>The driver customer orders and the shift's slips print on; null when there is none.</summary>
		public virtual object CustomerOrderPrinter => CashReceiptPrinterDriver;
	}

	public static class CashReceiptPrinterNames
	{
		/// <summary>The name the receipt printer prints for the kind of payment: the kind's own, translated, when the printer gives none.</summary>
		public static void GetPaymentName (this ICashReceiptPrinterController printer, BasePaymentType type, ref string name)
		{
			name = Translator.GetString (type.ToString ());
		}
	}
}
