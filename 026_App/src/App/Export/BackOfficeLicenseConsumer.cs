/*
 * License consumer registered under the license key name, with the translated key as its
 * description and no challenge code. The two dialogs create an instance and check its status
 * before they apply changes.
 */
using ValtaTro.Addins;
using Warehouse.Business.Licensing;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation.Licensing;

namespace App.Export
{
	[Extension("/Warehouse/Business/LicenseConsumer")]
	public class BackOfficeLicenseConsumer : ILicenseConsumer
	{
		/// <summary>
		/// Name
		/// </summary>
		public string Name
		{
			get
			{
				return GlobalNorvivan.LicenseKey;
			}
		}

		public string Description
		{
			get { return Translator.GetString(GlobalNorvivan.LicenseKey); }
		}

		public string ChallengeCode
		{
			get
			{
				// No challenge code is supplied for this license.
				return null;
			}
		}

		protected Warehouse.Business.Licensing.License BackOfficeLicense = null;
	
		public bool CareAboutCashReceiptPrinter
		{
			// Always reports that it cares about the cash receipt printer.
			get { return true; }
		}
	}
}
