namespace Warehouse.Business.Devices
{
	/// <summary>A device driver an add-in brings in (registered at <see cref="DeviceManager.DriversPath"/>).</summary>
	public interface IAddinDriver
	{
	}
}
