/*
 * Registers a license consumer through the add-in extension path, naming itself by a pooled string
 * and its translation, with no challenge code and with cash receipt printer care switched on.
 */
using Warehouse.Business;
using Warehouse.Business.Licensing;

namespace App.Hotel;

[ValtaTro.Addins.Extension ("/Warehouse/Business/LicenseConsumer")]
public class FrontDeskLicenseConsumer : ILicenseConsumer {

	protected License license;

	public string Name
	{
		get { return Resources.StringPool.GetString81 (); }
	}

	public string Description
	{
		get { return Translator.GetString (Resources.StringPool.GetString81 ()); }
	}

	public string ChallengeCode
	{
		get { return null; }
	}

	public bool CareAboutCashReceiptPrinter
	{
		get { return true; }
	}
}
