/*
 * Registers, at the license-consumer extension point, a consumer named by a string-table entry,
 * described by that entry's translation, with no challenge code, that reports caring about the
 * cash receipt printer.
 */
using ValtaTro.Addins;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Licensing;

namespace App.Gym {
	[Extension("/Warehouse/Business/LicenseConsumer")]
	public class LockerLicenseConsumer : ILicenseConsumer {
		
		protected License license;

		public string Name {
			get { return StringTable.GetString337 (); }
		}

		public string Description {
			get { return Translator.GetString (StringTable.GetString337 ()); }
		}

		public string ChallengeCode {
			get { return null; }
		}

		public bool CareAboutCashReceiptPrinter {
			get { return true; }
		}
	}
}
