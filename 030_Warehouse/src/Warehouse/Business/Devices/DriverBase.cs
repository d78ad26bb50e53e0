using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// A device driver: the settings it asks for, the models it knows, and connecting to the device.
	/// </summary>
	public abstract class DriverBase
	{
		protected ErrorState lastErrorState = new ErrorState ();

		/// <summary>The settings the driver asks for, and their first values (see <see cref="ConnectParameters"/>).</summary>
		public virtual SerializableDictionary<string, object> GetAttributes ()
		{
			return new SerializableDictionary<string, object> ();
		}

		public abstract DeviceInfo [] GetSupportedDevices ();

		public virtual List<DeviceCommands> SupportedCommands => new List<DeviceCommands> ();

		public virtual void Initialize ()
		{
		}

		public abstract void Connect (ConnectParametersCollection parameters);

		public virtual void Disconnect ()
		{
		}
	}
}
