/*
 * Connects to a device over TCP. Connect replaces any earlier connection, Write sends and flushes
 * whole messages, and ReceiveByte reads one byte at a time. Socket errors surface as IOException
 * and read timeouts as TimeoutException, the same kinds a serial port gives.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware
{
	/// <summary>A device on the network: a TCP connection to its address and port.</summary>
	public class EthernetDeviceConnector : DeviceConnector
	{
		private TcpClient client;
		private NetworkStream stream;

		public string NetworkAddress { get; set; }

		public int NetworkPort { get; set; }

		/// <summary>Connected, and the device has not closed its end (readable with nothing to read).</summary>
		public override bool IsConnected => client != null && client.Connected &&
			!(client.Client.Poll (0, SelectMode.SelectRead) && client.Available == 0);

		public override int BytesToRead => IsConnected ? client.Available : 0;

		public void SetNetworkAddress (ConnectParametersCollection parameters)
		{
			NetworkAddress = Convert.ToString (parameters [ConnectParameters.NetworkAddress]);
		}

		public void SetNetworkPort (ConnectParametersCollection parameters)
		{
			NetworkPort = Convert.ToInt32 (parameters [ConnectParameters.NetworkPort]);
		}

		public override void Connect ()
		{
			// The old connection is closed even when the new one then fails, which leaves the
			// connector disconnected.
			Disconnect ();
			TcpClient newClient = new TcpClient ();
			try {
				newClient.Connect (NetworkAddress, NetworkPort);
			} catch (SocketException ex) {
				newClient.Dispose ();
				throw new IOException (ex.Message, ex);
			}
			// The fields are set only after a successful connect, so a failure leaves both null.
			client = newClient;
			stream = client.GetStream ();
		}

		public override void Disconnect ()
		{
			stream?.Dispose ();
			client?.Dispose ();
			stream = null;
			client = null;
		}

		protected override void Write (byte [] message)
		{
			stream.Write (message, 0, message.Length);
			stream.Flush ();
		}

		public override byte ReceiveByte ()
		{
			if (!IsConnected)
				throw new IOException ("Not connected.");
			// The timeout is applied on every read, so a changed ReadTimeout counts from the next
			// byte.
			stream.ReadTimeout = ReadTimeout;
			int b;
			try {
				b = stream.ReadByte ();
			} catch (IOException ex) when (ex.InnerException is SocketException { SocketErrorCode: SocketError.TimedOut }) {
				throw new TimeoutException (ex.Message, ex);
			}
			// ReadByte returns -1 once the device has closed its end.
			if (b < 0)
				throw new IOException ("The device closed the connection.");
			return (byte) b;
		}
	}
}
