/*
 * Adds purchase-order and offer entries to the main window when Initialize is called with the
 * form. Each launcher looks up menu items, restriction nodes and report entries by key, and
 * creates the items and entries it does not find. The offer launcher places its items before the
 * purchase-order keys, so it relies on the purchase-order launcher having added them first. The
 * activation handlers do three things: focus or open a single editor page, let the user pick a
 * performed document to edit, or start a report from the activated menu item.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using Warehouse.Presentation.Preview;
using App;
using App.Localization;

namespace CashBookExtensions
{

	public partial class PurchaseOrderMenuLauncher : Warehouse.Presentation.IMenuLauncher
	{
		/// <summary>
		/// Passed as a title delegate, so the text comes from Translator whenever the caller
		/// invokes it.
		/// </summary>
		internal static string GetPurchaseOrderTitle()
		{
			return Translator.GetString(StringTable.GetString250());
		}

		public void Initialize(FrmMain mainForm)
		{
			// A null form adds nothing, since every step needs its MainMenu.
			if (mainForm != null)
			{
				OSIntegration menuBuilder = PresentationDomain.OSIntegration;
				// recursive: true searches nested menus, so an item already present anywhere in
				// the tree is reused instead of created again.
				MenuItemBase menuItemBase = mainForm.MainMenu.FindMenuItem(MenuItems.MnuPurchaseOrder, recursive: true);
				MenuItemBase menu = menuItemBase;
				if (menu == null)
				{
					menu = menuBuilder.CreateMenuItem(MenuItems.MnuPurchaseOrder, GetPurchaseOrderTitle);
					menu.SetImage(StringTable.GetString241());
					menu.Activated += OpenPurchaseOrderPage;
					// New items go after the anchor item at the top level only (recursive: false).
					mainForm.MainMenu.InsertAfter(StringTable.GetString8(), menu, recursive: false);
				}
				menu = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditPurchaseOrder, recursive: true);
				if (menu == null)
				{
					menu = menuBuilder.CreateMenuItem(MenuItems.MnuEditPurchaseOrder, GetPurchaseOrderTitle);
					menu.SetImage(StringTable.GetString241());
					menu.Activated += EditPurchaseOrder;
					mainForm.MainMenu.InsertAfter(StringTable.GetString151(), menu, recursive: false);
				}
				menu = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintPurchaseOrder, recursive: true);
				RestrictionNode restrictionNode2 = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintPurchaseOrder);
				if (restrictionNode2 == null)
				{
					new RestrictionNode(MenuItems.MnuReprintPurchaseOrder, GetPurchaseOrderTitle);
				}
				if (menu == null)
				{
					menu = menuBuilder.CreateMenuItem(MenuItems.MnuReprintPurchaseOrder, GetPurchaseOrderTitle);
					menu.SetImage(StringTable.GetString241());
					menu.Activated += ReprintPurchaseOrder;
					mainForm.MainMenu.InsertAfter(StringTable.GetString247(), menu, recursive: false);
				}
				OSIntegration menuBuilder2 = PresentationDomain.OSIntegration;
				ReportEntryNode reportEntryNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepPurchaseOrder);
				// The report entry is put into the reports tree, with PurchaseOrderReport as its
				// type, before the menu item that launches it is built.
				if (reportEntryNode == null)
				{
					reportEntryNode = new ReportEntryNode(MenuItems.MnuRepPurchaseOrder, typeof(PurchaseOrderReport));
					PresentationDomain.ReportsTree.InsertAfter(StringTable.GetString248(), reportEntryNode);
				}
				MenuItemBase syhMenuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepPurchaseOrder, recursive: true);
				if (syhMenuItem == null)
				{
					// The title delegate places the translated purchase-order name into the shared
					// report-title format. OnActivated wires CreatePurchaseOrderReport, which
					// receives this menu item as sender.
					syhMenuItem = menuBuilder2.CreateMenuItem(MenuItems.MnuRepPurchaseOrder, () => string.Format(StringTable.GetString428(), Translator.GetString(StringTable.GetString250()))).OnActivated(CreatePurchaseOrderReport);
				}
				mainForm.MainMenu.InsertAfter(StringTable.GetString248(), syhMenuItem, recursive: false);
				// Restrictions are refreshed only after all items and nodes have been added, so
				// the new entries are included.
				mainForm.RefreshRestrictions(true);
			}
		}

		public void OpenPurchaseOrderPage(object sender, EventArgs args)
		{
			// Keeps one purchase-order page open: the first page whose exact type is
			// PurchaseOrderPage is focused, and a subclass would not match because GetType is
			// compared for equality.
			for (int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
			{
				Warehouse.Component.WorkBook.WorkBookPage pageAt = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
				if (pageAt.GetType() == typeof(PurchaseOrderPage))
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = pageAt;
					return;
				}
			}
			// Reached only when no such page exists, so a fresh page is added.
			PresentationDomain.MainForm.AddNewPage(new PurchaseOrderPage());
		}

		public void EditPurchaseOrder(object sender, EventArgs args)
		{
			ChooseOperationDialog obj = new ChooseOperationDialog(newInstance: true, DocumentChoiceType.Performed);
			// Any response other than Ok, including closing the dialog, returns without editing.
			if ((int)obj.Run() != (int)Gtk.ResponseType.Ok)
			{
				return;
			}
			FormHelper.EditOperation(OperationType.PurchaseOrder, obj.SelectedItemId.Value);
		}

		public void CreatePurchaseOrderReport(object sender, EventArgs args)
		{
			// The activated menu item is passed on as sender, with no event args.
			PresentationDomain.CreateReport(sender, null);
		}
	}

	public partial class OfferMenuLauncher : Warehouse.Presentation.IMenuLauncher
	{
		internal static string GetOfferTitle()
		{
			return Translator.GetString(StringTable.GetString223());
		}

		public void Initialize(FrmMain mainForm)
		{
			// A null form adds nothing, since every step needs its MainMenu.
			if (mainForm != null)
			{
				OSIntegration menuBuilder = PresentationDomain.OSIntegration;
				MenuItemBase menuItemBase = mainForm.MainMenu.FindMenuItem(MenuItems.MnuOffer, recursive: true);
				MenuItemBase menu = menuItemBase;
				if (menu == null)
				{
					menu = menuBuilder.CreateMenuItem(MenuItems.MnuOffer, GetOfferTitle);
					menu.SetImage(StringTable.GetString217());
					menu.Activated += OpenOfferPage;
					mainForm.MainMenu.InsertBefore(MenuItems.MnuPurchaseOrder, menu, recursive: false);
					// A new offer restriction is given a one-element array, which holds the
					// default UserAccessLevel value. It is inserted into the tree only when the
					// menu item itself was missing.
					RestrictionNode offerRestriction = new RestrictionNode(MenuItems.MnuOffer, GetOfferTitle).RestrictByDefaultFor(new UserAccessLevel[1]);
					BusinessDomain.RestrictionTree.InsertBefore(MenuItems.MnuPurchaseOrder, offerRestriction);
				}
				menu = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditOffer, recursive: true);
				// The null-coalescing reuses an existing node. A newly built one enters the tree
				// only inside the branch below, together with the menu item.
				RestrictionNode editRestriction = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuEditOffer) ?? new RestrictionNode(MenuItems.MnuEditOffer, GetOfferTitle);
				if (menu == null)
				{
					menu = menuBuilder.CreateMenuItem(MenuItems.MnuEditOffer, GetOfferTitle);
					menu.SetImage(StringTable.GetString217());
					menu.Activated += EditOffer;
					BusinessDomain.RestrictionTree.InsertBefore(MenuItems.MnuEditPurchaseOrder, editRestriction);
					mainForm.MainMenu.InsertBefore(MenuItems.MnuEditPurchaseOrder, menu, recursive: false);
				}
				menu = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintOffer, recursive: true);
				RestrictionNode reprintRestriction = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintOffer) ?? new RestrictionNode(MenuItems.MnuReprintOffer, GetOfferTitle);
				if (menu == null)
				{
					menu = menuBuilder.CreateMenuItem(MenuItems.MnuReprintOffer, GetOfferTitle);
					menu.SetImage(StringTable.GetString217());
					menu.Activated += ReprintOffer;
					BusinessDomain.RestrictionTree.InsertBefore(MenuItems.MnuReprintPurchaseOrder, reprintRestriction);
					mainForm.MainMenu.InsertBefore(MenuItems.MnuReprintPurchaseOrder, menu, recursive: false);
				}
				OSIntegration reportMenuBuilder = PresentationDomain.OSIntegration;
				ReportEntryNode reportEntryNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepOffer);
				if (reportEntryNode == null)
				{
					reportEntryNode = new ReportEntryNode(MenuItems.MnuRepOffer, typeof(OfferReport));
					PresentationDomain.ReportsTree.InsertBefore(MenuItems.MnuRepPurchaseOrder, reportEntryNode);
				}
				MenuItemBase syhMenuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepOffer, recursive: true);
				if (syhMenuItem == null)
				{
					syhMenuItem = reportMenuBuilder.CreateMenuItem(MenuItems.MnuRepOffer, () => string.Format(StringTable.GetString428(), Translator.GetString(StringTable.GetString223()))).OnActivated(CreateOfferReport);
				}
				// Unlike the other inserts, this one uses recursive: true.
				mainForm.MainMenu.InsertBefore(MenuItems.MnuRepPurchaseOrder, syhMenuItem, recursive: true);
				mainForm.RefreshRestrictions(true);
			}
		}

		public void OpenOfferPage(object sender, EventArgs args)
		{
			for (int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
			{
				Warehouse.Component.WorkBook.WorkBookPage pageAt = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
				// The exact-type match means only an OfferPage instance is focused, never a
				// subclass.
				if (pageAt.GetType() == typeof(OfferPage))
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = pageAt;
					return;
				}
			}
			PresentationDomain.MainForm.AddNewPage(new OfferPage());
		}

		public void CreateOfferReport(object sender, EventArgs args)
		{
			PresentationDomain.CreateReport(sender, null);
		}
	}
}
