namespace Warehouse.Business.Devices
{
	/// <summary>A device model a driver works with, under its category (e.g. a printer family).</summary>
	public class DeviceInfo
	{
		public DeviceInfo (string category, string model)
		{
			Category = category;
			Model = model;
		}

		public string Category { get; }

		public string Model { get; }

		public override string ToString ()
		{
			return string.IsNullOrEmpty (Category) ? Model : Category + " " + Model;
		}
	}
}
