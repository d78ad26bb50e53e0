namespace Warehouse.Business.Devices
{
	/// <summary>
	/// Connects the program to its devices (receipt printers, displays, scales); the device layer
	/// builds on it.
	/// </summary>
	public abstract class DeviceManagerBase
	{
		/// <summary>Prints what the options name on the connected devices.</summary>
		public abstract void FinalizeOperation (FinalizeOperationOptions options);
	}
}
