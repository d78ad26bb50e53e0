/*
 * Registers the Kiosk start page for KioskScreen. Constructing it configures MenuIds with one of
 * two resource strings, picked by the sales-tax-instead-of-VAT setting.
 */
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Presentation;

namespace Kiosk {
    /// <summary>
    /// The workbook page: the customer-facing screen.
    /// </summary>
    [Extension("/Warehouse/Presentation/WorkBook")]
    public class KioskStartPage : StartupPage {
        public KioskStartPage()
            : base(Translator.GetString("Kiosk"), typeof(KioskScreen)) {
            MenuIds.Configure(BusinessDomain.AppConfiguration.UseSalesTaxInsteadOfVAT
                ? Resources.StringResources.GetString164()
                : Resources.StringResources.GetString163());
        }
    }
}
