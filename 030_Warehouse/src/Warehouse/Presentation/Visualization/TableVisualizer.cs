/*
 * Turns a query result into a scrollable table in which every cell is text. Values are formatted
 * as the rows are loaded. Each column is captioned with the report field name when its name parses
 * as a DataField, and with the raw name otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;

namespace Warehouse.Presentation.Visualization
{
	/// <summary>
	/// Shows a report's result as a table: one column per result column, captioned by its field.
	/// </summary>
	public class TableVisualizer : ScrolledWindow
	{
		public TableVisualizer (DataQueryResult result)
		{
			// One string column per result column, so each row's formatted values line up with the
			// columns by position.
			ListStore store = new ListStore (result.Columns.Select (c => typeof (string)).ToArray ());
			foreach (var row in result.Result)
				store.AppendValues (row.Values.Select (Format).ToArray ());

			TreeView view = new TreeView (store) { Name = "tblReportResult", HeadersVisible = true, Vexpand = true, Hexpand = true };
			for (int i = 0; i < result.Columns.Length; i++) {
				CellRendererText cell = new CellRendererText ();
				TreeViewColumn column = new TreeViewColumn { Title = ColumnCaption (result.Columns [i]), Resizable = true };
				column.PackStart (cell, true);
				column.AddAttribute (cell, "text", i);
				view.AppendColumn (column);
			}
			Child = view;
			Vexpand = Hexpand = true;
		}

		private static string ColumnCaption (string column)
		{
			return Enum.TryParse (column, out DataField field) ? Translator.GetReportFieldColumnName (new DbField (field)) : column;
		}

		private static object Format (object value)
		{
			switch (value) {
			case null: return string.Empty;
			// Doubles and decimals get group separators and at most two decimals: in an English
			// culture, 1234.5 shows as 1,234.5 and 0.004 as 0.
			case double d: return d.ToString ("#,0.##", CultureInfo.CurrentCulture);
			case decimal m: return m.ToString ("#,0.##", CultureInfo.CurrentCulture);
			default: return Convert.ToString (value, CultureInfo.CurrentCulture);
			}
		}
	}
}
