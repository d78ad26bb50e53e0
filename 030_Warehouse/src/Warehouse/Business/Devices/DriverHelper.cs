namespace Warehouse.Business.Devices
{
	public static class DriverHelper
	{
		/// <summary>Logs what goes through the device ports (the "PortMon" switch).</summary>
		public static bool DEBUG_DEVICES;
	}
}
