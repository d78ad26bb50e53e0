namespace Warehouse.Data
{
	/// <summary>What a driver can do besides its main job (Warehouse.Business.Devices.DriverBase.SupportedCommands); in
	/// this namespace because 024's displays name it as Warehouse.Data.DeviceCommands.</summary>
	public enum DeviceCommands
	{
		PrintLogo,
		PrintBarcode,
		X,
		Z,
		Encash,
		FiscalReport,
		OpenCashDrawer,
		SetZero,
		Display81,
		Display82,
		Display83,
		Display84,
		Display86,
		PaperCut,
		GetModelInfo,
		SetDateTime,
		ReceiptLogo,
		RestartDeviceCommand,
		cmdLabelPrint
	}
}
