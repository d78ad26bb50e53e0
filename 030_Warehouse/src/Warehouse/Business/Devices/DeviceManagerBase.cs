namespace Warehouse.Business.Devices
{
	/// <summary>
	/// Connects the program to its devices (receipt printers, displays, scales); the device layer
	/// builds on it.
	/// </summary>
	public abstract class DeviceManagerBase
	{
	}
}
