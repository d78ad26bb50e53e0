using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Data;

namespace Warehouse.Hardware.Drivers
{
	/// <summary>
	/// A fiscal printer speaking framed commands with sequence numbers: the host sends
	/// 01 LEN SEQ CMD data 05 BCC 03 (LEN = 0x20 + the bytes from LEN to 05, BCC the sum of those bytes as four
	/// nibbles + 0x30); the printer answers SYN (16) while it works, NAK (15) to a frame it could not read (the
	/// host sends it again, same sequence number), or 01 LEN SEQ CMD data 04 status 05 BCC 03. A reply of another
	/// sequence number, or of a wrong checksum, is no answer to this frame. Drivers of other framings override
	/// <see cref="PackMessage"/> and <see cref="UnpackMessage"/>. The commands here are those of the base protocol.
	/// </summary>
	public abstract class ICLPrinterBase<T> : CashReceiptPrinterBase<T> where T : DeviceConnector, new ()
	{
		public const byte SYN = 0x16;
		public const byte NAK = 0x15;
		public const byte PRE = 0x01;
		public const byte SEP = 0x04;
		public const byte PST = 0x05;
		public const byte EOT = 0x03;

		/// <summary>The sequence number of the next frame, 0x20 to 0x7F.</summary>
		protected int frameSeqNumber = 0x20;
		protected int receivedCommand;
		protected byte [] receivedArguments = new byte [0];
		/// <summary>What separates the arguments of a command.</summary>
		protected string MARKER_DATA_SEPARATOR = ",";
		protected string operatorPassword = string.Empty;
		protected double balance;
		protected int itemNameCharsPerLine = 36;
		protected string priceDecimalSeparator = ".";
		protected string quantityDecimalSeparator = ".";
		protected double maxItemPrice = 9999999.99;
		protected double maxItemQuantity = 999999.999;
		protected int graphicalLogoWidth;
		protected int graphicalLogoHeight;

		/// <summary>The type of the operation a receipt is printed for.</summary>
		protected OperationType OperationType { get; set; } = OperationType.Sale;

		/// <summary>The operator's password of the settings.</summary>
		protected void SetPassword (ConnectParametersCollection parameters)
		{
			operatorPassword = Convert.ToString (parameters [ConnectParameters.OperatorPassword] ?? parameters [ConnectParameters.Password]) ?? string.Empty;
		}

		protected void SendMessage (byte command)
		{
			SendMessage (command, new byte [0]);
		}

		/// <summary>
		/// Sends the command and reads the answer into <see cref="receivedCommand"/>, <see cref="receivedArguments"/>
		/// and the error state; a NAK or no answer sends the frame again, up to the connector's tries; errors the
		/// printer reports throw a <see cref="HardwareErrorException"/>.
		/// </summary>
		protected virtual void SendMessage (byte command, params byte [] args)
		{
			lock (syncRoot) {
				byte [] frame = PackMessage (command, args);
				for (int attempt = 0; attempt < Math.Max (1, Connector.MaxSendRetries); attempt++) {
					if (!Connector.IsConnected)
						Connector.Connect ();
					DriverBase.LogDriverPortMonitorData (frame);
					Connector.SendMessage (frame);
					byte [] reply = ReceiveReply ();
					if (reply == null) {
						Thread.Sleep (Connector.SendRetryWait);
						continue;
					}
					DriverBase.LogDriverPortMonitorData (reply, false);
					UnpackMessage (reply);
					lastErrorState.Command = command.ToString (CultureInfo.InvariantCulture);
					frameSeqNumber = frameSeqNumber >= 0x7F ? 0x20 : frameSeqNumber + 1;
					if (lastErrorState.Errors.Count > 0)
						throw new HardwareErrorException (lastErrorState, command);
					return;
				}
			}
			lastErrorState.Clear ();
			lastErrorState.SetError (Translator.GetString ("The device did not answer."));
			throw new HardwareErrorException (lastErrorState, new CommandNotAcknowledgedException (lastErrorState.ToString ()));
		}

		/// <summary>The reply to the frame just sent; null after a NAK, a bad reply or no reply.</summary>
		private byte [] ReceiveReply ()
		{
			List<byte> reply = new List<byte> ();
			int timeouts = 0;
			while (timeouts < Connector.MaxReceiveRetries) {
				byte b;
				try {
					b = Connector.ReceiveByte ();
				} catch (TimeoutException) {
					timeouts++;
					continue;
				}
				timeouts = 0;
				if (reply.Count == 0) {
					if (b == NAK)
						return null;
					if (b == PRE)
						reply.Add (b);
					// SYN: the printer is working, wait on
					continue;
				}
				reply.Add (b);
				if (b != EOT)
					continue;
				byte [] message = reply.ToArray ();
				if (IsAnswer (message))
					return message;
				reply.Clear ();
				if (!ChecksumIsRight (message))
					return null;
			}
			return null;
		}

