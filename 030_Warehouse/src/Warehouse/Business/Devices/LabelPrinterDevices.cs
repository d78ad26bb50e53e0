using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Labels;
using Warehouse.Data;

namespace Warehouse.Business.Devices
{
	/// <summary>A label (barcode) printer as the label printing drives it.</summary>
	public interface IBarcodePrinterController
	{
		/// <summary>Prints the label, <paramref name="copies"/> times; the warnings name what was left out.</summary>
		IEnumerable<LabelPrintWarning> PrintLabel (LabelDefinition label, int gap, int copies);
	}

	/// <summary>A driver that connects to its device through a connector.</summary>
	public interface IConnectableDevice
	{
	}

	/// <summary>Marks the driver method that carries out a command.</summary>
	[AttributeUsage (AttributeTargets.Method)]
	public class DeviceCommandAttribute : Attribute
	{
		public DeviceCommandAttribute (DeviceCommands command)
		{
			Command = command;
		}

		public DeviceCommands Command { get; }
	}

	/// <summary>The kinds of device the program picks by what their drivers do.</summary>
	public enum DeviceType
	{
		BarcodePrinter
	}

	/// <summary>A registered driver type.</summary>
	public class DeviceDriverInfo
	{
		public DeviceDriverInfo (Type type)
		{
			Type = type;
		}

		public Type Type { get; }

		public bool IsBarcodePrinterDriver => typeof (IBarcodePrinterController).IsAssignableFrom (Type);
	}

	/// <summary>A device set up in Tools > Devices..., with its driver's type.</summary>
	public class Device
	{
		public Device (DeviceSettings settings, DeviceDriverInfo driverInfo)
		{
			Settings = settings;
			DriverInfo = driverInfo;
		}

		public DeviceSettings Settings { get; }

		public string Name => Settings.Name;

		public bool Enabled => Settings.Enabled;

		/// <summary>Null when the device's driver is not installed.</summary>
		public DeviceDriverInfo DriverInfo { get; }

		public static implicit operator DeviceSettings (Device device)
		{
			return device?.Settings;
		}

		/// <summary>The devices set up whose drivers are of the type.</summary>
		public static List<Device> GetAllByType (DeviceType type)
		{
			if (!(BusinessDomain.DeviceManager is DeviceManager manager))
				return new List<Device> ();
			return manager.Devices.Select (d => {
				Type driver = manager.DriverTypes.FirstOrDefault (n => d.Driver == n.Type.FullName ||
					d.Driver != null && d.Driver.StartsWith (n.Type.FullName + ",", StringComparison.Ordinal))?.Type;
				return new Device (d, driver == null ? null : new DeviceDriverInfo (driver));
			}).Where (d => type == DeviceType.BarcodePrinter && d.DriverInfo != null && d.DriverInfo.IsBarcodePrinterDriver).ToList ();
		}
	}

	/// <summary>Connecting a device through the program's device manager.</summary>
	public static class DeviceManagerDevices
	{
		public static DriverBase ConnectDevice (this DeviceManagerBase manager, Device device)
		{
			return ((DeviceManager) manager).ConnectDevice (device.Settings);
		}

		/// <summary>Closes the driver's connection.</summary>
		public static void DisconnectDevice (this DeviceManagerBase manager, DriverBase driver)
		{
			driver?.Disconnect ();
		}
	}
}
