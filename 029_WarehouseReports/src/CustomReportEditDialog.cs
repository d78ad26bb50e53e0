/*
 * A modal GTK dialog that edits a CustomReportDefinition by writing to it directly. A combo lists
 * a first "custom query" entry and then every runnable report of the reports tree. ApplyBase
 * copies the chosen base into the definition and builds the base report through
 * CustomReportQuery.CreateBaseReport. The filter and view editors then work on that report and
 * store their results in the definition. Changing the base clears the saved filters and view. Run
 * repeats until OK is pressed with a usable base, or until another response, and then copies the
 * name and the ask-filters flag.
 */
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Visualization;

namespace Warehouse.Reports
{
	/// <summary>
	/// Edition of a <see cref="CustomReportDefinition"/>. The design - the saved query,
	/// the filters and the visualizer - only becomes the definition when the user
	/// confirms it, so cancelling leaves everything untouched.
	/// </summary>
	public class CustomReportEditDialog : Dialog
	{
		/// <summary>
		/// Written as each sub-dialog confirms; the name and AskFilters are written only when Run
		/// accepts OK.
		/// </summary>
		readonly CustomReportDefinition definition;
		readonly Gtk.Entry txtName = new Gtk.Entry() { Name = "txtCustomName", Hexpand = true };
		readonly Gtk.ComboBoxText cboReport = new Gtk.ComboBoxText() { Name = "cboCustomBase", Hexpand = true };
		readonly Gtk.CheckButton chkAskFilters = new Gtk.CheckButton() { Label = Translator.GetString("Ask for the filters when running (the saved ones are preset)"), Name = "chkCustomAsk" };
		readonly Label lblQuery = new Label() { Xalign = 0, Hexpand = true, Ellipsize = Pango.EllipsizeMode.End };
		readonly Label lblFilters = new Label() { Xalign = 0, Hexpand = true };
		readonly Label lblVisualizer = new Label() { Xalign = 0, Hexpand = true };
		/// <summary>
		/// Holds the caption label and the box of the query row, which UpdateLabels shows only
		/// while the designer entry is selected.
		/// </summary>
		readonly Widget[] queryRow;

		/// <summary>
		/// Holds the name last filled in automatically; while the name box still equals it, a
		/// change of base replaces it, but text typed by hand is kept.
		/// </summary>
		string nameFromReport;

		/// <summary>
		/// Combo entry i + 1 maps to reports[i]; entry 0 is the designer.
		/// </summary>
		readonly List<ReportEntryNode> reports = new List<ReportEntryNode>();

