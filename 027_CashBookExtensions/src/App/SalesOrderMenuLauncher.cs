/*
 * Adds four sales-order entries to the main window: an item that opens or focuses the sales-order
 * page, an edit item, a reprint item and a report item. Each menu item is created only when the
 * main menu lacks it. New items are placed after their purchase-order counterparts, with matching
 * nodes in the restriction tree and a report node in the reports tree. Initialize needs the main
 * form, and it ends by refreshing restrictions after all insertions.
 */
using System;
using App.Localization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace App
{
	public partial class SalesOrderMenuLauncher : IMenuLauncher
	{

		/// <summary>
		/// A null main form makes the call do nothing.
		/// </summary>
		public void Initialize(FrmMain mainForm)
		{
			if (mainForm != null)
			{
				OSIntegration osi = PresentationDomain.OSIntegration;
				MenuItemBase mni;

				// A found item is left untouched, so a repeated call does not add the page item
				// again.
				mni = mainForm.MainMenu.FindMenuItem(MenuItems.MnuSalesOrder, true);
				if (mni == null)
				{
					mni = osi.CreateMenuItem(MenuItems.MnuSalesOrder, GetSalesMenuTitle);
					mni.SetImage(StringTable.GetString288());
					mni.Activated += new EventHandler(ShowSalesOrderPage);
					mainForm.MainMenu.InsertAfter(MenuItems.MnuPurchaseOrder, mni, false);

					// The new node is restricted for operators by default, then the sales-order
					// entry itself is set unrestricted for that level.
					RestrictionNode restrictionNode = new RestrictionNode(MenuItems.MnuSalesOrder, GetSalesMenuTitle
						).RestrictByDefaultFor(UserAccessLevel.Operator);

					restrictionNode.SetRestriction(UserAccessLevel.Operator, MenuItems.MnuSalesOrder, UserRestrictionState.UnRestricted);

					BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuPurchaseOrder, restrictionNode);
				}
				mni = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditSalesOrder, true);

				// The edit node is reused from the tree when present; a newly built one is
				// inserted only together with a newly created menu item.
				RestrictionNode restrictionNodeEdit = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuEditSalesOrder) ??
										new RestrictionNode(MenuItems.MnuEditSalesOrder, GetSalesMenuTitle);

				if (mni == null)
				{
					mni = osi.CreateMenuItem(MenuItems.MnuEditSalesOrder, GetSalesMenuTitle);
					mni.SetImage(StringTable.GetString288());
					mni.Activated += new EventHandler(EditSalesOrder);
					BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuEditPurchaseOrder, restrictionNodeEdit);
					mainForm.MainMenu.InsertAfter(MenuItems.MnuEditPurchaseOrder, mni, false);
				}

				mni = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintSalesOrder, true);

				RestrictionNode restrictionNodeReprint = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintSalesOrder) ??
										new RestrictionNode(MenuItems.MnuReprintSalesOrder, GetSalesMenuTitle);

				if (mni == null)
				{
					mni = osi.CreateMenuItem(MenuItems.MnuReprintSalesOrder, GetSalesMenuTitle);
					mni.SetImage(StringTable.GetString288());
					mni.Activated += new EventHandler(ReprintSalesOrder_Activated);
					BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuReprintPurchaseOrder, restrictionNodeReprint);
					mainForm.MainMenu.InsertAfter(MenuItems.MnuReprintPurchaseOrder, mni, false);
				}
				OSIntegration osiRep = PresentationDomain.OSIntegration;

				ReportEntryNode repNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepSalesOrder);

				if (repNode == null)
				{
					repNode = new ReportEntryNode(MenuItems.MnuRepSalesOrder, typeof(SalesOrderReport));
					PresentationDomain.ReportsTree.InsertAfter(MenuItems.MnuRepPurchaseOrder, repNode);
				}

				MenuItemBase mnRep = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepSalesOrder, true);

				if (mnRep == null)
				{
					// The title formats a string-table pattern with the translated sales-order
					// title.
					mnRep = osiRep.CreateMenuItem(MenuItems.MnuRepSalesOrder, delegate
						{ return string.Format(StringTable.GetString428(), Translator.GetString(StringTable.GetString295())); }
					).OnActivated(new EventHandler(ReprintSalesOrder));
				}

				// Unlike the other items, the report item is inserted even when it was found
				// already.
				mainForm.MainMenu.InsertAfter(MenuItems.MnuRepPurchaseOrder, mnRep, true);
				mainForm.RefreshRestrictions(true);
			}
		}

		public void ShowSalesOrderPage(object sender, EventArgs e)
		{
			int idx;
			// The test is on the exact type, so subclasses of SalesOrderPage do not match. With 3
			// pages and no match, idx ends at 3 and a new page is added; a match at index 1 stops
			// idx at 1 and only focuses that page.
			for (idx = 0; idx < PresentationDomain.MainForm.WorkBook.PagesCount; idx++)
			{
				Warehouse.Component.WorkBook.WorkBookPage wbp = PresentationDomain.MainForm.WorkBook.GetPageAt(idx);
				if (wbp.GetType() == typeof(SalesOrderPage))
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = wbp;
					break;
				}
			}
			if (idx >= PresentationDomain.MainForm.WorkBook.PagesCount)
				PresentationDomain.MainForm.AddNewPage(new SalesOrderPage());
		}

		public void EditSalesOrder(object sender, EventArgs e)
		{
			SaleOperationChooser dlg = new SaleOperationChooser(true, DocumentChoiceType.PostedAndNotPosted);
			// Any response other than OK returns without editing.
			if (dlg.Run() != ResponseType.Ok)
			{
				return;
			}
			FormHelper.EditOperation(OperationType.SalesOrder, dlg.SelectedItemId.Value);
		}

		public void ReprintSalesOrder(object sender, EventArgs e)
		{
			// The activating menu item is passed on as sender, with the other three arguments
			// null.
			PresentationDomain.CreateReport(sender, null, null, null);
		}

		/// <summary>
		/// Passed as a method group to menu items and restriction nodes so they can ask for the
		/// translated title when needed.
		/// </summary>
		internal static string GetSalesMenuTitle()
		{
			return Translator.GetString(StringTable.GetString295(), null);
		}
	}

}
