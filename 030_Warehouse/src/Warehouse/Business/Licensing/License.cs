using System;

namespace Warehouse.Business.Licensing
{
	/// <summary>
	/// A licence of a module (<see cref="ILicenseConsumer"/>).
	/// </summary>
	public class License
	{
	}

	public enum LicenseStatus
	{
		NoLicense
	}

	/// <summary>
	/// Thrown where the program may not run without a valid licence.
	/// </summary>
	public class InvalidLicenseException : Exception
	{
	}
}
