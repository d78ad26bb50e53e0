/*
 * Implements a fiscal printer's command protocol on top of NonFiscalReceiptPrinter. Each operation
 * builds a text argument from StringTable fragments and sends it with a one-byte command code.
 * PackMessage frames outgoing commands, and UnpackMessage splits a reply into receivedArguments
 * and an eight-byte status block, which ParseStatus turns into lastErrorState flags. Methods that
 * read results parse receivedArguments straight after the SendMessage whose reply they need,
 * because the next reply replaces it. The balance field is zeroed by OpenFiscal, raised by
 * AddItem, and lowered by Payment, which finishes the receipt once balance reaches zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace DeviceDrivers
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public abstract partial class FiscalPrinterBase<T>: NonFiscalReceiptPrinter<T> where T: DeviceConnector, new()
	{
#region Configuration

		/// <summary>
		/// Built lazily on first read of SupportedCommands, then reused. Every later read returns
		/// this same list instance, so a subclass that removes entries changes it for all readers.
		/// </summary>
		private List<DeviceCommands> supportedCommands;

		public override List<DeviceCommands> SupportedCommands {
			get {
				if (supportedCommands != null) {
					return supportedCommands;
				}

				supportedCommands = new List<DeviceCommands>() {
					DeviceCommands.OpenPortConnection,

					DeviceCommands.PrintSpecialLine,
					DeviceCommands.SetTextAttributes,
					DeviceCommands.PrintLineItem,
					DeviceCommands.OpenFiscal,
					DeviceCommands.Payment,
					DeviceCommands.CancelFiscal,
					DeviceCommands.DailyZReport,
					DeviceCommands.DailyXReport,
					DeviceCommands.AddItem,
					DeviceCommands.AddDepartment,
					DeviceCommands.PrintLogo,
					DeviceCommands.ControlPanel,
					DeviceCommands.CloseFiscal,
					DeviceCommands.CancelFiscalOperation,
					DeviceCommands.PrintReport,
					DeviceCommands.PrintFreeText,
					DeviceCommands.PrintFiscalFreeText,
					DeviceCommands.StornoFiscal,
					DeviceCommands.Discount,
					DeviceCommands.Surcharge,
					DeviceCommands.StornoDiscount,
					DeviceCommands.StornoSurcharge,
					DeviceCommands.PrintBarcode,
					DeviceCommands.DisplayBarcode,

					DeviceCommands.PaperCut,
					DeviceCommands.SetDateTime,
					DeviceCommands.GetDateTime,
					DeviceCommands.GetDiagnosticInfo,

					DeviceCommands.GetStatus,
					DeviceCommands.Reboot,
					DeviceCommands.Test,
					DeviceCommands.PaperFeed,
					DeviceCommands.RegisterCash,
				};

				return supportedCommands;
			}
		}

		/// <summary>
		/// Stores the header, footer and details texts and the non-fiscal line width before
		/// base.Connect runs. The casts throw if a parameter is missing or has another type.
		/// </summary>
		public override void Connect(ConnectParametersCollection connectParameters)
		{
			header = (string)connectParameters[ConnectParameters.Header];
			footer = (string)connectParameters[ConnectParameters.Footer];

			detailsText = (string)connectParameters[ConnectParameters.Details];

			NonFiscalTextCharsPerLine = (int)connectParameters[ConnectParameters.TextCharsPerLine];

			base.Connect(connectParameters);
		}

		/// <summary>
		/// Formats the date with the StringTable pattern and sends it as the argument of command
		/// 0x3D.
		/// </summary>
		public override void SetDateTime(DateTime now)
		{
			SendMessage(0x3D, GetTextBytes(now.ToString(StringTable.StringEntry284())));
		}

		/// <summary>
		/// Sends command 0x30 with the operator password between fixed fields. It then zeroes
		/// balance so that Payment can tell when the new receipt is fully paid.
		/// </summary>
		public override void OpenFiscal()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(StringTable.StringEntry120());
			sb.Append(StringTable.StringEntry247());
			sb.Append(operatorPassword);
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry120());
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry247());

			SendMessage(0x30, GetTextBytes(sb.ToString()));

			balance = 0;
		}

		/// <summary>
		/// Runs the base report first, then sends this printer's own command sequence for the Z
		/// report.
		/// </summary>
		public override void DailyZReport(bool printReport, out string XMLReport, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			base.DailyZReport(printReport, out XMLReport, out taxGroupsAmounts);
			SendCommandSequence(StringTable.StringEntry285());
		}

		public override void DailyXReport(bool printReport, out string XMLReport, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			base.DailyXReport(printReport, out XMLReport, out taxGroupsAmounts);
			SendCommandSequence(StringTable.StringEntry286());
		}

		/// <summary>
		/// When the discount has more than two significant digits by Number's count, the discount
		/// is folded into the price and the item is sent as quantity 1 with no discount. For
		/// example, price 10, quantity 3 and discount 12.5 become price 30 + Currency.Round(3.75)
		/// with quantity 1. Everything after that is clamped before it is formatted, and
		/// IncrementBalance receives the clamped values, so the balance tracks what the printer was
		/// actually sent.
		/// </summary>
		public override void AddItem(string code, string name, double quantity, string department, double price, double taxGroupVAT, double discount, FiscalPrinterTaxGroup taxGroup)
		{
			if (Number.GetNumberOfSignificantDigits(discount) > 2) {
				price *= quantity; // This is needed because we have to provide item's price directly with multiplied quantity that we set
				price += Currency.Round(price * discount / 100, PriceType.Currency);
				discount = 0;
				quantity = 1;
			}

			// Strips control characters and cuts the name to itemNameCharsPerLine, so the name
			// cannot break the field layout.
			name = Str.FilterControlCharacters(name);
			name = Str.Trim(name, itemNameCharsPerLine, false);

			StringBuilder sb = new StringBuilder(name);

			sb.Append(StringTable.StringEntry247());
			sb.Append(TaxGroupToString(taxGroup));
			
			var numberFormatInfo = new System.Globalization.NumberFormatInfo() {
				NumberDecimalSeparator = priceDecimalSeparator,
				NumberGroupSeparator = string.Empty,
			};
			
			// Rounds the price to two decimals, half away from zero, so 2.345 becomes 2.35. It is
			// then capped at maxItemPrice.
			price = Math.Round(price, 2, MidpointRounding.AwayFromZero);
			price = Math.Min(price, maxItemPrice); // Max price
			
			sb.Append(StringTable.StringEntry247());
			sb.Append(price.ToString(StringTable.StringEntry248(), numberFormatInfo));
			
			// Rounds the quantity to three decimals, caps it at maxItemQuantity, and floors it at
			// 0. For example, 1.23456 becomes 1.235, and -2 becomes 0.
			quantity = Math.Round(quantity, 3, MidpointRounding.AwayFromZero);
			quantity = Math.Min(quantity, maxItemQuantity); // Max Quantity
			quantity = Math.Max(quantity, 0);
			
			numberFormatInfo.NumberDecimalSeparator =  quantityDecimalSeparator;
			sb.Append(StringTable.StringEntry247());
			sb.Append(quantity.ToString(StringTable.StringEntry249(), numberFormatInfo));
			
			// Limits the discount percentage to the range -99.99 to 99.99. A nonzero value is sent
			// with a sign marker and its absolute value; zero sends a fixed empty-discount field
			// instead.
			discount = Math.Round(discount, 2, MidpointRounding.AwayFromZero);
			discount = Math.Min(discount, 99.99); // Max percent
			discount = Math.Max(discount, -99.99); // Min percent

			if (!Number.IsZero(discount)) {
				numberFormatInfo.NumberDecimalSeparator = priceDecimalSeparator;
				sb.AppendFormat(StringTable.StringEntry250(), discount > 0 ? StringTable.StringEntry120() : StringTable.StringEntry203(), Math.Abs(discount).ToString(StringTable.StringEntry248(), numberFormatInfo));
			} else {
				sb.Append(StringTable.StringEntry251());
			}

			sb.Append(StringTable.StringEntry254());
			
			IncrementBalance(quantity, price, discount);
			SendMessage(0x31, GetTextBytes(sb.ToString()));
		}

		/// <summary>
		/// Maps groups A to D to their device codes. Any other group falls back to the same code as
		/// B.
		/// </summary>
		protected override string TaxGroupToString(FiscalPrinterTaxGroup group)
		{
			switch (group) {
				case FiscalPrinterTaxGroup.A:
					return StringTable.StringEntry120();
				case FiscalPrinterTaxGroup.B:
					return StringTable.StringEntry203();
				case FiscalPrinterTaxGroup.C:
					return StringTable.StringEntry204();
				case FiscalPrinterTaxGroup.D:
					return StringTable.StringEntry4();
				default:
					return StringTable.StringEntry203();
			}
		}

		/// <summary>
		/// Closes through the base first, then sends this printer's closing command sequence.
		/// </summary>
		public override void CloseFiscal()
		{
			base.CloseFiscal();
			SendCommandSequence(StringTable.StringEntry287());
		}

		/// <summary>
		/// Sends command 0x35 with the payment type code, a tab, the amount and a tab, encoded with
		/// defaultEnc. When balance comes within 0.000001 of zero after subtracting the amount, a
		/// follow-up sequence is sent, but only for Cash or Card. Other payment types, and
		/// underpayments, send nothing more.
		/// </summary>
		public override void Payment(double amount, BasePaymentType paytype, string option, string code = "", double exchangeRate = 0)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(PaymentTypeToString(paytype));
			var numberFormatInfo = new System.Globalization.NumberFormatInfo() {
				NumberDecimalSeparator = priceDecimalSeparator,
				NumberGroupSeparator = string.Empty,
			};

			sb.Append('\t');
			sb.Append(amount.ToString(StringTable.StringEntry248(), numberFormatInfo));
			sb.Append('\t');

			SendMessage(0x35, defaultEnc.GetBytes(sb.ToString()));

			balance -= amount;

			if (Math.Abs(balance) < .000001) {
				switch (paytype) {
					case BasePaymentType.Cash:
						SendCommandSequence(StringTable.StringEntry245());
						break;
					case BasePaymentType.Card:
						SendCommandSequence(StringTable.StringEntry288());
						break;
				}
			}
		}

		/// <summary>
		/// Coupon and Advance share one code. Cash and every unlisted type use the default code.
		/// </summary>
		protected override string PaymentTypeToString(BasePaymentType type)
		{
			switch (type) {
				case BasePaymentType.Card:
					return StringTable.StringEntry120();
				case BasePaymentType.BankTransfer:
					return StringTable.StringEntry203();
				case BasePaymentType.Coupon:
				case BasePaymentType.Advance:
					return StringTable.StringEntry204();
				default:
					return StringTable.StringEntry197();
			}
		}

		/// <summary>
		/// Sends 0x3C and always reports that no items were storned. If the reply leaves the flag
		/// that ParseStatus sets from bit 0x20 of status byte 2, the receipt is closed with
		/// CloseFiscal.
		/// </summary>
		public override void CancelFiscalOperation(out bool hasStornedItems)
		{
			SendMessage(0x3C);
			hasStornedItems = false;

			if (lastErrorState.Check(StringTable.StringEntry179())) {
				CloseFiscal();
			}
		}

		/// <summary>
		/// Aligns the text to FiscalTextCharsPerLine and appends the field separator before sending
		/// command 0x36.
		/// </summary>
		public override void PrintTextFiscal(string text, DriverBase.TextAlign align)
		{
			text = DriverBase.GetAlignedString(text, FiscalTextCharsPerLine, align);

			// This printer will not accept empty lines, so send a SPACE
			if (string.IsNullOrEmpty(text)) {
				text = StringTable.StringEntry127();
			}

			text += StringTable.StringEntry247();

			SendMessage(0x36, GetTextBytes(text));
		}

		public override void GetStatus()
		{
			SendMessage(0x4A); // 0x4A - Get status 2
		}

		/// <summary>
		/// Clamps the count to 1..99, so 0 becomes 1 and 150 becomes 99. It then sends the count
		/// followed by byte 9 as the arguments of 0x2C.
		/// </summary>
		public override void PaperFeed(int lines)
		{
			lines = Math.Min(lines, 99);
			lines = Math.Max(lines, 1);
			SendMessage(0x2C, (byte)lines, 9);
		}

		public override void PaperCut()
		{
			SendMessage((byte)(0x2E));
		}

		/// <summary>
		/// Reads the second non-empty tab-separated field of the 0x3E reply, cuts it to the length
		/// of the format, and parses it. A parse failure leaves dateTime as default(DateTime). A
		/// reply with fewer than two fields, or a field shorter than the format, throws.
		/// </summary>
		public override void GetDateTime(out DateTime dateTime)
		{
			SendMessage(0x3E); // 0x3E - Date and time
			DateTime.TryParseExact(defaultEnc.GetString(receivedArguments).Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)[1].Substring(0, StringTable.StringEntry289().Length), StringTable.StringEntry289(), null, System.Globalization.DateTimeStyles.None, out dateTime);
		}

		public override void DetailFMReportByNumbers(int startIndex, int endIndex)
		{
			SendFMReportByNumbers(StringTable.StringEntry120(), startIndex, endIndex);
		}

		public override void ShortFMReportByNumbers(int startIndex, int endIndex)
		{
			SendFMReportByNumbers(StringTable.StringEntry197(), startIndex, endIndex);
		}

		/// <summary>
		/// Forces both numbers to at least 1 and puts them in ascending order. For example, (5, 0)
		/// becomes the range 1..5. The action code and the two numbers are sent tab-separated with
		/// command 0x5F.
		/// </summary>
		void SendFMReportByNumbers(string action, int startZ, int endZ)
		{
			startZ = Math.Max(startZ, 1);
			endZ = Math.Max(endZ, 1);

			int smaller = Math.Min(endZ, startZ);
			int bigger = Math.Max(endZ, startZ);

			var numberFormatInfo = new System.Globalization.NumberFormatInfo() {
				NumberDecimalSeparator = StringTable.StringEntry293(),
				NumberGroupSeparator = string.Empty,
			};

			SendMessage(0x5F, GetTextBytes(action + StringTable.StringEntry247() + smaller.ToString(numberFormatInfo) + StringTable.StringEntry247() + bigger.ToString(numberFormatInfo) + StringTable.StringEntry247()));
		}

		/// <summary>
		/// The detailed and short reports by date both use command 0x5E and differ only in the
		/// leading StringTable prefix.
		/// </summary>
		public override void DetailFMReportByDates(DateTime firstDate, DateTime lastDate)
		{
			SendMessage(0x5E, GetTextBytes(StringTable.StringEntry294() + firstDate.ToString(StringTable.StringEntry295()) + StringTable.StringEntry247() + lastDate.ToString(StringTable.StringEntry295())));
		}

		public override void ShortFMReportByDates(DateTime firstDate, DateTime lastDate)
		{
			SendMessage(0x5E, GetTextBytes(StringTable.StringEntry296() + firstDate.ToString(StringTable.StringEntry295()) + StringTable.StringEntry247() + lastDate.ToString(StringTable.StringEntry295())));
		}

		/// <summary>
		/// Clamps the amount to ±9,999,999.99. A positive amount selects one prefix, while zero and
		/// negative amounts select the other. Only the absolute value is sent, so -250 goes out as
		/// 250 with the second prefix.
		/// </summary>
		public override void RegisterCash(double amount, string paycode, string details)
		{
			amount = Math.Min(9.99999999E+6, amount);
			amount = Math.Max(-9.99999999E+6, amount);

			StringBuilder sb = new StringBuilder();

			sb.Append(amount > 0 ? StringTable.StringEntry197() : StringTable.StringEntry120());
			sb.Append(StringTable.StringEntry247());

			var numberFormatInfo = new System.Globalization.NumberFormatInfo() {
				NumberDecimalSeparator = StringTable.StringEntry293(),
				NumberGroupSeparator = string.Empty,
			};

			// NOTE: This is a double format, not integer
			sb.Append(Math.Abs(amount).ToString(StringTable.StringEntry248(), numberFormatInfo));

			sb.Append(StringTable.StringEntry247());

			SendMessage(0x46, GetTextBytes(sb.ToString()));
		}

		/// <summary>
		/// Appends the separator, then removes every occurrence of StringTable entry 206 from the
		/// whole line before sending command 0x2A.
		/// </summary>
		public override void PrintTextNonFiscal(string text)
		{
			text = DriverBase.GetAlignedString(text, NonFiscalTextCharsPerLine);

			// This printer will not accept empty lines, so send a SPACE
			if (string.IsNullOrEmpty(text)) {
				text = StringTable.StringEntry127();
			}

			text += StringTable.StringEntry247();

			text = text.Replace(StringTable.StringEntry206(), string.Empty);

			SendMessage(0x2A, GetTextBytes(text));
		}

		/// <summary>
		/// Frame layout: 0x01, a four-digit length, the sequence byte, two 0x30 bytes, a two-digit
		/// command, the arguments, 0x05, a four-digit checksum, and 0x03. Each digit is a 4-bit
		/// nibble plus 0x30. The length is args plus the ten fixed bytes from the length field
		/// through 0x05, plus 32. With no arguments it is 42 (0x2A), sent as 30 30 32 3A.
		/// </summary>
		protected override byte[] PackMessage(byte command, byte[] args)
		{
			List<byte> buffer = new List<byte>();
			int len = (args != null) ? args.Length : 0;
			buffer.Add(0x01);

			int valueToEncode = (len + 10 + 32);

			buffer.Add((byte)(((valueToEncode >> 12) & 0x0F) + 0x30));
			buffer.Add((byte)(((valueToEncode >> 8) & 0x0F) + 0x30));
			buffer.Add((byte)(((valueToEncode >> 4) & 0x0F) + 0x30));
			buffer.Add((byte)((valueToEncode & 0x0F) + 0x30));

			buffer.Add((byte)frameSeqNumber);
			buffer.Add(0x30);
			buffer.Add(0x30);

			buffer.Add((byte)(((command >> 4) & 0x0F) + 0x30));
			buffer.Add((byte)((command & 0x0F) + 0x30));

			if (args != null) {
				buffer.AddRange(args);
			}

			buffer.Add(0x05);

			// The checksum sums every byte after the leading 0x01, up to and including 0x05. It
			// must be computed before the checksum bytes are appended. Only its low 16 bits reach
			// the frame.
			int value = 0;

			for (int i = 1; i < buffer.Count; i++) {
				value = value + (byte)buffer[i];
			}

			buffer.Add((byte)(((value >> 12) & 0x0F) + 0x30));
			buffer.Add((byte)(((value >> 8) & 0x0F) + 0x30));
			buffer.Add((byte)(((value >> 4) & 0x0F) + 0x30));
			buffer.Add((byte)((value & 0x0F) + 0x30));

			buffer.Add(0x03);

			return buffer.ToArray();
		}

		/// <summary>
		/// Rejects null input, frames shorter than 10 bytes, and frames that do not start with
		/// 0x01. The command is read as four nibble digits at indexes 6 to 9. From index 10 up to
		/// the first 0x05, or to the end if there is none, bytes before the first 0x04 become
		/// receivedArguments, and bytes after it become the status block, including any later 0x04.
		/// </summary>
		protected override void UnpackMessage(byte[] value)
		{
			if (value == null) {
				throw new ArgumentNullException(StringTable.StringEntry297());
			}

			if (value.Length < 10) {
				throw new InvalidDataException();
			}

			if (value[0] != 0x01) {
				throw new InvalidDataException();
			}

			int receivedCode;
			receivedCode = (value[6] - 0x30) << 12;
			receivedCode += (value[7] - 0x30) << 8;
			receivedCode += (value[8] - 0x30) << 4;
			receivedCode += value[9] - 0x30;
			receivedCommand = receivedCode;

			List<byte> data = new List<byte>();
			List<byte> status = new List<byte>();
			bool writeStatus = false;

			for (int i = 10; i < value.Length; i++) {
				if (value[i] == (byte)0x05) {
					break;
				}

				if (value[i] == (byte)0x04 && !writeStatus) {
					writeStatus = true;
				} else if (writeStatus) {
					status.Add(value[i]);
				} else {
					data.Add(value[i]);
				}
			}

			receivedArguments = data.ToArray();
			ParseStatus(status.ToArray());
		}

		/// <summary>
		/// Clears lastErrorState first, so no flag survives from an earlier reply. A status block
		/// that is not exactly 8 bytes long yields only a warning. Most flags are raised when their
		/// bit is set. Bit 0x40 of byte 0 and bit 0x02 of byte 2 work the other way: they raise a
		/// flag when clear. Bytes 3 and 7 are not examined. Byte 6 always sets exactly one of two
		/// information entries.
		/// </summary>
		protected override void ParseStatus(byte[] status)
		{
			lastErrorState.Clear();
			if (status == null || status.Length != 8) {
				lastErrorState.SetWarning(StringTable.StringEntry18());
				return;
			}

			byte statusByte = status[0];
			if ((statusByte & (byte)0x01) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry167());
			}

			if ((statusByte & (byte)0x02) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry168());
			}

			if ((statusByte & (byte)0x10) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry170());
			}

			if ((statusByte & (byte)0x20) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry171());
			}

			if ((statusByte & (byte)0x40) == 0) {
				lastErrorState.SetError(StringTable.StringEntry194());
			}

			statusByte = status[1];
			if ((statusByte & (byte)0x01) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry20());
			}

			if ((statusByte & (byte)0x02) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry172());
			}

			statusByte = status[2];
			if ((statusByte & (byte)0x01) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry16());
			}

			if ((statusByte & (byte)0x02) == 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry175());
			}

			if ((statusByte & (byte)0x04) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry176());
			}

			if ((statusByte & (byte)0x08) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry177());
			}

			if ((statusByte & (byte)0x10) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry178());
			}

			if ((statusByte & (byte)0x20) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry179());
			}

			statusByte = status[4];
			if ((statusByte & (byte)0x01) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry184());
			}

			if ((statusByte & (byte)0x02) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry191());
			}

			if ((statusByte & (byte)0x04) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry192());
			}

			if ((statusByte & (byte)0x08) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry185());
			}

			if ((statusByte & (byte)0x10) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry186());
			}

			if ((statusByte & (byte)0x20) != 0x00) {
				lastErrorState.SetError(StringTable.StringEntry187());
			}

			statusByte = status[5];
			if ((statusByte & (byte)0x02) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry189());
			}

			if ((statusByte & (byte)0x08) != 0x00) {
				lastErrorState.SetInformation(StringTable.StringEntry190());
			}

			statusByte = status[6];
			lastErrorState.SetInformation((statusByte & (byte)0x80) != 0x00 ? StringTable.StringEntry299() : StringTable.StringEntry298());
		}

		/// <summary>
		/// Queries command 0xFF with entry 300 and two fixed fields. It returns true when the
		/// second tab-separated field of the reply equals entry 120. Empty fields are kept here, so
		/// the index counts them.
		/// </summary>
		protected virtual bool CheckOperatorMode()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(StringTable.StringEntry300());
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry17());
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry17());
			sb.Append(StringTable.StringEntry247());
			SendMessage(0xFF, GetTextBytes(sb.ToString()));
			return defaultEnc.GetString(receivedArguments).Split('\t')[1] == StringTable.StringEntry120();
		}

		/// <summary>
		/// Reads one time from the 0xFF query and a second from 0x3E. Each reply must be parsed
		/// before the next SendMessage replaces receivedArguments, so the two queries cannot be
		/// reordered with their parsing.
		/// </summary>
		protected virtual bool CheckClockValid()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(StringTable.StringEntry301());
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry17());
			sb.Append(StringTable.StringEntry247());
			sb.Append(StringTable.StringEntry17());
			sb.Append(StringTable.StringEntry247());

			SendMessage(0xFF, GetTextBytes(sb.ToString()));

			DateTime theDevice;
			DateTime.TryParseExact(defaultEnc.GetString(receivedArguments).Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)[1].Substring(0, StringTable.StringEntry289().Length), StringTable.StringEntry289(), null, System.Globalization.DateTimeStyles.None, out theDevice);

			SendMessage(0x3E);
			DateTime theSystem;
			DateTime.TryParseExact(defaultEnc.GetString(receivedArguments).Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)[1].Substring(0, StringTable.StringEntry289().Length), StringTable.StringEntry289(), null, System.Globalization.DateTimeStyles.None, out theSystem);
			// Only whole hours of the difference are compared, so differences under an hour
			// count as zero and pass.
			return (int)theSystem.Subtract(theDevice).TotalHours >= 0;
		}

		/// <summary>
		/// Delegates unchanged to the base implementation.
		/// </summary>
		public override void PrintBarcode(GeneratedBarcodeType type, string code, bool printText)
		{
			base.PrintBarcode(type, code, printText);
		}
#endregion
	}
}
