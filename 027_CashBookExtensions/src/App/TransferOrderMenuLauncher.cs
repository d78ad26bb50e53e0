/*
 * Adds transfer-order entries to the main window: an item that opens or focuses the transfer-order
 * page, edit and reprint items, and a report entry backed by TransferOrderReport. Each menu item
 * is created only when the main menu lacks it. The first three are placed after anchors named by
 * string-table entries, and the report node and report item go after the purchase-order report.
 */
using System;
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace App
{
	public partial class TransferOrderMenuLauncher : IMenuLauncher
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

				mni = mainForm.MainMenu.FindMenuItem(MenuItems.MnuTransferOrder, true);
				if (mni == null)
				{
					mni = osi.CreateMenuItem(MenuItems.MnuTransferOrder, GetTransferMenuTitle);
					mni.SetImage(StringTable.GetString241());
					mni.Activated += new EventHandler(ShowTransferOrderPage);
					// The anchor id comes from the string table rather than from a MenuItems
					// constant.
					mainForm.MainMenu.InsertAfter(StringTable.GetString313(), mni, false);
				}
				mni = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditTransferOrder, true);
				if (mni == null)
				{
					mni = osi.CreateMenuItem(MenuItems.MnuEditTransferOrder, GetTransferMenuTitle);
					mni.SetImage(StringTable.GetString241());
					mni.Activated += new EventHandler(EditTransferOrder_Activated);
					mainForm.MainMenu.InsertAfter(StringTable.GetString314(), mni, false);
				}

				mni = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintTransferOrder, true);

				RestrictionNode restrictionNodeReprint = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintTransferOrder) ??
										new RestrictionNode(MenuItems.MnuReprintTransferOrder, GetTransferMenuTitle);

				if (mni == null)
				{
					mni = osi.CreateMenuItem(MenuItems.MnuReprintTransferOrder, GetTransferMenuTitle);
					mni.SetImage(StringTable.GetString241());
					mni.Activated += new EventHandler(ReprintTransferOrder_Activated);
					mainForm.MainMenu.InsertAfter(StringTable.GetString315(), mni, false);
				}
				OSIntegration osiRep = PresentationDomain.OSIntegration;

				ReportEntryNode repNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepTransferOrder);

				if (repNode == null)
				{
					repNode = new ReportEntryNode(MenuItems.MnuRepTransferOrder, typeof(TransferOrderReport));
					PresentationDomain.ReportsTree.InsertAfter(MenuItems.MnuRepPurchaseOrder, repNode);
				}

				MenuItemBase mnRep = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepTransferOrder, true);

				if (mnRep == null)
				{
					// The report title is a string-table pattern formatted with the translated
					// transfer-order title.
					mnRep = osiRep.CreateMenuItem(MenuItems.MnuRepTransferOrder, delegate
						{ return string.Format(StringTable.GetString428(), Translator.GetString(StringTable.GetString317())); }
					).OnActivated(new EventHandler(ReprintTransferOrder));
				}

				// This insert runs whether or not the report item already existed.
				mainForm.MainMenu.InsertAfter(MenuItems.MnuRepPurchaseOrder, mnRep, false);
				// Restrictions are refreshed once, after every menu change above.
				mainForm.RefreshRestrictions(true);
			}
		}

		public void ShowTransferOrderPage(object sender, EventArgs e)
		{
			int idx;
			// idx stays below PagesCount only when an open page is exactly a WbpTransferOrder.
			// Otherwise it ends at PagesCount and a fresh page is opened; for example, 2 pages
			// without a match leave idx at 2.
			for (idx = 0; idx < PresentationDomain.MainForm.WorkBook.PagesCount; idx++)
			{
				Warehouse.Component.WorkBook.WorkBookPage wbp = PresentationDomain.MainForm.WorkBook.GetPageAt(idx);
				if (wbp.GetType() == typeof(WbpTransferOrder))
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = wbp;
					break;
				}
			}
			if (idx >= PresentationDomain.MainForm.WorkBook.PagesCount)
				PresentationDomain.MainForm.AddNewPage(new WbpTransferOrder());
		}

		/// <summary>
		/// The activating menu item is passed as sender and the other three arguments are null.
		/// </summary>
		public void ReprintTransferOrder(object sender, EventArgs e)
		{
			PresentationDomain.CreateReport(sender, null, null, null);
		}

		/// <summary>
		/// Used as the title source for the transfer-order menu items and the reprint restriction
		/// node.
		/// </summary>
		internal static string GetTransferMenuTitle()
		{
			return Translator.GetString(StringTable.GetString317(), null);
		}
	}
}
