/*
 * Registers a serial fiscal driver for two device models whose only override of
 * BasicSerialFiscalDriver's fiscal behaviour is a different payment message; barcode printing is
 * turned into a no-op.
 */
using System.Linq;
using System.Text;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;
using Addins = ValtaTro.Addins;

namespace DeviceDrivers
{
	[Addins.Extension("/Warehouse/Business/Drivers")]
	public class PaymentOnlyDriver: BasicSerialFiscalDriver
	{
		public override DeviceInfo[] GetSupportedDevices()
		{
			return new DeviceInfo[] {
				new DeviceInfo(StringTable.StringEntry851(), StringTable.StringEntry852()),
				new DeviceInfo(StringTable.StringEntry851(), StringTable.StringEntry853()),
			};
		}

		/// <summary>
		/// The argument is a leading tab, the type code, and the amount in default numeric format
		/// with priceDecimalSeparator. No separator is placed between the code and the amount.
		/// Balance is decreased, but unlike FiscalPrinterBase this method sends no closing sequence
		/// when it reaches zero.
		/// </summary>
		public override void Payment(double amount, BasePaymentType paytype, string option, string code = "", double exchangeRate = 0)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append('\t');
			// The paytype code is sent, and no tab follows the type code.
			sb.Append(PaymentTypeToString(paytype));

			var numberFormatInfo = new System.Globalization.NumberFormatInfo() {
				NumberDecimalSeparator = priceDecimalSeparator,
				NumberGroupSeparator = string.Empty,
			};

			sb.Append(amount.ToString(numberFormatInfo));

			SendMessage(0x35, GetTextBytes(sb.ToString()));

			balance -= amount;
		}

		/// <summary>
		/// Barcode requests are accepted and ignored, so nothing is sent to the device.
		/// </summary>
		public override void PrintBarcode(GeneratedBarcodeType type, string code, bool printText)
		{
		}
	}
}
