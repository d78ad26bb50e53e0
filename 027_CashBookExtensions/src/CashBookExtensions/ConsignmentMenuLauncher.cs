/*
 * Plugs consignment features into the main window when Initialize is called with it. It adds
 * new-document, edit and reprint menu groups, each with consignment, sale and return entries, plus
 * a report group, and registers matching restriction and report tree nodes. The document groups
 * are built only when FindMenuItem finds no existing parent, and an existing restriction node is
 * reused. The handlers here open or switch to a consignment page, let the user pick a
 * ConsignmentOut document to open or print, or start one of three reports. The static text getters
 * give menus and restriction nodes the same translated labels.
 */
using System;
using App;
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Presentation.OS;

namespace CashBookExtensions
{
	public partial class ConsignmentMenuLauncher : Warehouse.Presentation.IMenuLauncher
	{
		/// <summary>
		/// Initialize sets this field, and the edit-sale handler later uses it to add pages, so
		/// Initialize must run before that menu is activated.
		/// </summary>
		private Warehouse.Presentation.FrmMain mainForm;

		public void Initialize (Warehouse.Presentation.FrmMain frmMain)
		{
			this.mainForm = frmMain;
			// This OS integration is read once and used to create the new-document items; the edit
			// and reprint groups construct GtkMenuItem directly.
			Warehouse.Presentation.OS.OSIntegration _osIntegration = Warehouse.Presentation.PresentationDomain.OSIntegration;
			// With no main form, nothing is registered at all, not even restriction or report tree
			// nodes.
			if (mainForm != null) {
				Warehouse.Presentation.OS.MenuItemBase _mnuPartsIn = mainForm.MainMenu.FindMenuItem (MenuItems.MnuConsignmentParent, true);
				Warehouse.Business.Entities.RestrictionNode _restMnuConsignmentParent;
				// An existing restriction node is reused; a new node is inserted into the tree
				// only inside the branch where the menu item is also missing.
				_restMnuConsignmentParent = BusinessDomain.RestrictionTree.FindNode (MenuItems.MnuConsignmentParent);
				if (_restMnuConsignmentParent == null)
					_restMnuConsignmentParent = new RestrictionNode (MenuItems.MnuConsignmentParent, GetConsignmentText,
						new RestrictionNode (MenuItems.MnuConsignment, GetConsignmentText, new RestrictionNode[] {  }),
						new RestrictionNode (MenuItems.MnuConsignmentSale, GetConsignmentSaleText, new RestrictionNode[] {  }),
						new RestrictionNode(MenuItems.MnuConsignmentReturn, GetConsignmentReturnText, new RestrictionNode[] {  })
				).RestrictByDefaultFor(new Warehouse.Business.Entities.UserAccessLevel [1]);
				// New-document group: three leaf items that share one image name, nested under a
				// parent item that goes after the entry named by GetString15 in both the
				// restriction tree and the main menu.
				if (_mnuPartsIn == null) {
					Warehouse.Presentation.OS.MenuItemBase _mnuConsignment = _osIntegration.CreateMenuItem (MenuItems.MnuConsignment, GetConsignmentText);
					_mnuConsignment.Activated += mnuAddConsignment_Activated;
					_mnuConsignment.SetImage (StringTable.GetString147 ());
					Warehouse.Presentation.OS.MenuItemBase _mnuSale = _osIntegration.CreateMenuItem (MenuItems.MnuConsignmentSale, GetConsignmentSaleText);
					_mnuSale.Activated += mnuSale_Activated;
					_mnuSale.SetImage (StringTable.GetString147 ());
					Warehouse.Presentation.OS.MenuItemBase _mnuReturn = _osIntegration.CreateMenuItem (MenuItems.MnuConsignmentReturn, GetConsignmentReturnText);

					_mnuReturn.Activated += MnuReturn_Activated;
					_mnuReturn.SetImage (StringTable.GetString147 ());
					_mnuPartsIn = _osIntegration.CreateMenuItem (MenuItems.MnuConsignmentParent, GetConsignmentText, _mnuConsignment, _mnuSale, _mnuReturn);
					_mnuPartsIn.SetImage (StringTable.GetString147 ());
					BusinessDomain.RestrictionTree.InsertAfter (StringTable.GetString15 (), _restMnuConsignmentParent);
					frmMain.MainMenu.InsertAfter (StringTable.GetString15 (), _mnuPartsIn, false);
				}

				// The edit group follows the same find-or-build pattern, but its items are
				// GtkMenuItem instances with labels formatted through GetString428, and it is
				// placed after GetString151.
				Warehouse.Presentation.OS.MenuItemBase mnuEditConsignment = mainForm.MainMenu.FindMenuItem (MenuItems.MnuEditConsignmentParent, true);
				Warehouse.Business.Entities.RestrictionNode _restMnuEditConsignmentParent;
				_restMnuEditConsignmentParent = BusinessDomain.RestrictionTree.FindNode (MenuItems.MnuEditConsignmentParent);
				if (_restMnuEditConsignmentParent == null)
					_restMnuEditConsignmentParent = new RestrictionNode (MenuItems.MnuEditConsignmentParent, GetConsignmentText,
						new RestrictionNode (MenuItems.MnuEditConsignment, GetConsignmentText, new RestrictionNode[] {  }),
						new RestrictionNode (MenuItems.MnuEditConsignmentSale, GetConsignmentSaleText, new RestrictionNode[] {  }),
						new RestrictionNode(MenuItems.MnuEditConsignmentReturn, GetConsignmentReturnText, new RestrictionNode[] {  })
				).RestrictByDefaultFor(new Warehouse.Business.Entities.UserAccessLevel [1]);
				if (mnuEditConsignment == null) {

					// The label is passed as a delegate, not a string, so formatting and
					// translation run only when the delegate is invoked.
					Warehouse.Presentation.OS.MenuItemBase mnuConsignment = new GtkMenuItem(MenuItems.MnuEditConsignment, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString166 ())), false, false, null);
					mnuConsignment.Activated += mnuEditConsignment_Activated;
					mnuConsignment.SetImage(StringTable.GetString147 ());


					Warehouse.Presentation.OS.MenuItemBase _mnuSale = new GtkMenuItem(MenuItems.MnuEditConsignmentSale, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString208 ())), false, false, null);
					_mnuSale.Activated += mnuEditSale_Activated;
					_mnuSale.SetImage(StringTable.GetString147 ());

