/*
 * Registers a license consumer at an add-in extension path with a fixed name and a translated
 * description. It supplies no challenge code and reports that it cares about the cash receipt
 * printer.
 */
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Licensing;

namespace App.ItemImages
{
    [Extension("/Warehouse/Business/LicenseConsumer")]
    public class LicenseConsumer : ILicenseConsumer
    {
        public string Name
        {
            get { return "ValtaTroFinanceStandAlone"; }
        }

        public string Description
        {
            get { return Translator.GetString("Finances stand alone"); }
        }

        public string ChallengeCode
        {
            get { return null; }
        }

        protected License lincense;

        public bool CareAboutCashReceiptPrinter
        {
            get { return true; }
        }
    }
}
