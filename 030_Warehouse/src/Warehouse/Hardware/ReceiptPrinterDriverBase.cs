using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;
using Warehouse.Hardware;

namespace Warehouse.Business.Devices
{
	/// <summary>The receipt a receipt printer is printing: its printer commands, title and lines.</summary>
	public partial class ReceiptPrinter
	{
		public ReceiptPrinter (bool isFiscal)
		{
			IsFiscal = isFiscal;
		}

		public bool IsFiscal { get; set; }

		public bool IsKitchenReceipt { get; set; }

		/// <summary>The printer's commands (as text in the printer's encoding): the logo, a beep, the cut.</summary>
		public string CmdLogo { get; set; } = string.Empty;

		public string CmdBeep { get; set; } = string.Empty;

		public string CmdPaperCut { get; set; } = string.Empty;
	}

	/// <summary>
	/// A receipt printer (ESC/POS) on a connector of type T, printing as the receipt goes: the logo and the
	/// header when it is opened, the title in double size, the lines, and on close the footer, a beep, the
	/// lines fed and the cut.
	/// </summary>
	public abstract class ReceiptPrinterDriverBase<T> : ConnectorDriverBase<T>, IKitchenPrinterController where T : DeviceConnector, new ()
	{
		protected ReceiptPrinter receiptDocument = new ReceiptPrinter (false);
		protected int linesBeforePaperCut = 4;
		private bool doubleWidth;
		private string [] header = new string [0];
		private string [] footer = new string [0];
		private bool logo = true;
		private bool beep = true;

		public int TextCharsPerLine { get; set; } = 48;

		/// <summary>A line of free text printed alone is its receipt's title, in double width: half the line (026's receipt exporter aligns its lines to it).</summary>
		int IKitchenPrinterController.TextCharsPerLine => TextCharsPerLine / 2;

		public override SerializableDictionary<string, object> GetAttributes ()
		{
			SerializableDictionary<string, object> attributes = new SerializableDictionary<string, object> ();
			if (Connector is EthernetDeviceConnector) {
				attributes.Add (ConnectParametersCollection.UsePrefix + ConnectParameters.NetworkAddress, true);
				attributes.Add (ConnectParametersCollection.DefaultPrefix + ConnectParameters.NetworkPort, 9100);
			} else if (Connector is SerialDeviceConnector) {
				attributes.Add (ConnectParametersCollection.UsePrefix + ConnectParameters.SerialPort, true);
				attributes.Add (ConnectParametersCollection.DefaultPrefix + ConnectParameters.BaudRate, 9600);
			}
			return attributes;
		}

		public override List<DeviceCommands> SupportedCommands => new List<DeviceCommands> { DeviceCommands.PaperCut };

		/// <summary>Sets the port, the encoding, the line width and the lines before the cut, and opens the port.</summary>
		public override void Connect (ConnectParametersCollection parameters)
		{
			if (!Connector.IsConnected) {
				if (Connector is SerialDeviceConnector serial) {
					serial.SetPortName (parameters);
					serial.SetBaudRate (parameters);
				} else if (Connector is EthernetDeviceConnector ethernet) {
					ethernet.SetNetworkAddress (parameters);
					ethernet.SetNetworkPort (parameters);
					ethernet.AutoDisconnect = false;
				}
				SetEncoding (parameters);
			}
			if (parameters [ConnectParameters.TextCharsPerLine] is int chars && chars > 0)
				TextCharsPerLine = chars;
			if (parameters [ConnectParameters.LinesBeforePaperCut] is int lines && lines >= 0)
				linesBeforePaperCut = lines;
			header = Lines (parameters [ConnectParameters.Header]);
			footer = Lines (parameters [ConnectParameters.Footer]);
			logo = !IsOff (parameters [ConnectParameters.Logo]);
			beep = !IsOff (parameters [ConnectParameters.Beep]);
			try {
				Initialize ();
			} catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException) {
				lastErrorState.SetError (ex.Message);
				throw new HardwareErrorException (lastErrorState, ex);
			}
		}

		/// <summary>The lines of a header or footer setting ("|" or a line break between them).</summary>
		private static string [] Lines (object value)
		{
			string text = Convert.ToString (value);
			return string.IsNullOrEmpty (text) ? new string [0] : text.Replace ("\r", string.Empty).Split ('\n', '|');
		}

		private static bool IsOff (object value)
		{
			string text = Convert.ToString (value)?.Trim ().ToLowerInvariant ();
			return text == "false" || text == "0" || text == "no";
		}

