using System;
using System.Diagnostics;
using System.IO;
using Warehouse.Business;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware.Peldevio
{
	/// <summary>
	/// A printer queue of the operating system that takes the bytes as they are: each message is one raw
	/// job, handed to the queue by <c>lp -d QUEUE -o raw</c> (CUPS).
	/// </summary>
	public class RawPrinterConnector : DeviceConnector
	{
		private bool connected;

		public string PrinterName { get; set; }

		public override bool IsConnected => connected;

		public override int BytesToRead => 0;

		public void setPrinterName (ConnectParametersCollection parameters)
		{
			PrinterName = Convert.ToString (parameters [ConnectParameters.DocumentPrinter]);
		}

		public override void Connect ()
		{
			if (string.IsNullOrWhiteSpace (PrinterName))
				throw new IOException (Translator.GetString ("No printer queue is set."));
			connected = true;
		}

		public override void Disconnect ()
		{
			connected = false;
		}

		protected override void Write (byte [] message)
		{
			ProcessStartInfo start = new ProcessStartInfo ("lp", $"-d \"{PrinterName}\" -o raw") {
				RedirectStandardInput = true, RedirectStandardError = true, UseShellExecute = false
			};
			Process lp;
			try {
				lp = Process.Start (start);
			} catch (System.ComponentModel.Win32Exception ex) {
				throw new IOException (ex.Message, ex);
			}
			using (lp) {
				lp.StandardInput.BaseStream.Write (message, 0, message.Length);
				lp.StandardInput.Close ();
				string error = lp.StandardError.ReadToEnd ();
				lp.WaitForExit ();
				if (lp.ExitCode != 0)
					throw new IOException (error.Trim ());
			}
		}

		public override byte ReceiveByte ()
		{
			throw new TimeoutException ();
		}
	}
}
