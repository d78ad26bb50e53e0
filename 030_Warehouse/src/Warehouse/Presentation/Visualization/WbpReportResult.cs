/*
 * A page that holds a report's result: a header with the row count and an export button, then the
 * visualizer named by the settings. The visualizer is created by reflection, with the result as
 * its only constructor argument.
 */
using System;
using Gtk;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation.Visualization;

namespace Warehouse.Presentation
{
	/// <summary>
	/// A work book page with a report's result, shown by the visualizer its settings name.
	/// </summary>
	public class WbpReportResult : WbpBase
	{
		public WbpReportResult (DataQueryResult result, VisualizerSettingsCollection settings)
		{
			Result = result;
			// Missing settings fall back to a new collection, so GetVisualizerType below always
			// has one to ask.
			Settings = settings ?? new VisualizerSettingsCollection ();
			Label count = new Label (string.Format (Business.Translator.GetString ("{0} rows"), result.Result.Count)) { Xalign = 0, MarginStart = 8, MarginTop = 4, MarginBottom = 4 };
			Button btnExport = new Button { Label = Business.Translator.GetString ("Export..."), Name = "btnExport", Halign = Align.Start, MarginStart = 8 };
			btnExport.Clicked += (o, e) => ReportExport.Run (this);
			Box header = new Box (Orientation.Horizontal, 8);
			header.Append (count);
			header.Append (btnExport);
			Append (header);
			// The visualizer type needs a public constructor that takes the result, and it must be
			// a Widget, as TableVisualizer is.
			Append ((Widget) Activator.CreateInstance (Settings.GetVisualizerType (), result));
		}

		public DataQueryResult Result { get; }

		public VisualizerSettingsCollection Settings { get; }

		public string Title { get; set; }

		public string ReportTypeName { get; set; }

		public ReportQueryBase ReportQuery { get; set; }

		/// <summary>The print template of the report.</summary>
		public string DocumentFormName { get; set; }

		/// <summary>
		/// Falls back from Title to the report type's name, then to an empty string.
		/// </summary>
		public override string PageTitle => Title ?? ReportTypeName ?? string.Empty;
	}
}