		/// <summary>The checksum is right and the sequence number is the frame's.</summary>
		private bool IsAnswer (byte [] message)
		{
			if (!ChecksumIsRight (message))
				return false;
			int post = Array.IndexOf (message, PST);
			// The length field is one byte (0x20 + bytes to 05) or four nibbles; the sequence number follows it.
			int seqIndex = message [1] - 0x20 == post ? 2 : 5;
			return message.Length > seqIndex && message [seqIndex] == frameSeqNumber;
		}

		private static bool ChecksumIsRight (byte [] message)
		{
			int post = Array.LastIndexOf (message, PST);
			if (post < 1 || message.Length != post + 6)
				return false;
			int sum = 0;
			for (int i = 1; i <= post; i++)
				sum += message [i];
			for (int i = 0; i < 4; i++)
				if (message [post + 1 + i] != ((sum >> (12 - 4 * i)) & 0x0F) + 0x30)
					return false;
			return true;
		}

		/// <summary>01 LEN SEQ CMD args 05 BCC(4) 03.</summary>
		protected virtual byte [] PackMessage (byte command, byte [] args)
		{
			List<byte> frame = new List<byte> { PRE, (byte) (0x20 + 4 + (args?.Length ?? 0)), (byte) frameSeqNumber, command };
			if (args != null)
				frame.AddRange (args);
			frame.Add (PST);
			int sum = frame.Skip (1).Sum (b => b);
			for (int i = 0; i < 4; i++)
				frame.Add ((byte) (((sum >> (12 - 4 * i)) & 0x0F) + 0x30));
			frame.Add (EOT);
			return frame.ToArray ();
		}

		/// <summary>Reads 01 LEN SEQ CMD data 04 status 05 BCC 03.</summary>
		protected virtual void UnpackMessage (byte [] value)
		{
			if (value == null || value.Length < 10 || value [0] != PRE)
				throw new InvalidDataException ();
			receivedCommand = value [3];
			int separator = Array.IndexOf (value, SEP, 4);
			int post = Array.LastIndexOf (value, PST);
			if (separator < 0 || post < separator)
				throw new InvalidDataException ();
			receivedArguments = value.Skip (4).Take (separator - 4).ToArray ();
			ParseStatus (value.Skip (separator + 1).Take (post - separator - 1).ToArray ());
		}

		/// <summary>The six status bytes: errors in bytes 0, 1 and 4, the receipt's state in byte 2, the memory's in 4 and 5.</summary>
		protected virtual void ParseStatus (byte [] status)
		{
			lastErrorState.Clear ();
			if (status == null || status.Length < 6) {
				lastErrorState.SetWarning (Translator.GetString ("The device's status could not be read."));
				return;
			}
			if ((status [0] & 0x01) != 0)
				lastErrorState.SetError (Translator.GetString ("Syntax error."));
			if ((status [0] & 0x02) != 0)
				lastErrorState.SetError (Translator.GetString ("Invalid command."));
			if ((status [0] & 0x20) != 0)
				lastErrorState.SetError (Translator.GetString ("General error."));
			if ((status [1] & 0x01) != 0)
				lastErrorState.SetError (Translator.GetString ("Overflow."));
			if ((status [1] & 0x02) != 0)
				lastErrorState.SetError (Translator.GetString ("Command not allowed."));
			if ((status [2] & 0x01) != 0)
				lastErrorState.SetError (Translator.GetString ("Out of paper."));
			if ((status [4] & 0x10) != 0)
				lastErrorState.SetError (Translator.GetString ("The fiscal memory is full."));
			if ((status [4] & 0x01) != 0)
				lastErrorState.SetError (Translator.GetString ("Fiscal memory write error."));
		}

