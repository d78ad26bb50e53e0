using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	/// <summary>
	/// A device driver: the settings it asks for, the models it knows, and connecting to the device.
	/// </summary>
	public abstract partial class DriverBase
	{
		/// <summary>
		/// A device's own character table, set by a driver after the encoding of its settings. The tables
		/// these name are not known here: text goes in the encoding of the settings.
		/// </summary>
		public enum CustomEncoding
		{
			None,
			KB2,
			KBP,
			CP1255,
			Windows_1251
		}

		protected ErrorState lastErrorState = new ErrorState ();

		/// <summary>Logs the bytes sent to (or received from) a device when the port monitor is on (--PortMon).</summary>
		public static void LogDriverPortMonitorData (byte [] data, bool sent = true)
		{
			if (DriverHelper.DEBUG_DEVICES && data != null)
				ErrorHandling.LogError ((sent ? "> " : "< ") + BitConverter.ToString (data), ErrorSeverity.Information);
		}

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
