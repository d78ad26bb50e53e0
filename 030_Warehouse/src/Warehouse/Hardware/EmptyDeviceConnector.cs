using System;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware
{
	/// <summary>The line of a device that has none (a register kept in the log): always connected, sends nowhere, reads nothing.</summary>
	public class EmptyDeviceConnector : DeviceConnector
	{
		private bool connected;

		public override bool IsConnected => connected;

		public override int BytesToRead => 0;

		public override void Connect ()
		{
			connected = true;
		}

		public override void Disconnect ()
		{
			connected = false;
		}

		protected override void Write (byte [] message)
		{
		}

		public override byte ReceiveByte ()
		{
			throw new TimeoutException ();
		}
	}
}
