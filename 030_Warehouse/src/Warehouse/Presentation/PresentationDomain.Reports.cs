using System;
using Gtk;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Visualization;

namespace Warehouse.Presentation
{
	public static partial class PresentationDomain
	{
		/// <summary>The reports the program offers, by their menu names.</summary>
		public static ReportEntryNode ReportsTree { get; } = new ReportEntryNode ("mnuReports");

		/// <summary>The caption of a report in the tree: the report's own name, else the node's.</summary>
		public static string GetReportCaption (ReportEntryNode node)
		{
			try {
				return node.Value == null ? node.Name : node.CreateReport ().ReportTypeName ?? node.Name;
			} catch (Exception) {
				return node.Name;
			}
		}

		/// <summary>
		/// Asks for the filters of a new report of the type and opens its result in a new page.
		/// </summary>
		public static void CreateReport (Window parent, Type type, object [] args, string title)
		{
			ReportQueryBase report = (ReportQueryBase) Activator.CreateInstance (type, args);
			DataQuery query;
			using (ReportFilter filter = new ReportFilter (report)) {
				if (parent != null)
					filter.DialogControl.TransientFor = parent;
				filter.SetDataQuery ();
				if (filter.Run () != ResponseType.Ok || (query = filter.GetDataQuery (true)) == null)
					return;
			}
			IReportPresentation presentation = report as IReportPresentation;
			MainForm.AddNewPage (new WbpReportResult (report.ExecuteReport (query), presentation?.VisualizerSettings) {
				Title = title,
				ReportTypeName = report.ReportTypeName,
				ReportQuery = report,
				DocumentFormName = presentation?.DocumentFormName
			});
		}
	}
}
