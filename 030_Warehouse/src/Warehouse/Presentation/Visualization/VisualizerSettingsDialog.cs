/*
 * Offers a table or a chart for a report's result and lists the result's columns below the choice.
 * On OK, Run stores the choice in the settings collection it was given; Cancel leaves the settings
 * untouched. Because the collection belongs to the caller, the change is seen wherever those
 * settings are read next, such as when a result page picks its visualizer.
 */
using Gtk;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Presentation.Visualization
{
	/// <summary>
	/// Chooses how a report's result is shown, table or chart, over the result's columns.
	/// </summary>
	public class VisualizerSettingsDialog : DialogBase
	{
		private readonly Dialog dialog;
		private readonly VisualizerSettingsCollection settings;
		private readonly ComboBoxText cboVisualizer = new ComboBoxText { Name = "cboVisualizer" };

		public VisualizerSettingsDialog (DataQueryResult result, VisualizerSettingsCollection settings)
		{
			this.settings = settings;
			dialog = new Dialog { Title = Translator.GetString ("Shown as"), Modal = true };
			cboVisualizer.AppendText (Translator.GetString ("Table"));
			cboVisualizer.AppendText (Translator.GetString ("Chart"));
			// Index 1 is the chart; any other stored visualizer type shows as the table.
			cboVisualizer.Active = settings.GetVisualizerType () == typeof (ChartVisualizer) ? 1 : 0;
			Box content = new Box (Orientation.Vertical, 6) { MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };
			content.Append (cboVisualizer);
			content.Append (new Label (string.Join (", ", result.Columns)) { Xalign = 0, Wrap = true });
			dialog.ContentArea.Append (content);
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			Initialize ();
		}

		public override Dialog DialogControl => dialog;

		public override ResponseType Run ()
		{
			ResponseType response = base.Run ();
			if (response == ResponseType.Ok)
				settings.SetVisualizerType (cboVisualizer.Active == 1 ? typeof (ChartVisualizer) : typeof (TableVisualizer));
			return response;
		}
	}
}
