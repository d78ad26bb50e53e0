/*
 * Builds one row per filter of a report query: a check box that turns the filter on, then either a
 * choice list, one entry, or two entries for a date range. SetDataQuery copies the filters'
 * current logic and values into the rows. GetDataQuery goes the other way: it parses each checked
 * row, writes values and logic back into the filters and asks the report for the resulting query.
 * The rows list pairs each filter with its widgets and is the only state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// Sets a report's filters: a row per filter, on when checked, with its value or period.
	/// </summary>
	public class ReportFilter : DialogBase
	{
		private readonly Dialog dialog;
		private readonly ReportQueryBase report;
		/// <summary>
		/// Built once in the constructor, in the report's filter order. first is null for choice
		/// filters, and second is set only for date ranges.
		/// </summary>
		private readonly List<(FilterBase filter, CheckButton check, Entry first, Entry second, ComboBoxText choice)> rows =
			new List<(FilterBase, CheckButton, Entry, Entry, ComboBoxText)> ();

		public ReportFilter (ReportQueryBase report)
		{
			this.report = report;
			dialog = new Dialog { Title = Translator.GetString ("Filters"), Modal = true };
			Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8, MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };
			int row = 0;
			foreach (FilterBase filter in report.Filters) {
				// The user can't toggle a disabled filter's check, though SetDataQuery may still
				// tick it.
				CheckButton check = new CheckButton { Label = filter.Caption, Sensitive = filter.Enabled };
				Entry first = null, second = null;
				ComboBoxText choice = null;
				Box values = new Box (Orientation.Horizontal, 4);
				if (filter is FilterChoose choose) {
					choice = new ComboBoxText ();
					foreach (var pair in choose.Choices)
						choice.Append (pair.Key.ToString (CultureInfo.InvariantCulture), pair.Value);
					values.Append (choice);
				} else {
					values.Append (first = new Entry ());
					if (filter is FilterDateRange)
						values.Append (second = new Entry ());
				}
				grid.Attach (check, 0, row, 1, 1);
				grid.Attach (values, 1, row++, 1, 1);
				rows.Add ((filter, check, first, second, choice));
			}
			dialog.ContentArea.Append (grid);
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			Initialize ();
		}

		public override Dialog DialogControl => dialog;

		/// <summary>Shows the report's filters as they are set.</summary>
		public void SetDataQuery ()
		{
			foreach (var row in rows) {
				FilterBase filter = row.filter;
				// Checked only when the filter has logic and at least one value; a filter with
				// logic but an empty Values array shows unchecked.
				row.check.Active = filter.Logic != DataFilterLogic.None && filter.Values.Length > 0;
				if (row.choice != null)
					row.choice.ActiveId = filter.Values.Length > 0 ? Convert.ToString (filter.Values [0], CultureInfo.InvariantCulture) : null;
				else
					row.first.Text = filter.Values.Length > 0 ? Format (filter.Values [0]) : string.Empty;
				if (row.second != null)
					row.second.Text = filter.Values.Length > 1 ? Format (filter.Values [1]) : string.Empty;
			}
		}

		/// <summary>Sets the report's filters from the data query and shows them.</summary>
		public void SetDataQuery (DataQuery query)
		{
			report.SetDataQuery (query);
			SetDataQuery ();
		}

		/// <summary>
		/// Sets the report's filters as shown and gives their data query. A value that can't be read turns
		/// its filter off, or, when validate is set, is reported and gives null.
		/// </summary>
		public DataQuery GetDataQuery (bool validate)
		{
			foreach (var row in rows) {
				FilterBase filter = row.filter;
				object [] values = row.check.Active ? Read (row) : null;
				// With validate off, a checked row that can't be read quietly turns its filter off
				// instead.
				if (row.check.Active && values == null && validate) {
					MessageError.ShowDialog (string.Format (Translator.GetString ("The value of \"{0}\" is not valid."), filter.Caption), ErrorSeverity.Warning);
					return null;
				}
				filter.Values = values ?? new object [0];
				// Date ranges match in range, find filters match by containment, and every other
				// filter matches by equality.
				filter.Logic = values == null ? DataFilterLogic.None
					: filter is FilterDateRange ? DataFilterLogic.InRange
					: filter is FilterFind ? DataFilterLogic.Contains : DataFilterLogic.Equal;
			}
			return report.GetDataQuery ();
		}

		private static object [] Read ((FilterBase filter, CheckButton check, Entry first, Entry second, ComboBoxText choice) row)
		{
			if (row.choice != null)
				return int.TryParse (row.choice.ActiveId, out int id) ? new object [] { id } : null;
			string text = row.first.Text.Trim ();
			switch (row.filter) {
			case FilterDateRange _:
				if (!DateTime.TryParse (text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime from) ||
					!DateTime.TryParse (row.second.Text.Trim (), CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime to))
					return null;
				// An end date with no time is stretched to the last second of that day: 5 March
				// 00:00 becomes 5 March 23:59:59, so the whole day is included.
				return new object [] { from, to.TimeOfDay == TimeSpan.Zero ? to.AddDays (1).AddSeconds (-1) : to };
			case FilterCompare _:
				return double.TryParse (text, NumberStyles.Number, CultureInfo.CurrentCulture, out double number) ? new object [] { number } : null;
			default:
				// Any non-empty text is kept as typed; blank text counts as unreadable.
				return text.Length > 0 ? new object [] { text } : null;
			}
		}

		private static string Format (object value)
		{
			return value is DateTime date ? date.ToString ("d", CultureInfo.CurrentCulture) : Convert.ToString (value, CultureInfo.CurrentCulture);
		}
	}
}
