/*
 * Lists the stored custom report definitions in a grid and lets the user create, copy from a
 * template, edit, delete or run them. Each grid row keeps, in a hidden fourth store column, its
 * position in a parallel list of definitions, so the selected row maps back to its definition.
 * Reload clears and refills the store and the list together, and every action that saves or
 * deletes calls it afterwards. New and Edit save only when the edit dialog returns OK. RunSelected
 * closes this dialog after the launcher has started the report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Visualization;
using Translator = Warehouse.Business.Translator;

namespace Warehouse.Reports
{
	/// <summary>
	/// Manages the custom reports: lists them, creates new ones, and runs, edits or deletes
	/// the selected one.
	/// </summary>
	public class CustomReportsDialog : Dialog
	{
		private readonly TreeView list;
		/// <summary>
		/// Columns are name, "based on" text, "shown as" text and an index into definitions; only
		/// the first three get visible columns.
		/// </summary>
		private readonly ListStore store = new ListStore (typeof (string), typeof (string), typeof (string), typeof (int));
		/// <summary>
		/// Parallel to the store rows: Reload appends to both in step, so the index in store column
		/// 3 is the position here.
		/// </summary>
		private readonly List<CustomReportDefinition> definitions = new List<CustomReportDefinition> ();
		private readonly Button btnEdit;
		private readonly Button btnDelete;
		private readonly Button btnRun;

		public CustomReportsDialog ()
		{
			Title = Translator.GetString ("Custom reports");
			Modal = true;
			TransientFor = Component.ComponentHelper.TopWindow;
			DefaultWidth = 640;
			DefaultHeight = 420;

			list = new TreeView (store) { Name = "listCustomReports", HeadersVisible = true, Vexpand = true, Hexpand = true };
			AddColumn (Translator.GetString ("Name"), 0, true);
			AddColumn (Translator.GetString ("Based on"), 1, true);
			AddColumn (Translator.GetString ("Shown as"), 2, false);
			list.Selection.Changed += (o, e) => UpdateButtons ();
			// Activating a row, for example by double-clicking it, does the same as the Edit
			// button.
			list.RowActivated += (o, e) => Edit ();

			ScrolledWindow scroll = new ScrolledWindow () {
				Child = list, HscrollbarPolicy = PolicyType.Automatic, VscrollbarPolicy = PolicyType.Automatic,
				Vexpand = true, Hexpand = true, WidthRequest = 460, HeightRequest = 320
			};

			Box buttons = new Box (Orientation.Vertical, 4) { MarginStart = 8, Hexpand = false, Valign = Align.Start };
			buttons.Append (MakeButton ("New.png", Translator.GetString ("New"), "btnCustomNew", (o, e) => New ()));
			buttons.Append (MakeButton ("Report.png", Translator.GetString ("Templates..."), "btnCustomTemplates", (o, e) => FromTemplate ()));
			btnEdit = MakeButton ("Edit.png", Translator.GetString ("Edit"), "btnCustomEdit", (o, e) => Edit ());
			buttons.Append (btnEdit);
			btnDelete = MakeButton ("Delete.png", Translator.GetString ("Delete"), "btnCustomDelete", (o, e) => Delete ());
			buttons.Append (btnDelete);
			btnRun = MakeButton ("Report.png", Translator.GetString ("Run"), "btnCustomRun", (o, e) => RunSelected ());
			buttons.Append (btnRun);

			Box content = new Box (Orientation.Horizontal, 0) { MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };
			content.Append (scroll);
			content.Append (buttons);
			ContentArea.Append (content);

			AddButton (Translator.GetString ("Close"), ResponseType.Close);
			content.ShowAll ();
			// Reload runs last because it calls UpdateButtons, which needs all three buttons
			// already assigned.
			Reload ();
		}

		private void AddColumn (string title, int index, bool expand)
		{
			CellRendererText cell = new CellRendererText () { Ellipsize = Pango.EllipsizeMode.End };
			TreeViewColumn column = new TreeViewColumn () { Title = title, Expand = expand, Resizable = true };
			column.PackStart (cell, true);
			// Binds the cell's text to the given store column.
			column.AddAttribute (cell, "text", index);
			list.AppendColumn (column);
		}

		private static Button MakeButton (string icon, string text, string name, EventHandler onClick)
		{
			Box content = new Box (Orientation.Horizontal, 4);
			content.Append (Presentation.FormHelper.LoadImage (icon, 20, 20));
			content.Append (new Label () { Text = text, Xalign = 0 });
			Button button = new Button () { Child = content, Name = name, WidthRequest = 120 };
			button.Clicked += onClick;
			return button;
		}

		private void Reload ()
		{
			store.Clear ();
			definitions.Clear ();

			foreach (CustomReportDefinition definition in CustomReportDefinition.GetAll (true)) {
				// Stays null when BaseMenuName is empty, when there is no reports tree or when no
				// node matches.
				ReportEntryNode reportNode = string.IsNullOrEmpty (definition.BaseMenuName)
					? null : PresentationDomain.ReportsTree?.FindNode (definition.BaseMenuName);
				// A custom query shows its caption; otherwise the found report's name, or the raw
				// BaseMenuName when no node was found.
				string basedOn = definition.IsCustomQuery
					? Translator.GetString ("Custom query") + ": " + CustomReportEditDialog.QueryCaption (definition.CustomQuery)
					: reportNode != null ? CustomReportEditDialog.ReportName (reportNode) : definition.BaseMenuName;
				// Any visualizer other than ChartVisualizer is labelled "Table".
				string shownAs = definition.Visualizer.GetVisualizerType () == typeof (ChartVisualizer)
					? Translator.GetString ("Chart") : Translator.GetString ("Table");
				// definitions.Count, read before the Add, is this row's index: the first row
				// stores 0, the second 1.
				store.AppendValues (definition.Name, basedOn, shownAs, definitions.Count);
				definitions.Add (definition);
			}
			UpdateButtons ();
		}

		private CustomReportDefinition Selected
		{
			get {
				if (!list.Selection.GetSelected (out TreeIter iter))
					return null;
				int index = (int) store.GetValue (iter, 3);
				// An index outside the list yields null, as does having no selected row.
				return index >= 0 && index < definitions.Count ? definitions [index] : null;
			}
		}

		private void UpdateButtons ()
		{
			bool active = Selected != null;
			btnEdit.Sensitive = active;
			btnDelete.Sensitive = active;
			btnRun.Sensitive = active;
		}

		private void New ()
		{
			CustomReportDefinition definition = new CustomReportDefinition ();
			using (CustomReportEditDialog dlg = new CustomReportEditDialog (definition)) {
				// On any response but OK the new definition is dropped unsaved.
				if ((int) dlg.Run () != (int) ResponseType.Ok)
					return;
			}
			definition.Save ();
			Reload ();
		}

		/// <summary>
		/// Lets the user pick one of the built-in templates and adds that report (with a
		/// suggested, non-clashing name) to the custom reports, ready to be adjusted.
		/// </summary>
		private void FromTemplate ()
		{
			CustomReportTemplate template = ChooseTemplate ();
			if (template == null)
				return;

			// Names are compared ignoring case in the current culture. If "Sales" and "Sales (2)"
			// are taken, the loop tries "Sales (2)" and then settles on "Sales (3)".
			HashSet<string> taken = new HashSet<string> (CustomReportDefinition.GetAll (false).Select (d => d.Name),
				StringComparer.CurrentCultureIgnoreCase);
			string name = template.Name ();
			int suffix = 2;
			while (taken.Contains (name)) {
				// The suffix is added to a fresh template name each time, so the result never
				// becomes "Sales (2) (3)".
				name = template.Name () + " (" + suffix + ")";
				suffix++;
			}

			CustomReportDefinition definition;
			// If the template fails to build, the error is logged and shown and nothing is saved.
			try {
				definition = template.Create (name);
			} catch (Exception ex) {
				Warehouse.Business.ErrorHandling.LogException (ex, Warehouse.Business.ErrorSeverity.Error);
				MessageError.ShowDialog (ex.Message, Warehouse.Business.ErrorSeverity.Error, ex, Warehouse.Business.MessageButtons.OK);
				return;
			}
			definition.Save ();
			Reload ();

			// Keep the new item selected, so editing or running it is one click away.
			int index = definitions.FindIndex (d => d.Id == definition.Id);
			// Reload refills the rows in the order of definitions, so the found position is also
			// the row number.
			if (index >= 0 && store.IterNthChild (out TreeIter iter, index))
				list.Selection.SelectIter (iter);
		}

		private CustomReportTemplate ChooseTemplate ()
		{
			IList<CustomReportTemplate> templates = CustomReportTemplates.All;

			ListStore templateStore = new ListStore (typeof (string), typeof (string), typeof (int));
			// The hidden third column holds the template's index in templates.
			for (int i = 0; i < templates.Count; i++)
				templateStore.AppendValues (templates [i].Name (), templates [i].Description (), i);

			TreeView view = new TreeView (templateStore) { Name = "listCustomTemplates", HeadersVisible = true, Vexpand = true, Hexpand = true };
			// The name column ellipsizes without wrapping; the description column expands and
			// wraps words at 420 pixels.
			foreach ((string title, int index, bool expand) in new [] {
				(Translator.GetString ("Name"), 0, false), (Translator.GetString ("What it shows"), 1, true) }) {
				CellRendererText cell = new CellRendererText () {
					Ellipsize = expand ? Pango.EllipsizeMode.None : Pango.EllipsizeMode.End,
					WrapMode = Pango.WrapMode.Word,
					WrapWidth = expand ? 420 : -1
				};
				TreeViewColumn column = new TreeViewColumn () { Title = title, Expand = expand, Resizable = true };
				column.PackStart (cell, true);
				column.AddAttribute (cell, "text", index);
				view.AppendColumn (column);
			}

			Dialog dialog = new Dialog () {
				Title = Translator.GetString ("Report templates"), Modal = true, TransientFor = this,
				DefaultWidth = 720, DefaultHeight = 460
			};
			// Activating a row counts as pressing Create.
			view.RowActivated += (o, e) => dialog.Respond (ResponseType.Ok);
			// The first template is preselected so Create works at once; with no templates nothing
			// is selected and the method returns null.
			if (templateStore.GetIterFirst (out TreeIter first))
				view.Selection.SelectIter (first);

			Box content = new Box (Orientation.Vertical, 6) { MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };
			content.Append (new Label () { Text = Translator.GetString ("Choose a report to add it to your custom reports. You can edit it afterwards like any other."), Xalign = 0, Wrap = true });
			content.Append (new ScrolledWindow () {
				Child = view, HscrollbarPolicy = PolicyType.Never, VscrollbarPolicy = PolicyType.Automatic,
				Vexpand = true, Hexpand = true
			});
			dialog.ContentArea.Append (content);
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("Create"), ResponseType.Ok).Name = "btnCustomTemplateCreate";
			content.ShowAll ();

			CustomReportTemplate template = null;
			DialogBase.PushModalDialog (dialog, "CustomReportTemplates");
			try {
				// A template is returned only for an OK response with a selected row.
				if (WidgetCompat.Run (dialog) == (int) ResponseType.Ok && view.Selection.GetSelected (out ITreeModel model, out TreeIter iter))
					template = templates [(int) model.GetValue (iter, 2)];
			} finally {
				// The modal registration is popped and the dialog destroyed on every path,
				// including an exception.
				DialogBase.PopModalDialog (dialog, "CustomReportTemplates");
				dialog.Hide ();
				dialog.Destroy ();
			}
			return template;
		}

		private void Edit ()
		{
			CustomReportDefinition definition = Selected;
			if (definition == null)
				return;

			// Edit a copy, so cancelling leaves the saved report untouched.
			CustomReportDefinition copy = definition.Clone ();
			using (CustomReportEditDialog dlg = new CustomReportEditDialog (copy)) {
				if ((int) dlg.Run () != (int) ResponseType.Ok)
					return;
			}
			// Only the edited copy is saved; Reload then replaces every listed definition with
			// freshly loaded ones.
			copy.Save ();
			Reload ();
		}

		private void Delete ()
		{
			CustomReportDefinition definition = Selected;
			if (definition == null)
				return;

			// Deletion goes ahead only on a Yes answer.
			if ((int) Message.ShowDialog (Translator.GetString ("Custom reports"), string.Empty,
				    string.Format (Translator.GetString ("Delete the report \"{0}\"?"), definition.Name),
				    "Question.png",
				    Warehouse.Business.MessageButtons.YesNo) != (int) ResponseType.Yes)
				return;

			definition.Delete ();
			Reload ();
		}

		private void RunSelected ()
		{
			CustomReportDefinition definition = Selected;
			if (definition == null)
				return;

			// RebuildMenu first refreshes the submenu, restriction and report-tree entries from
			// the database, so they reflect changes made here. Responding with Close then ends the
			// loop in Run.
			Hide ();
			CustomReportsLauncher.RebuildMenu ();
			CustomReportsLauncher.Run (definition);
			Respond (ResponseType.Close);
		}

		/// <summary>
		/// Hides Dialog.Run and registers this dialog as modal for the duration of the loop. The
		/// finally block unregisters and hides it even when the loop throws.
		/// </summary>
		public new ResponseType Run ()
		{
			DialogBase.PushModalDialog (this, "CustomReports");
			try {
				return (ResponseType) WidgetCompat.Run (this);
			} finally {
				DialogBase.PopModalDialog (this, "CustomReports");
				Hide ();
			}
		}
	}
}
