/*
 * Registers a startup page add-in that has a translated title and opens RetailSalePage.
 * Constructing it adds a base profile module whose key depends on whether sales tax is used
 * instead of VAT.
 */
using System.Text;

using ValtaTro.Addins;

using Gtk;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.WorkBook;
using App.Text;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.FormControl;
using Warehouse.Presentation.Widgets;


namespace Retail.Sales
{
    [Extension("/Warehouse/Presentation/WorkBook")]
	public class SalesStartupPage : StartupPage
	{
		public SalesStartupPage() : base(Translator.GetString(TextTable.GetString13()), typeof(RetailSalePage))
		{
			AccessRights.AddBaseProfileModule(BusinessDomain.AppConfiguration.UseSalesTaxInsteadOfVAT ? TextTable.GetString15() : TextTable.GetString14());
		}
	}
}