		public CustomReportEditDialog(CustomReportDefinition definition)
		{
			this.definition = definition;
			Title = Translator.GetString("Custom report");
			Modal = true;
			TransientFor = ComponentHelper.TopWindow;
			DefaultWidth = 560;

			Grid grid = new Grid() { RowSpacing = 6, ColumnSpacing = 8, MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };
			int row = 0;

			Flatten(PresentationDomain.ReportsTree);
			cboReport.AppendText(Translator.GetString("Custom query (designer)"));
			foreach (ReportEntryNode node in reports)
				cboReport.AppendText(ReportName(node));
			// A base that is not listed gives FindIndex -1, so -1 + 1 = 0, and Math.Max raises it
			// to 1, the first listed report rather than the designer.
			cboReport.Active = definition.IsCustomQuery ? 0 : Math.Max(1, reports.FindIndex(r => r.Name == definition.BaseMenuName) + 1);
			cboReport.Changed += (o, e) =>
			{
				// The title follows the report not yet edited by hand.
				definition.Query = null;
				// Saved filters and columns belong to the previous base report, so they are
				// dropped.
				definition.Visualizer = new VisualizerSettingsCollection();
				if (string.IsNullOrEmpty(txtName.Text) || txtName.Text == nameFromReport)
					txtName.Text = nameFromReport = CurrentReportName();
				UpdateLabels();
			};
			Attach(Translator.GetString("Based on"), cboReport, ref grid, ref row);

			Widget queryBox = new Box(Orientation.Horizontal, 6);
			((Box)queryBox).Append(lblQuery);
			Gtk.Button btnQuery = new Gtk.Button() { Label = Translator.GetString("Design..."), Name = "btnCustomDesign" };
			btnQuery.Clicked += (o, e) => DesignQuery();
			((Box)queryBox).Append(btnQuery);
			// Attach returns the caption label, so both the label and the box can be hidden
			// together.
			queryRow = new[] { Attach(Translator.GetString("Query"), queryBox, ref grid, ref row), queryBox };

			// For an existing definition its name becomes nameFromReport, so switching the base
			// still renames it while that name is unchanged.
			if (string.IsNullOrEmpty(definition.Name))
				txtName.Text = nameFromReport = CurrentReportName();
			else
				txtName.Text = nameFromReport = definition.Name;
			Attach(Translator.GetString("Name"), txtName, ref grid, ref row);

			Widget filtersBox = new Box(Orientation.Horizontal, 6);
			((Box)filtersBox).Append(lblFilters);
			Gtk.Button btnFilters = new Gtk.Button() { Label = Translator.GetString("Filters..."), Name = "btnCustomFilters" };
			btnFilters.Clicked += (o, e) => EditFilters();
			((Box)filtersBox).Append(btnFilters);
			Attach(Translator.GetString("Filters"), filtersBox, ref grid, ref row);
			chkAskFilters.Active = definition.AskFilters;
			grid.Attach(chkAskFilters, 0, row++, 2, 1);

			Widget viewBox = new Box(Orientation.Horizontal, 6);
			((Box)viewBox).Append(lblVisualizer);
			Gtk.Button btnView = new Gtk.Button() { Label = Translator.GetString("View..."), Name = "btnCustomView" };
			btnView.Clicked += (o, e) => EditVisualizer();
			((Box)viewBox).Append(btnView);
			Attach(Translator.GetString("Shown as"), viewBox, ref grid, ref row);

			Label hint = new Label()
			{
				Text = Translator.GetString("Print template: run the report and use Document > Design; it is saved as its own template."),
				Xalign = 0,
				Wrap = true,
				MarginTop = 6,
			};
			hint.AddCssClass("axis-muted");
			grid.Attach(hint, 0, row++, 2, 1);

			ContentArea.Append(grid);
			AddButton(Translator.GetString("Cancel"), ResponseType.Cancel);
			Widget btnOK = AddButton(Translator.GetString("OK"), ResponseType.Ok);
			btnOK.Name = "btnCustomOK";
			DefaultResponse = ResponseType.Ok;
			grid.ShowAll();

			UpdateLabels();
		}

		/// <summary>
		/// Walks the tree depth-first, so the combo follows the tree order; nodes without a report
		/// type and custom report nodes are skipped, so a custom report cannot serve as a base.
		/// </summary>
		void Flatten(ReportEntryNode node)
		{
			if (node == null)
				return;
			if (node.Value != null && node.Value != typeof(CustomReportQuery))
				reports.Add(node);
			foreach (ReportEntryNode child in node.Children)
				Flatten(child);
		}

		public static string ReportName(ReportEntryNode node)
		{
			return PresentationDomain.GetReportCaption(node);
		}

		bool IsCustomQuery => cboReport.Active == 0;

		ReportEntryNode CurrentReport
		{
			get
			{
				// With nothing selected Active is -1, so index -2 gives null.
				int index = cboReport.Active - 1;
				return index >= 0 && index < reports.Count ? reports[index] : null;
			}
		}

		string CurrentReportName()
		{
			if (IsCustomQuery)
				return Translator.GetString("Custom query");
			return CurrentReport != null ? ReportName(CurrentReport) : string.Empty;
		}

		/// <summary>
		/// The base report of the current choice, its menu node ready to receive the saved filters.
		/// </summary>
		ReportQueryBase ApplyBase()
		{
			// The base is written into the definition even when it is only needed to open the
			// filters or the view.
			if (IsCustomQuery)
			{
				definition.BaseMenuName = null;
				definition.BaseReportType = typeof(CustomQueryReport).AssemblyQualifiedName;
				definition.HasArg = false;
				definition.Arg = 0;
				return CustomReportQuery.CreateBaseReport(definition);
			}

			ReportEntryNode node = CurrentReport;
			if (node == null)
				return null;
			definition.BaseMenuName = node.Name;
			definition.BaseReportType = node.Value.AssemblyQualifiedName;
			// Only the first argument is kept, converted to long, which CreateBaseReport later
			// passes to the report constructor.
			object[] args = node.Args as object[];
			definition.HasArg = args != null && args.Length > 0;
			definition.Arg = definition.HasArg ? Convert.ToInt64(args[0]) : 0;
			return CustomReportQuery.CreateBaseReport(definition);
		}

