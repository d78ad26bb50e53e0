namespace Warehouse.Business.Devices
{
	/// <summary>What a driver can do besides its main job (<see cref="DriverBase.SupportedCommands"/>).</summary>
	public enum DeviceCommands
	{
		PrintLogo,
		PrintBarcode,
		X,
		Z,
		Encash,
		FiscalReport,
		OpenCashDrawer
	}
}
