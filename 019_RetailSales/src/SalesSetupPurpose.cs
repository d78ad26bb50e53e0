/*
 * An add-in purpose for the setup assistant with ordinal 1, a translated label, one module and a
 * 220 by 170 image. Selecting it makes the retail sale page the startup page.
 */
using App.Text;

using ValtaTro.Addins;

using Gtk;

using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.SetupAssistant;
using Warehouse.Presentation.Widgets;


namespace Retail.Sales
{
    [Extension("/Warehouse/Presentation/SetupAssistant/Purpose")]
    public class SalesSetupPurpose : PurposeBase
    {
        public override int Ordinal
        {
            get { return 1; }
        }

        public override string[] Modules
        {
            get { return new[] { TextTable.GetString0() }; }
        }

        protected override string Label
        {
            get { return Translator.GetString(TextTable.GetString1()); }
        }

        public override Image Image
        {
            get { return FormHelper.LoadImage(TextTable.GetString2(), 220, 170); }
        }

        public override void Select()
        {
            // The page is stored by its full type name, so renaming or moving RetailSalePage
            // changes the stored value.
            BusinessDomain.AppConfiguration.StartupPageClass = typeof(RetailSalePage).FullName;
        }
    }
}
