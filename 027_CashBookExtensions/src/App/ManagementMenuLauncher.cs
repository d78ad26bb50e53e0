/*
 * Builds the application menu by running each document type's menu launcher and then regrouping
 * the purchase order entries. The consignment and purchase order launchers run first. Then each of
 * the four purchase order items (operation, edit, reprint, report) is detached from its parent,
 * wrapped in a new management parent item and inserted after a consignment anchor. The remaining
 * launchers run after that regrouping.
 */
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;
using CashBookExtensions;
using App.Localization;

namespace App
{
	/// <summary>
	/// The attribute places this launcher at the menu extension path.
	/// </summary>
	[Extension("/Warehouse/Presentation/Menu")]
	public class ManagementMenuLauncher : IMenuLauncher
	{
		public void Initialize(FrmMain mainForm)
		{
			// These two launchers run before the regrouping because the lookups below dereference
			// mi.Parent, so the purchase order items and consignment anchors must already be in
			// the menu.
			var consignmentLauncher = new ConsignmentMenuLauncher();
			consignmentLauncher.Initialize(mainForm);
			var purchaseOrderLauncher = new PurchaseOrderMenuLauncher();
			purchaseOrderLauncher.Initialize(mainForm);

			var os = PresentationDomain.OSIntegration;

			// Group purchase orders under operation management
			MenuItemBase mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuPurchaseOrder, true);
			// The item is removed first so that it can become the only child of the new parent
			// created next.
			mi.Parent.Remove(mi);
			MenuItemBase parent = os.CreateMenuItem(MenuItems.MnuOperManagement, ManagementCaption, mi);
			mainForm.MainMenu.InsertAfter(MenuItems.MnuConsignmentParent, parent, true);

			// Group purchase order editing under document editing
			mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditPurchaseOrder, true);
			mi.Parent.Remove(mi);
			parent = os.CreateMenuItem(MenuItems.MnuEditManagement, ManagementCaption, mi);
			mainForm.MainMenu.InsertAfter(MenuItems.MnuEditConsignmentParent, parent, true);

			// Group purchase order reprinting under document reprinting
			mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintPurchaseOrder, true);
			mi.Parent.Remove(mi);
			parent = os.CreateMenuItem(MenuItems.MnuReprintManagement, ManagementCaption, mi);
			mainForm.MainMenu.InsertAfter(MenuItems.MnuReprintConsignmentParent, parent, true);

			// Group purchase order reports under reports
			mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepPurchaseOrder, true);
			mi.Parent.Remove(mi);
			// Unlike the other three groups, the report group takes both its caption and its
			// anchor item directly from the string table.
			parent = os.CreateMenuItem(MenuItems.MnuReportManagement, () => Translator.GetString(StringTable.GetString431()), mi);
			mainForm.MainMenu.InsertAfter(StringTable.GetString248(), parent, true);

			var offerLauncher = new OfferMenuLauncher();
			offerLauncher.Initialize(mainForm);
			var writeOffLauncher = new WriteOffMenuLauncher();
			writeOffLauncher.Initialize(mainForm);
			var salesOrderLauncher = new SalesOrderMenuLauncher();
			salesOrderLauncher.Initialize(mainForm);
			var purchaseReturnLauncher = new PurchaseReturnMenuLauncher();
			purchaseReturnLauncher.Initialize(mainForm);
			var saleReturnLauncher = new SaleReturnMenuLauncher();
			saleReturnLauncher.Initialize(mainForm);
			var transferOrderLauncher = new TransferOrderMenuLauncher();
			transferOrderLauncher.Initialize(mainForm);
			var cashBookLauncher = new CashBookMenuLauncher();
			cashBookLauncher.Initialize(mainForm);
		}

		/// <summary>
		/// Shared caption for the operation, edit and reprint management groups. It is passed as a
		/// delegate, so it is translated each time it is invoked.
		/// </summary>
		internal static string ManagementCaption()
		{
			return Translator.GetString(StringTable.GetString348());
		}
	}
}
