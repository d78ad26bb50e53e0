/*
 * Drives a device on a serial port. Connect opens a new port with the current name, baud rate,
 * parity, stop bits and handshake, replacing any open one. Messages are written whole and read one
 * byte at a time with the inherited timeout.
 */
using System;
using System.IO.Ports;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware
{
	/// <summary>A device on a serial port (System.IO.Ports).</summary>
	public class SerialDeviceConnector : DeviceConnector
	{
		private SerialPort port;

		public SerialDeviceConnector ()
		{
			AutoDisconnect = false;
		}

		public string PortName { get; set; }

		public int BaudRate { get; set; } = 9600;

		public Parity Parity { get; set; } = Parity.None;

		public StopBits StopBits { get; set; } = StopBits.One;

		public override bool IsConnected => port != null && port.IsOpen;

		public override int BytesToRead => IsConnected ? port.BytesToRead : 0;

		public void SetPortName (ConnectParametersCollection parameters)
		{
			PortName = Convert.ToString (parameters [ConnectParameters.SerialPort]);
		}

		public void SetBaudRate (ConnectParametersCollection parameters)
		{
			BaudRate = Convert.ToInt32 (parameters [ConnectParameters.BaudRate]);
		}

		/// <summary>The handshake of the settings (RTS/CTS or XON/XOFF by name); none when unset.</summary>
		public void SetHandShake (ConnectParametersCollection parameters)
		{
			// Names match regardless of case, so xonxoff gives XOnXOff; a missing or unknown value
			// gives None.
			Handshake = Enum.TryParse (Convert.ToString (parameters [ConnectParameters.Handshake]), true, out Handshake handshake) ? handshake : Handshake.None;
		}

		public Handshake Handshake { get; set; } = Handshake.None;

		public override void Connect ()
		{
			Disconnect ();
			// Settings are read only here, so changing them takes effect at the next Connect; port
			// is set only once Open succeeds.
			SerialPort newPort = new SerialPort (PortName, BaudRate, Parity) { StopBits = StopBits, Handshake = Handshake };
			// Opening a missing port throws an IOException, a port in use an UnauthorizedAccessException.
			newPort.Open ();
			port = newPort;
		}

		public override void Disconnect ()
		{
			port?.Dispose ();
			port = null;
		}

		protected override void Write (byte [] message)
		{
			port.Write (message, 0, message.Length);
		}

		public override byte ReceiveByte ()
		{
			port.ReadTimeout = ReadTimeout;
			// A read with nothing arriving within ReadTimeout throws TimeoutException.
			return (byte) port.ReadByte ();
		}
	}
}
