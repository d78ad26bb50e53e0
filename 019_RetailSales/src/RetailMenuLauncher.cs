/*
 * Plugs the retail sales screen into the main window as an add-in. On initialization it registers
 * ribbon contextual tab groups for the retail sale page. Unless the retail menu item already
 * exists, it also adds one that opens that page. Opening the page reuses an existing one when
 * present; otherwise it registers the retail modules and adds a new page.
 */
using System;

using ValtaTro.Addins;

using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component.WorkBook;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using App.Text;


namespace Retail.Sales
{
    [Extension("/Warehouse/Presentation/Menu")]
	public class RetailMenuLauncher : IMenuLauncher
	{
		public void Initialize(FrmMain frmMain)
		{
			if(frmMain == null)
			{
				return;
			}

			// Tab groups are registered before the menu check, so they are added even when the
			// menu item already exists.
			AddContextualTabs();

			MenuItemBase mnuRetail = frmMain.MainMenu.FindMenuItem(AccessRights.MenuRetail, true);
			if(mnuRetail != null)
			{
				return;
			}

			MenuItemBase mnuNewDocument = PresentationDomain.OSIntegration.CreateMenuItem(AccessRights.MenuRetail, () => Translator.GetString(TextTable.GetString13()));
			mnuNewDocument.SetImage(TextTable.GetString2());
			mnuNewDocument.Activated += new System.EventHandler(this.OpenSalesPage);

			// The new item is placed after the menu item identified by this key.
			frmMain.MainMenu.InsertAfter(TextTable.GetString16(), mnuNewDocument, false);
		}

		private static void AddContextualTabs()
		{
			var typeofSalePanel = typeof(RetailSalePage);
			RibbonContextualTabs.Register(typeofSalePanel,
				new RibbonContextGroup(
					() => Translator.GetString(TextTable.GetString193()),
					TextTable.GetString17(),
					TextTable.GetString18(),
					TextTable.GetString19(),
					TextTable.GetString20()
				),
				new RibbonContextGroup(
					() => Translator.GetString(TextTable.GetString194()),
					TextTable.GetString21(),
					TextTable.GetString22(),
					TextTable.GetString23()
				),
				new RibbonContextGroup(
					() => Translator.GetString(TextTable.GetString195()),
					TextTable.GetString24(),
					TextTable.GetString25(),
					TextTable.GetString26()
				),
				new RibbonContextGroup(
					() => Translator.GetString(TextTable.GetString196()),
					TextTable.GetString27(),
					TextTable.GetString28(),
					TextTable.GetString29()
				));
		}

		/// <summary>
		/// Event when toolbar or menu button is clicked
		/// </summary>
		public void OpenSalesPage(object sender, EventArgs e)
		{
			for(int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
			{
				WorkBookPage wbp = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
				// The comparison is by exact type, so a page of a type derived from RetailSalePage
				// is not reused.
				if(wbp.GetType() == typeof(RetailSalePage))
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = wbp;
					return;
				}
			}
			// Modules are registered only on the path that creates a page, and before that page is
			// built.
			SaleReturnDetail.RegisterRetailModules();

			PresentationDomain.MainForm.AddNewPage(new RetailSalePage());
		}
	}
}
