/*
 * Adds write-off entries to the main menu, the restriction tree and the reports tree, and opens or
 * prints write-off pages. Initialize first registers the write-off approval applier, even without
 * a main form. It then creates the operation, edit, reprint and report entries only where a lookup
 * finds none, so repeated calls add no duplicate menu items. Each entry is placed after the
 * matching offer entry, and restrictions are refreshed at the end.
 */
using System;
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;
using Warehouse.Business.Reporting;
using Warehouse.Business.Entities;
using Warehouse.Component;
using App.Localization;

namespace App
{
	public partial class WriteOffMenuLauncher : IMenuLauncher
	{
		public void Initialize(FrmMain mainForm)
		{
			// Registration happens before the null check on mainForm, so the applier is registered
			// even when there is no form.
			Warehouse.Business.Approvals.ApprovalDecisions.RegisterApplier(
				StringTable.GetString343(),
				ApplyWriteOffApproval);
			if (mainForm != null)
			{
				var pf = PresentationDomain.OSIntegration;

				// Add the corresponding menu item
				MenuItemBase mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuWriteOff);
				if (mi == null)
				{
					mi = pf.CreateMenuItem(MenuItems.MnuWriteOff, WriteOffCaption);
					mi.SetImage(StringTable.GetString330());
					mi.Activated += OpenWriteOffPage;
					mainForm.MainMenu.InsertAfter(MenuItems.MnuOffer, mi);
					// The new node is restricted by default for the operator access level and
					// placed after the offer node.
					var newRN = new Warehouse.Business.Entities.RestrictionNode(MenuItems.MnuWriteOff, WriteOffCaption).RestrictByDefaultFor(UserAccessLevel.OPERATOR);
					Warehouse.Business.BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuOffer, newRN);
				}

				// Add the corresponding menu item for edit
				mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditWriteOff);
				// An existing restriction node is reused if one is found, but it is inserted into
				// the tree only when the edit menu item is missing.
				var rnew1 = Warehouse.Business.BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuEditWriteOff) ?? new Warehouse.Business.Entities.RestrictionNode(MenuItems.MnuEditWriteOff, WriteOffCaption);
				if (mi == null)
				{
					mi = pf.CreateMenuItem(MenuItems.MnuEditWriteOff, WriteOffCaption);
					mi.SetImage(StringTable.GetString330());
					mi.Activated += OnMnuEditRequest_Activated;
					mainForm.MainMenu.InsertAfter(MenuItems.MnuEditOffer, mi);
					Warehouse.Business.BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuEditOffer, rnew1);
				}

				// Add the corresponding menu item for print
				mi = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintWriteOff);
				var rnew2 = Warehouse.Business.BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintWriteOff) ?? new Warehouse.Business.Entities.RestrictionNode(MenuItems.MnuReprintWriteOff, WriteOffCaption);
				if (mi == null)
				{
					mi = pf.CreateMenuItem(MenuItems.MnuReprintWriteOff, WriteOffCaption);
					mi.SetImage(StringTable.GetString330());
					mi.Activated += OnMnuPrintRequest_Activated;
					Warehouse.Business.BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuReprintOffer, rnew2);
					mainForm.MainMenu.InsertAfter(MenuItems.MnuReprintOffer, mi);
				}

				var os = PresentationDomain.OSIntegration;
				// The report node ties the write-off report key to the WriteOffReport type and is
				// added only if it is missing.
				var rn = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepWriteOff);
				if (rn == null) //add report node
				{
					rn = new ReportEntryNode(MenuItems.MnuRepWriteOff, typeof(WriteOffReport));
					PresentationDomain.ReportsTree.InsertAfter(MenuItems.MnuRepOffer, rn);
				}

				//Add menu item for report
				var mir = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepWriteOff) ?? os.CreateMenuItem(MenuItems.MnuRepWriteOff, () => string.Format(StringTable.GetString428(), Translator.GetString(StringTable.GetString337()))).OnActivated(PrintWriteOff);
				mainForm.MainMenu.InsertAfter(MenuItems.MnuRepOffer, mir, true);

				// This refresh runs last so that every entry added above is checked against the
				// restrictions.
				mainForm.RefreshRestrictions(); //recheck restrictions
			}
		}

		public void OpenWriteOffPage(object sender, EventArgs e)
		{
			// Looks for an open page whose exact type is ConsignmentsReport, so a subclass would
			// not match. The first match becomes the current page and no new page is added.
			for (int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
			{
				var page = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
				if (page.GetType() == typeof(ConsignmentsReport))
				{
					PresentationDomain.MainForm.WorkBook.CurrentPage = page;
					return;
				}
			}
			PresentationDomain.MainForm.AddNewPage(new ConsignmentsReport());
		}

		public void PrintWriteOff(object sender, EventArgs e)
		{
			// The activated menu item is passed as sender, and the other two arguments are null.
			PresentationDomain.CreateReport(sender, null, null);
		}

		/// <summary>
		/// Passed as a caption delegate, so the translation runs each time the delegate is invoked.
		/// </summary>
		internal static string WriteOffCaption()
		{
			return Translator.GetString(StringTable.GetString337());
		}
	}
}
