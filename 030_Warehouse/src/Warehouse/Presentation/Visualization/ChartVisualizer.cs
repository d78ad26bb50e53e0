using System;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Data;

namespace Warehouse.Presentation.Visualization
{
	/// <summary>
	/// Shows a report's result as a bar chart: a bar per row, labelled by the first column, as long as
	/// its last column's value (a row of block characters).
	/// </summary>
	public class ChartVisualizer : ScrolledWindow
	{
		public ChartVisualizer (DataQueryResult result)
		{
			Box bars = new Box (Orientation.Vertical, 4) { MarginStart = 12, MarginEnd = 12, MarginTop = 12 };
			var rows = result.Result.Select (r => (label: Convert.ToString (r.Values.FirstOrDefault (), CultureInfo.CurrentCulture),
				value: r.Values.Length > 1 && r.Values [r.Values.Length - 1] is IConvertible c ? c.ToDouble (CultureInfo.InvariantCulture) : 0)).ToList ();
			double max = rows.Select (r => Math.Abs (r.value)).DefaultIfEmpty (0).Max ();
			foreach (var row in rows) {
				Box line = new Box (Orientation.Horizontal, 8);
				line.Append (new Label (row.label) { Xalign = 0, WidthRequest = 200 });
				line.Append (new Label (new string ('\u2588', max > 0 ? (int) Math.Round (40 * Math.Abs (row.value) / max) : 0)) { Xalign = 0, Hexpand = true });
				line.Append (new Label (row.value.ToString ("#,0.##", CultureInfo.CurrentCulture)) { WidthRequest = 100 });
				bars.Append (line);
			}
			Child = bars;
			Vexpand = Hexpand = true;
		}
	}
}