		/// <summary>The bytes as they are, after the command byte when there is one (0: none).</summary>
		protected void SendMessage (int command, params byte [] data)
		{
			byte [] message = data;
			if (command != 0) {
				message = new byte [data.Length + 1];
				message [0] = (byte) command;
				data.CopyTo (message, 1);
			}
			DriverBase.LogDriverPortMonitorData (message);
			Connector.SendMessage (message);
		}

		protected virtual void SendMessage (params byte [] data)
		{
			SendMessage (0, data);
		}

		public virtual void OpenNonFiscal (bool isKitchenReceipt)
		{
			receiptDocument = new ReceiptPrinter (false) { IsKitchenReceipt = isKitchenReceipt, CmdLogo = receiptDocument.CmdLogo,
				CmdBeep = receiptDocument.CmdBeep, CmdPaperCut = receiptDocument.CmdPaperCut };
			if (logo && !string.IsNullOrEmpty (receiptDocument.CmdLogo))
				SendMessage (GetTextBytes (receiptDocument.CmdLogo));
			foreach (string line in header)
				PrintTextFiscal (line);
		}

		public virtual void PrintTitleNonFiscal (string title)
		{
			SetDoubleSize (true, true);
			PrintTextFiscal (title);
			SetDoubleSize (false, false);
		}

		public virtual void PrintTextNonFiscal (string text)
		{
			PrintTextFiscal (text);
		}

		/// <summary>Prints a line at once, in the size set, cut to the line width.</summary>
		public virtual void PrintTextFiscal (string text)
		{
			int width = doubleWidth ? TextCharsPerLine / 2 : TextCharsPerLine;
			text ??= string.Empty;
			SendMessage (GetTextBytes ((text.Length > width ? text.Substring (0, width) : text) + "\n"));
		}

		/// <summary>ESC ! with the double height (0x10) and double width (0x20) bits.</summary>
		public virtual void SetDoubleSize (bool doubleHeight, bool doubleWidth)
		{
			this.doubleWidth = doubleWidth;
			SendMessage (0x1b, 0x21, (byte) ((doubleHeight ? 0x10 : 0) | (doubleWidth ? 0x20 : 0)));
		}

		/// <summary>Ends the receipt: the footer, a beep, then the cut.</summary>
		public virtual void CloseNonFiscal ()
		{
			foreach (string line in footer)
				PrintTextFiscal (line);
			if (beep && !string.IsNullOrEmpty (receiptDocument.CmdBeep))
				SendMessage (GetTextBytes (receiptDocument.CmdBeep));
			PaperCut ();
		}

		/// <summary>Feeds the lines before the cut, then cuts.</summary>
		public virtual void PaperCut ()
		{
			for (int i = 0; i < linesBeforePaperCut; i++)
				SendMessage (GetTextBytes ("\n"));
			if (!string.IsNullOrEmpty (receiptDocument.CmdPaperCut))
				SendMessage (GetTextBytes (receiptDocument.CmdPaperCut));
		}

		/// <summary>A receipt of the text's lines, the first as its title.</summary>
		public override void PrintFreeText (string text)
		{
			string [] lines = (text ?? string.Empty).TrimEnd ('\n').Split ('\n');
			OpenNonFiscal (false);
			PrintTitleNonFiscal (lines [0]);
			foreach (string line in lines.Skip (1))
				PrintTextNonFiscal (line);
			CloseNonFiscal ();
		}
	}

	/// <summary>The receipt printer on a serial port (its names in the drivers).</summary>
	public abstract class ReceiptPrinterDriverBase : ReceiptPrinterDriverBase<SerialDeviceConnector>
	{
	}

	public abstract class PrinterDriverBase : ReceiptPrinterDriverBase<SerialDeviceConnector>
	{
	}

	/// <summary>The receipt printer on the network, TCP port 9100 (its names in the drivers).</summary>
	public abstract class NetworkPrinterDriver : ReceiptPrinterDriverBase<EthernetDeviceConnector>
	{
	}

	public abstract class NetworkDriverBase : ReceiptPrinterDriverBase<EthernetDeviceConnector>
	{
	}
}

namespace Warehouse.Hardware
{
	/// <summary>The serial receipt printer base under the name 024's paper-cut printer gives it.</summary>
	public abstract class ReceiptPrinterBase : Warehouse.Business.Devices.ReceiptPrinterDriverBase<SerialDeviceConnector>
	{
	}
}
