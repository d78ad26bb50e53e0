using System;
using Warehouse.Business.Devices;

namespace Warehouse.Hardware
{
	/// <summary>
	/// A driver on a <see cref="DeviceConnector"/> of type T that sends the bytes it builds itself (label
	/// printers); unlike <see cref="ConnectorDriverBase{T}"/> it prints no free text.
	/// </summary>
	public abstract class DriverBase<T> : DriverBase, IDisposable where T : DeviceConnector, new ()
	{
		public T Connector { get; } = new T ();

		public override void Disconnect ()
		{
			Connector.Disconnect ();
		}

		public void Dispose ()
		{
			Disconnect ();
		}
	}
}
