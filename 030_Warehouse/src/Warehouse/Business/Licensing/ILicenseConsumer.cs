namespace Warehouse.Business.Licensing
{
	/// <summary>
	/// A module that needs a licence of its own, registered at <see cref="BusinessDomain.LicenseConsumerPath"/>.
	/// </summary>
	public interface ILicenseConsumer
	{
		/// <summary>The key of the module's licence.</summary>
		string Name { get; }

		string Description { get; }
	}

	public enum LicenseConsumerStatus
	{
		Active,
		Invalid,
		NotLicensed,
		Rejection,
		Expired,
		Demo,
		// A module run without its licence keeps the trial's limits.
		Trial = Demo,
		TrialExpired,
		FreeTrialExpired = TrialExpired,
		UnlicensedCommunity,
		MissingLicense = NotLicensed
	}

	public static class LicenseConsumerExtensions
	{
		extension (ILicenseConsumer consumer)
		{
			/// <summary>
			/// No licence of a module is loaded (the licence store keeps none), so each runs as a demo.
			/// </summary>
			public LicenseConsumerStatus Status => LicenseConsumerStatus.Demo;

			/// <summary>The type of the module's licence: none for a demo.</summary>
			public string LicenseType => null;
		}
	}
}