		void DesignQuery()
		{
			// The designer works on a copy, so cancelling keeps the previous query; on OK the
			// filters are cleared because they refer to the old columns.
			CustomQueryDefinition query = definition.CustomQuery != null ? definition.CustomQuery.Clone() : new CustomQueryDefinition();
			using (CustomQueryEditor dialog = new CustomQueryEditor(query))
				if (dialog.Run() != ResponseType.Ok)
					return;
			definition.CustomQuery = query;
			definition.Query = null;
			UpdateLabels();
		}

		void EditFilters()
		{
			ReportQueryBase report = ApplyBase();
			if (report == null)
			{
				if (IsCustomQuery)
					MessageError.ShowDialog(Translator.GetString("Design the query first."), ErrorSeverity.Information);
				return;
			}

			using (ReportFilter dialog = new ReportFilter(report))
			{
				// Without saved filters the dialog starts from the report's defaults.
				if (definition.Query != null)
					dialog.SetDataQuery(definition.Query);
				else
					dialog.SetDataQuery();
				if (dialog.Run() != ResponseType.Ok)
					return;
				definition.Query = dialog.GetDataQuery(false);
			}
			UpdateLabels();
		}

		void EditVisualizer()
		{
			ReportQueryBase report = ApplyBase();
			if (report == null)
			{
				if (IsCustomQuery)
					MessageError.ShowDialog(Translator.GetString("Design the query first."), ErrorSeverity.Information);
				return;
			}

			try
			{
				// The report is run with the saved filters so the view dialog sees real columns
				// and data.
				if (definition.Query != null)
					report.SetDataQuery(definition.Query);
				DataQueryResult result = report.ExecuteReport(false);
				using (VisualizerSettingsDialog dialog = new VisualizerSettingsDialog(result, definition.Visualizer))
					dialog.Run();
				// Disposed only after the view dialog has closed, because the dialog reads the
				// result.
				result.Result.Dispose();
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
				MessageError.ShowDialog(ex.Message, ErrorSeverity.Error, ex);
			}
			// Also refreshed after a failure.
			UpdateLabels();
		}

		void UpdateLabels()
		{
			foreach (Widget w in queryRow)
				w.Visible = IsCustomQuery;

			lblQuery.Text = QueryCaption(definition.CustomQuery);
			lblFilters.Text = definition.Query != null ? Translator.GetString("Custom filters") : Translator.GetString("Default filters");
			// Any visualizer type other than ChartVisualizer is shown as Table.
			lblVisualizer.Text = definition.Visualizer.GetVisualizerType() == typeof(ChartVisualizer)
				? Translator.GetString("Chart") : Translator.GetString("Table");
		}

		public static string QueryCaption(CustomQueryDefinition query)
		{
			// A null query or zero columns counts as not designed; otherwise e.g. "Items, 3
			// columns", with the source id used when the source is not found.
			if (query == null || query.Columns.Count == 0)
				return Translator.GetString("Not designed yet");
			CustomQuerySource source = query.Source;
			return string.Format(Translator.GetString("{0}, {1} columns"), source != null ? source.Caption() : query.SourceId, query.Columns.Count);
		}

		public ResponseType Run()
		{
			DialogBase.PushModalDialog(this, "CustomReport");
			try
			{
				while (true)
				{
					// An OK without a usable base shows a message and displays the dialog again
					// with the edits kept.
					ResponseType response = (ResponseType)WidgetCompat.Run(this);
					if (response != ResponseType.Ok)
						return response;
					if (ApplyBase() != null)
						break;
					MessageError.ShowDialog(IsCustomQuery ? Translator.GetString("Design the query first.") : Translator.GetString("Choose a report."), ErrorSeverity.Information);
				}

				// A blank name falls back to the current base's caption.
				definition.Name = string.IsNullOrWhiteSpace(txtName.Text) ? CurrentReportName() : txtName.Text.Trim();
				definition.AskFilters = chkAskFilters.Active;
				return ResponseType.Ok;
			}
			finally
			{
				// Runs on every exit, including Cancel, so the modal stack stays balanced and the
				// dialog is hidden.
				DialogBase.PopModalDialog(this, "CustomReport");
				Hide();
			}
		}

		/// <summary>
		/// Puts the caption in column 0 and the widget in column 1 of the current row, then
		/// advances the row.
		/// </summary>
		static Widget Attach(string caption, Widget widget, ref Grid grid, ref int row)
		{
			Label label = new Label() { Text = caption, Xalign = 0 };
			grid.Attach(label, 0, row, 1, 1);
			grid.Attach(widget, 1, row, 1, 1);
			row++;
			return label;
		}
	}
}
