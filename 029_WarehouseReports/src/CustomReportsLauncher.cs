using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace Warehouse.Reports
{
	/// <summary>
	/// Plugs into the Reports menu and keeps a "Custom reports" submenu in sync with the
	/// definitions stored in the database.
	/// </summary>
	[ValtaTro.Addins.Extension ("/Warehouse/Presentation/Menu")]
	public class CustomReportsLauncher : IMenuLauncher
	{
		public const string MenuName = "mnuRepCustom";
		public const string ManageMenuName = "mnuRepCustomManage";
		private const string SeparatorName = "mnuRepCustomSeparator";

		private static FrmMain mainForm;

		public void Initialize (FrmMain form)
		{
			// The caption is translated each time it is asked for, so it follows the current
			// language.
			string Translate () => Translator.GetString ("Custom reports");

			// Returns early when the submenu already exists, so a second call does not add a
			// second one.
			if (form == null || form.MainMenu.FindMenuItem (MenuName, true) != null)
				return;
			mainForm = form;

			MenuItemBase menu = PresentationDomain.OSIntegration.CreateMenuItem (MenuName, Translate);
			menu.SetImage ("Report.png");

			// Place the submenu right after the dashboard entry in the Reports menu.
			string target = form.MainMenu.FindMenuItem ("mnuRepDashboard", true) != null ? "mnuRepDashboard" : "mnuRepLast";
			form.MainMenu.InsertAfter (target, menu);

			// Register the submenu as a restrictable item at the same place.
			BusinessDomain.RestrictionTree.InsertAfter (target, new RestrictionNode (MenuName, Translate));

			// Rebuilt on the idle loop, since the report list depends on the connected database.
			BusinessDomain.DatabaseConnected += (sender, e) =>
				GLib.Idle.Add (() => {
					RebuildMenu ();
					return false;
				});
			RebuildMenu ();
		}

		/// <summary>
		/// Replaces the "Custom reports" submenu with the reports stored in the database.
		/// </summary>
		public static void RebuildMenu ()
		{
			if (mainForm == null)
				return;
			MenuItemBase submenu = mainForm.MainMenu.FindMenuItem (MenuName, true);
			if (submenu == null)
				return;

			OSIntegration os = PresentationDomain.OSIntegration;
			RestrictionNode restrictions = BusinessDomain.RestrictionTree.FindNode (MenuName);
			ReportEntryNode printPreviewTree = PresentationDomain.ReportsTree;

			List<CustomReportDefinition> definitions = BusinessDomain.DataAccessProvider != null
				? CustomReportDefinition.GetAll (true) : new List<CustomReportDefinition> ();
			HashSet<string> currentNames = new HashSet<string> (definitions.Select (d => d.MenuName));

			string TranslateManage () => Translator.GetString ("Manage custom reports...");
			MenuItemBase manageItem = null;

			// Drop the items of reports that no longer exist, as well as the separator and the
			// manage item, which are added again at the end.
			List<MenuItemBase> existing = submenu.SubItems.ToList ();
			foreach (MenuItemBase item in existing) {
				// The manage item is kept and reused, so its handler is not attached twice.
				if (item.Name == ManageMenuName)
					manageItem = item;
				if (!currentNames.Contains (item.Name) || item.Name == ManageMenuName
				    || item.Name == SeparatorName)
					submenu.SubItems.Remove (item);

				// Clear the restriction and report tree entries of every item; the current
				// ones are added again below.
				restrictions?.RemoveNode (item.Name);
				printPreviewTree?.RemoveNode (item.Name);
			}

			foreach (CustomReportDefinition definition in definitions) {
				long id = definition.Id;

				// Only add what is missing, so the user's arrangement of the items survives.
				MenuItemBase item = submenu.SubItems.FindMenuItem (definition.MenuName, true);
				if (item == null) {
					// The id is captured instead of the definition, so the caption and the run
					// always read the stored report as it is now.
					item = os.CreateMenuItem (definition.MenuName, () => CustomReportDefinition.GetById (id)?.Name ?? string.Empty);
					item.Activated += (sender, e) => Run (CustomReportDefinition.GetById (id));
					submenu.SubItems.Add (item);
				} else
					item.Text = definition.Name;

				// Refresh the restriction and report tree entries too, so a renamed report
				// also shows the new name there.
				restrictions?.Children.Add (new RestrictionNode (definition.MenuName, () => CustomReportDefinition.GetById (id)?.Name ?? string.Empty));
				printPreviewTree?.Children.Add (new ReportEntryNode (definition.MenuName, new object [] { id },
					typeof (CustomReportQuery)));
			}
			// The separator only appears when at least one report is listed above the manage item.
			if (definitions.Count > 0)
				submenu.SubItems.Add (os.CreateSeparator (SeparatorName));

			if (manageItem == null) {
				manageItem = os.CreateMenuItem (ManageMenuName, TranslateManage);
				manageItem.Activated += (sender, e) => Manage ();
			}
			// Added last on every rebuild, so the manage item always sits at the bottom.
			submenu.SubItems.Add (manageItem);
			restrictions?.Children.Add (new RestrictionNode (ManageMenuName, TranslateManage));

			// Applies the rebuilt restriction entries to the menu items.
			mainForm.MainMenu.ReloadRestrictions ();
		}

		/// <summary>
		/// Opens the dialog to manage the custom reports and refreshes the menu afterwards.
		/// </summary>
		public static void Manage ()
		{
			using (CustomReportsDialog dlg = new CustomReportsDialog ())
				dlg.Run ();
			// Rebuilt after closing, since reports may have been added, renamed or deleted.
			RebuildMenu ();
		}

		public static void Run (CustomReportDefinition definition)
		{
			if (definition == null)
				return;
			try {
				// With AskFilters the generic report window is opened by id so the user can set
				// filters; otherwise the report runs at once in a new page.
				if (definition.AskFilters) {
					PresentationDomain.CreateReport (null, typeof (CustomReportQuery), new object [] { definition.Id }, definition.Name);
					return;
				}

				CustomReportQuery query = new CustomReportQuery (definition);
				WbpReportResult wbp = new WbpReportResult (query.ExecuteReport (true), definition.Visualizer) {
					Title = definition.Name,
					ReportTypeName = query.ReportTypeName,
					ReportQuery = query,
					DocumentFormName = definition.FormName
				};
				PresentationDomain.MainForm.AddNewPage (wbp);
			} catch (Exception ex) {
				Warehouse.Business.ErrorHandling.LogException (ex, Warehouse.Business.ErrorSeverity.Error);
				MessageError.ShowDialog (ex.Message, Warehouse.Business.ErrorSeverity.Error, ex, Warehouse.Business.MessageButtons.OK);
			}
		}
	}
}
