using System;
using System.IO;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware
{
	/// <summary>
	/// A printer on USB, through the operating system's printer device (on Linux the first of
	/// /dev/usb/lp*, or the one <see cref="DevicePath"/> names): bytes written to it print.
	/// </summary>
	public class USBDeviceConnector : DeviceConnector
	{
		private FileStream stream;

		public string DevicePath { get; set; }

		public override bool IsConnected => stream != null;

		public override int BytesToRead => 0;

		public override void Connect ()
		{
			Disconnect ();
			string path = DevicePath;
			if (string.IsNullOrEmpty (path) && Directory.Exists ("/dev/usb"))
				path = Directory.GetFiles ("/dev/usb", "lp*").OrderBy (f => f, StringComparer.Ordinal).FirstOrDefault ();
			if (string.IsNullOrEmpty (path))
				throw new IOException (Translator.GetString ("No USB printer is connected."));
			stream = new FileStream (path, FileMode.Open, FileAccess.ReadWrite);
		}

		public override void Disconnect ()
		{
			stream?.Dispose ();
			stream = null;
		}

		protected override void Write (byte [] message)
		{
			stream.Write (message, 0, message.Length);
			stream.Flush ();
		}

		public override byte ReceiveByte ()
		{
			throw new TimeoutException ();
		}
	}
}
