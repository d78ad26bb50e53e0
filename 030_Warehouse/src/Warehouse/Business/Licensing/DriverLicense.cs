namespace Warehouse.Business.Licensing
{
	/// <summary>The licence of the fiscal drivers: no key is held, so the drivers run as a demo (its limits apply).</summary>
	public class DriverLicense
	{
		public LicenseConsumerStatus Status => LicenseConsumerStatus.Demo;
	}
}
