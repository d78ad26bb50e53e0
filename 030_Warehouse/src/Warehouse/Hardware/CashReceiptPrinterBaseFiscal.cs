/*
 * Supplies a cash receipt printer driver's defaults for everything beyond the fiscal receipt
 * itself. A driver overrides the commands its device has; the rest keep a default that throws
 * NotSupportedException, so callers must be ready for it. A few defaults lean on other members
 * instead. Titles and key-value lines go out as plain non-fiscal text, aligned fiscal text goes
 * through the one-argument PrintTextFiscal, and operator, partner, location and receipt code
 * settings are silently dropped. Connect configures the connector only when it is not already
 * open, then always runs Initialize.
 */
using System;
using System.Collections.Generic;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Hardware.Drivers
{
	/// <summary>
	/// The rest of a cash receipt printer: non-fiscal receipts (kitchen orders, bills), reports, cash in and out,
	/// the clock, paper and drawer. A command the driver doesn't have throws <see cref="NotSupportedException"/>.
	/// </summary>
	public abstract partial class CashReceiptPrinterBase<T>
	{
		/// <summary>The opening parameters of a fiscal receipt the settings give (e.g. an invoice's flag and number).</summary>
		protected string openFiscalParameters = string.Empty;

		public int NonFiscalTextCharsPerLine { get; set; } = 40;

		public int FiscalTextCharsPerLine { get; set; } = 40;

		/// <summary>A receipt prints its total only, not its lines.</summary>
		public bool PrintTotalOnly { get; set; }

		/// <summary>Sets the connector from the settings (port, address) and the encoding, and opens it.</summary>
		public override void Connect (ConnectParametersCollection parameters)
		{
			// An open connector keeps its earlier port or address; the new settings and encoding
			// apply only after it has been closed.
			if (!Connector.IsConnected) {
				if (Connector is SerialDeviceConnector serial) {
					serial.SetPortName (parameters);
					// Without a baud rate the port keeps its current one, which is 9600 on a new
					// SerialDeviceConnector.
					if (parameters [ConnectParameters.BaudRate] != null)
						serial.SetBaudRate (parameters);
				} else if (Connector is EthernetDeviceConnector ethernet) {
					ethernet.SetNetworkAddress (parameters);
					ethernet.SetNetworkPort (parameters);
					ethernet.AutoDisconnect = false;
				}
				SetEncoding (parameters);
			}
			// IOException and UnauthorizedAccessException are what the serial and network
			// connectors raise when a port or address can't be opened. They are stored in
			// lastErrorState and rethrown as HardwareErrorException; other exceptions pass through
			// as they are.
			try {
				Initialize ();
			} catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException) {
				lastErrorState.SetError (ex.Message);
				throw new HardwareErrorException (lastErrorState, ex);
			}
		}

		public virtual void OpenNonFiscal (bool isKitchenReceipt)
		{
			throw new NotSupportedException ();
		}

		public virtual void CloseNonFiscal ()
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// A driver that only overrides PrintTextNonFiscal still prints titles, as ordinary text.
		/// </summary>
		public virtual void PrintTitleNonFiscal (string title)
		{
			PrintTextNonFiscal (title);
		}

		public virtual void PrintTextNonFiscal (string text)
		{
			throw new NotSupportedException ();
		}

		public virtual void PrintKeyValueNonFiscal (string key, string value, string tag)
		{
			// tag is ignored here; key and value are joined by one space without alignment.
			PrintTextNonFiscal (key + " " + value);
		}

		public virtual void PrintTextFiscal (string text)
		{
			throw new NotSupportedException ();
		}

		public virtual void PrintTextFiscal (string text, DriverBase.TextAlign align)
		{
			// The text is fitted to FiscalTextCharsPerLine first, so overriding the one-argument
			// overload also covers aligned text.
			PrintTextFiscal (DriverBase.GetAlignedString (text, FiscalTextCharsPerLine, align));
		}

		public virtual void AddItemNonFiscal (string code, string name, double quantity, string measureUnit, double unitPrice, double vatPercent, double discountPercent, long discountPriceInfoId, FiscalPrinterTaxGroup taxGroup, string [] modifiers)
		{
			throw new NotSupportedException ();
		}

		public virtual void AddModifiedItemNonFiscal (string code, string name, double oldQuantity, double quantity, string measureUnit, double unitPrice, double vatPercent, double discountPercent, FiscalPrinterTaxGroup taxGroup, string [] modifiers, string [] options)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Setting the operator, and below it the partner, location and receipt code, does nothing
		/// unless a driver overrides it, and never throws.
		/// </summary>
		public virtual void SetOperator (string operatorName)
		{
		}

		public virtual void SetPartner (Partner partner)
		{
		}

		public virtual void SetLocation (string locationName)
		{
		}

		public virtual void SetReceiptCode (string code)
		{
		}

		public virtual void GetPaymentName (BasePaymentType type, out string name)
		{
			// By default the name is the enum member's own name.
			name = type.ToString ();
		}

		public virtual void PrintBarcode (GeneratedBarcodeType type, string code, bool printText)
		{
			throw new NotSupportedException ();
		}

		public virtual void DailyXReport (bool printReport, out string report, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			throw new NotSupportedException ();
		}

		public virtual void DailyZReport (bool printReport, out string report, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			throw new NotSupportedException ();
		}

		public virtual void DetailFMReportByNumbers (int startIndex, int endIndex)
		{
			throw new NotSupportedException ();
		}

		public virtual void ShortFMReportByNumbers (int startIndex, int endIndex)
		{
			throw new NotSupportedException ();
		}

		public virtual void DetailFMReportByDates (DateTime firstDate, DateTime lastDate)
		{
			throw new NotSupportedException ();
		}

		public virtual void ShortFMReportByDates (DateTime firstDate, DateTime lastDate)
		{
			throw new NotSupportedException ();
		}

		public virtual void OperatorsReport ()
		{
			throw new NotSupportedException ();
		}

		/// <summary>Cash in (a positive amount) or out (a negative one).</summary>
		public virtual void RegisterCash (double amount, string paymentNote, string details)
		{
			throw new NotSupportedException ();
		}

		public virtual void SetDateTime (DateTime dateTime)
		{
			throw new NotSupportedException ();
		}

		public virtual void GetDateTime (out DateTime dateTime)
		{
			throw new NotSupportedException ();
		}

		public virtual void PaperFeed (int lines)
		{
			throw new NotSupportedException ();
		}

		public virtual void PaperCut ()
		{
			throw new NotSupportedException ();
		}

		public virtual void CancelFiscalOperation (out bool hasStornedItems)
		{
			throw new NotSupportedException ();
		}

		public virtual void OpenCashDrawer ()
		{
			throw new NotSupportedException ();
		}

		/// <summary>The device's code of a tax group.</summary>
		protected virtual string TaxGroupToString (FiscalPrinterTaxGroup group)
		{
			// The member name, unless a driver maps groups to its own codes.
			return group.ToString ();
		}

		/// <summary>The device's code of a way to pay.</summary>
		protected virtual string PaymentTypeToString (BasePaymentType type)
		{
			// The enum's number as text, so a member with value 2 gives 2.
			return ((int) type).ToString ();
		}
	}
}