					Warehouse.Presentation.OS.MenuItemBase _mnuReturn = new GtkMenuItem(MenuItems.MnuEditConsignmentReturn, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString188 ())), false, false, null);
					_mnuReturn.Activated += mnuEditReturn_Activated;
					_mnuReturn.SetImage(StringTable.GetString147 ());

					// The parent is created last because its constructor takes the three finished
					// children.
					mnuEditConsignment =
						new GtkMenuItem(MenuItems.MnuEditConsignmentParent, () => Translator.GetString (StringTable.GetString156 ()),
							false, false, null, mnuConsignment, _mnuSale, _mnuReturn);
					BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString151 (), _restMnuEditConsignmentParent);
					mainForm.MainMenu.InsertAfter(StringTable.GetString151 (), mnuEditConsignment, false);
				}
				// Reprint group: its restriction labels are written inline and match the menu
				// labels, and both the node and the menu go after GetString152.
				Warehouse.Presentation.OS.MenuItemBase mnuReprintConsignment = mainForm.MainMenu.FindMenuItem (MenuItems.MnuReprintConsignmentParent, true);
				Warehouse.Business.Entities.RestrictionNode _restMnuReprintConsignmentParent = BusinessDomain.RestrictionTree.FindNode (MenuItems.MnuReprintConsignmentParent);
				if (_restMnuReprintConsignmentParent == null)
					_restMnuReprintConsignmentParent = new RestrictionNode (MenuItems.MnuReprintConsignmentParent, () => Translator.GetString (StringTable.GetString156 ()),
						new RestrictionNode (MenuItems.MnuReprintConsignment, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString166 ())), new RestrictionNode[] {  }),
						new RestrictionNode (MenuItems.MnuReprintConsignmentSale, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString208 ())), new RestrictionNode[] {  }),
						new RestrictionNode (MenuItems.MnuReprintConsignmentReturn, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString188 ())), new RestrictionNode[] {  })
				).RestrictByDefaultFor (new Warehouse.Business.Entities.UserAccessLevel [1]);
				Warehouse.Business.Entities.RestrictionNode _restMnuReprintConsignmentParent2 = _restMnuReprintConsignmentParent;
				if (mnuReprintConsignment == null) {
 				Warehouse.Presentation.OS.MenuItemBase mnuConsignment = new GtkMenuItem (MenuItems.MnuReprintConsignment, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString166 ())), false, false, null);
 				mnuConsignment.Activated += mnuPrintConsignment_Actived;


 				mnuConsignment.SetImage (StringTable.GetString147 ());

 				Warehouse.Presentation.OS.MenuItemBase _mnuSale = new GtkMenuItem (MenuItems.MnuReprintConsignmentSale, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString208 ())), false, false, null);
 				_mnuSale.Activated += mnuRepintSale_Actived;
 				_mnuSale.SetImage (StringTable.GetString147 ());

 				Warehouse.Presentation.OS.MenuItemBase _mnuReturn = new GtkMenuItem (MenuItems.MnuReprintConsignmentReturn, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString188 ())), false, false, null);
 				_mnuReturn.Activated += mnuRepintReturn_Actived;
 				_mnuReturn.SetImage (StringTable.GetString147 ());

 				mnuReprintConsignment =
	 				new GtkMenuItem (MenuItems.MnuReprintConsignmentParent, () => Translator.GetString (StringTable.GetString156 ()),
	 					false, false, null, mnuConsignment, _mnuSale, _mnuReturn);

				BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString152 (), _restMnuReprintConsignmentParent2);

 				mainForm.MainMenu.InsertAfter (StringTable.GetString152 (), mnuReprintConsignment, false);
				}

				// The report tree node links each report id to its query class
				// (ConsignmentsReport, ConsignmentsFlowReport, ConsigneesDebtReport), and the
				// parent node is given a null type.
				Warehouse.Presentation.OS.OSIntegration integration = Warehouse.Presentation.PresentationDomain.OSIntegration;
				Warehouse.Business.Reporting.ReportEntryNode _reportNodeMnuConsignmentParent = Warehouse.Presentation.PresentationDomain.ReportsTree.FindNode (MenuItems.MnuRepConsignmentParent);
				if (_reportNodeMnuConsignmentParent == null) {
					_reportNodeMnuConsignmentParent = new Warehouse.Business.Reporting.ReportEntryNode (
						MenuItems.MnuRepConsignmentParent, null,
						new Warehouse.Business.Reporting.ReportEntryNode (MenuItems.MnuRepConsignments, typeof(ConsignmentsReport)),
						new Warehouse.Business.Reporting.ReportEntryNode (MenuItems.MnuRepConsignmentsFlow, typeof(ConsignmentsFlowReport)),
						new Warehouse.Business.Reporting.ReportEntryNode (MenuItems.MnuRepConsigneesDebt, typeof(ConsigneesDebtReport))
					);
					Warehouse.Presentation.PresentationDomain.ReportsTree.InsertAfter (StringTable.GetString153 (), _reportNodeMnuConsignmentParent);
				}
				// The report menu is searched for and built separately from the report tree node,
				// and each is created only when missing.
				Warehouse.Presentation.OS.MenuItemBase _report_mnuParent = mainForm.MainMenu.FindMenuItem (MenuItems.MnuRepConsignmentParent, true);
				if (_report_mnuParent == null) {
					_report_mnuParent = integration.CreateMenuItem (
						MenuItems.MnuRepConsignmentParent, () => Translator.GetString (StringTable.GetString156 ()),
						integration.CreateMenuItem (MenuItems.MnuRepConsignments, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString156 ()))).OnActivated (mnuRepConsignments_Activated),
						integration.CreateMenuItem (MenuItems.MnuRepConsignmentsFlow, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString429 ()))).OnActivated (mnuRepConsignmentsFlow_Activated),
						integration.CreateMenuItem (MenuItems.MnuRepConsigneesDebt, () => string.Format (StringTable.GetString428 (), Translator.GetString (StringTable.GetString430 ()))).OnActivated (mnuRepConsigneesDebt_Activated)
					);
				}
				// Unlike the other groups, this insert runs whether the report menu was found or
				// newly built.
				mainForm.MainMenu.InsertAfter (StringTable.GetString153 (), _report_mnuParent, true);
			}
		}


		/// <summary>
		/// Reuses an open WbpConsignmentIn page if there is one. Pages are compared by exact type,
		/// so a subclass page would not match, and the first match becomes the current page. A new
		/// page is added only when none matches.
		/// </summary>
		private void mnuAddConsignment_Activated (object? ea, EventArgs e)
		{
			for (int i = 0; i < Warehouse.Presentation.PresentationDomain.MainForm.WorkBook.PagesCount; i++) {
				Warehouse.Component.WorkBook.WorkBookPage _page = Warehouse.Presentation.PresentationDomain.MainForm.WorkBook.GetPageAt (i);
				if (_page.GetType () == typeof(WbpConsignmentIn)) {
					Warehouse.Presentation.PresentationDomain.MainForm.WorkBook.CurrentPage = _page;
					return;
				}
			}
			Warehouse.Presentation.PresentationDomain.MainForm.AddNewPage (new WbpConsignmentIn ());
		}


		/// <summary>
		/// Lets the user pick a ConsignmentOut document in preview mode. On OK it opens a page for
		/// the selected id, read-only when the dialog says so. An OperationNotFoundException is
		/// caught and ignored, so no page opens and no message is shown.
		/// </summary>
		private void mnuEditSale_Activated (object? ea, EventArgs e)
		{
		using (Warehouse.Presentation.Dialogs.ChooseSale choose = new Warehouse.Presentation.Dialogs.ChooseSale (true, Warehouse.Presentation.DocumentChoiceType.Preview, Warehouse.Data.OperationType.ConsignmentOut))
		{
 		if (choose.Run() == (int)Gtk.ResponseType.Ok)
 		{
	 		try
	 		{
 				mainForm.AddNewPage(
		 			(Warehouse.Presentation.WbpOperationBase) new MenuIds (choose.SelectedItem.Id)
		 				.SetReadOnly (choose.ReadOnlyView));
	 		}
	 		catch (Warehouse.Business.Operations.OperationNotFoundException)
	 		{
	 		}
 		}
 		}
		}


		/// <summary>
		/// Reprint picks a ConsignmentOut document in direct mode, loads its details first, then
		/// wraps it in a SaleReceipt for print preview. Any exception is shown in an error dialog
		/// instead of leaving the menu event.
		/// </summary>
		private void mnuRepintSale_Actived (object? ea, EventArgs e)
		{
		using (Warehouse.Presentation.Dialogs.ChooseSale choose = new Warehouse.Presentation.Dialogs.ChooseSale (true, Warehouse.Presentation.DocumentChoiceType.Direct, Warehouse.Data.OperationType.ConsignmentOut))
		{
 		if (choose.Run() == (int)Gtk.ResponseType.Ok)
 		{
			 try
	 		{
		 		choose.SelectedItem.LoadDetails ();
		 		Warehouse.Presentation.FormHelper.PrintPreviewObject (new Warehouse.Business.Entities.SaleReceipt (choose.SelectedItem));
	 		}
	 		catch (System.Exception ex)
	 		{
		 		Warehouse.Presentation.Dialogs.MessageError.ShowDialog (Warehouse.Business.Translator.GetString(
					StringTable.GetString154 ()), Warehouse.Business.ErrorSeverity.Error, ex);
	 		}
 		}
 		}
		}


		/// <summary>
		/// The three report handlers are identical: each forwards its sender unchanged to
		/// CreateReport, with the other arguments null.
		/// </summary>
		private void mnuRepConsignments_Activated (object? ea, EventArgs e)
		{
			Warehouse.Presentation.PresentationDomain.CreateReport (ea, null, null, null);
		}


		private void mnuRepConsignmentsFlow_Activated (object? ea, EventArgs e)
		{
			Warehouse.Presentation.PresentationDomain.CreateReport (ea, null, null, null);
		}


		private void mnuRepConsigneesDebt_Activated (object? ea, EventArgs e)
		{
			Warehouse.Presentation.PresentationDomain.CreateReport (ea, null, null, null);
		}


		/// <summary>
		/// These label getters are shared by menu items and restriction nodes, so both show the
		/// same translated text.
		/// </summary>
		internal static string GetConsignmentText ()
		{
			return Warehouse.Business.Translator.GetString (StringTable.GetString156 ());
		}


		internal static string GetConsignmentSaleText ()
		{
			return Warehouse.Business.Translator.GetString (StringTable.GetString157 ());
		}


		internal static string GetConsignmentReturnText ()
		{
			return Warehouse.Business.Translator.GetString (StringTable.GetString158 ());
		}
	}
}