		/// <summary>Adds the line's amount (the discount a percentage of it) to the receipt's balance.</summary>
		protected void IncrementBalance (double quantity, double price, double discount)
		{
			balance += Math.Round (quantity * price * (1 + discount / 100), 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>Pays what is left of the receipt in cash.</summary>
		protected void Payment ()
		{
			Payment (Math.Max (0, balance), BasePaymentType.Cash, string.Empty);
		}

		private static string Invariant (double value, string format) => value.ToString (format, CultureInfo.InvariantCulture);

		public override void GetStatus ()
		{
			SendMessage (74, GetTextBytes ("W"));
		}

		/// <summary>The models a driver of this base knows; a driver names its own.</summary>
		public override DeviceInfo [] GetSupportedDevices ()
		{
			return new DeviceInfo [0];
		}

		public override void OpenFiscal ()
		{
			OpenFiscal (1, 1, false);
		}

		/// <summary>Opens a fiscal receipt of the operator, at the till (a receipt to annul when <paramref name="annul"/>).</summary>
		protected virtual void OpenFiscal (int operatorNumber, int till, bool annul)
		{
			SendMessage (48, GetTextBytes (operatorNumber.ToString (CultureInfo.InvariantCulture) + MARKER_DATA_SEPARATOR + operatorPassword +
				MARKER_DATA_SEPARATOR + till.ToString (CultureInfo.InvariantCulture) + (annul ? MARKER_DATA_SEPARATOR + "A" : string.Empty)));
			balance = 0;
		}

		public override void AddItem (string code, string name, double qty, string unitCode, double price, double sumWithoutTax, double tax, FiscalPrinterTaxGroup taxGroup)
		{
			SendMessage (49, GetTextBytes (name + "\t" + TaxGroupToString (taxGroup) + Invariant (price, "0.00") + "*" + Invariant (qty, "0.###")));
			IncrementBalance (qty, price, 0);
		}

		public override void Payment (double amount, BasePaymentType type, string changeRcp, string txnResponseCode = "", double tipAmount = 0)
		{
			SendMessage (53, GetTextBytes ("\t" + PaymentTypeToString (type) + Invariant (amount, "0.00")));
			balance -= amount;
		}

		public override void CloseFiscal ()
		{
			SendMessage (56);
		}

		public override void PrintTextFiscal (string text)
		{
			SendMessage (54, GetTextBytes (text));
		}

		public override void OpenNonFiscal (bool isKitchenReceipt)
		{
			SendMessage (38);
		}

		public override void CloseNonFiscal ()
		{
			SendMessage (39);
		}

		public override void PrintTextNonFiscal (string text)
		{
			SendMessage (42, GetTextBytes (text));
		}

		public override void PaperFeed (int lines)
		{
			SendMessage (44, GetTextBytes (lines.ToString (CultureInfo.InvariantCulture)));
		}

		public override void PaperCut ()
		{
			SendMessage (46);
		}

		public override void OpenCashDrawer ()
		{
			SendMessage (106);
		}

		public override void CancelFiscalOperation (out bool hasStornedItems)
		{
			SendMessage (60);
			hasStornedItems = false;
		}

		public override void DailyXReport (bool printReport, out string report, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			DailyReport (printReport ? "2" : "3", out report, out taxGroupsAmounts);
		}

		public override void DailyZReport (bool printReport, out string report, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			DailyReport (printReport ? "0" : "1", out report, out taxGroupsAmounts);
		}

		/// <summary>Command 69 answers the report's number, then the turnover of groups A, B, C, D, comma separated.</summary>
		private void DailyReport (string option, out string report, out Dictionary<FiscalPrinterTaxGroup, double> taxGroupsAmounts)
		{
			SendMessage (69, GetTextBytes (option));
			string [] fields = defaultEnc.GetString (receivedArguments).Split (',', '\t');
			report = fields [0];
			taxGroupsAmounts = new Dictionary<FiscalPrinterTaxGroup, double> ();
			for (int i = 1; i < fields.Length && i <= 4; i++)
				if (double.TryParse (fields [i], NumberStyles.Float, CultureInfo.InvariantCulture, out double amount))
					taxGroupsAmounts [(FiscalPrinterTaxGroup) (i - 1)] = amount;
		}

		public override void SetDateTime (DateTime dateTime)
		{
			SendMessage (61, GetTextBytes (dateTime.ToString ("dd-MM-yy HH:mm:ss", CultureInfo.InvariantCulture)));
		}

		public override void GetDateTime (out DateTime dateTime)
		{
			SendMessage (62);
			DateTime.TryParseExact (defaultEnc.GetString (receivedArguments).Trim (), "dd-MM-yy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
		}

		public override void RegisterCash (double amount, string paymentNote, string details)
		{
			SendMessage (70, GetTextBytes (Invariant (amount, "0.00")));
		}

		public virtual void SetDoubleSize (bool doubleHeight, bool doubleWidth)
		{
		}
	}
}
