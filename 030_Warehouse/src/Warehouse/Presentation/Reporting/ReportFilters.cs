using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace Warehouse.Presentation.Reporting
{
	/// <summary>
	/// A filter of a page or dialog: its caption (<see cref="Label"/>) and the widget the user sets it
	/// in (<see cref="EntryWidget"/>); <see cref="FilterChanged"/> tells when the user changed it.
	/// </summary>
	public abstract class ReportFilterBase
	{
		protected ReportFilterBase (bool columnVisible, bool enabled, DataFilterLabel label, params DbField [] fields)
		{
			ColumnVisible = columnVisible;
			FilteredFields = fields;
			Label = new Label (Translator.GetString (label.ToString ())) { Xalign = 0 };
			Label.Sensitive = enabled;
		}

		public Label Label { get; }

		public abstract Widget EntryWidget { get; }

		public DbField [] FilteredFields { get; }

		public bool ColumnVisible { get; set; }

		public event EventHandler FilterChanged;

		protected void OnFilterChanged ()
		{
			FilterChanged?.Invoke (this, EventArgs.Empty);
		}

		public abstract DataFilter GetDataFilter ();

		public abstract void SetDataFilter (DataFilter filter);
	}

	/// <summary>A text the fields contain; no text lets every row pass.</summary>
	public class ReportFilterFind : ReportFilterBase
	{
		private readonly Entry entry = new Entry ();

		public ReportFilterFind (bool columnVisible, bool enabled, DataFilterLabel label, params DbField [] fields)
			: base (columnVisible, enabled, label, fields)
		{
			entry.Sensitive = enabled;
			entry.Changed += (o, e) => OnFilterChanged ();
		}

		public override Widget EntryWidget => entry;

		public string Text { get => entry.Text; set => entry.Text = value ?? string.Empty; }

		public override DataFilter GetDataFilter ()
		{
			string text = entry.Text.Trim ();
			return new DataFilter (text.Length > 0 ? DataFilterLogic.Equal : DataFilterLogic.None, FilteredFields) {
				Values = text.Length > 0 ? new object [] { text } : new object [0], ShowColumns = ColumnVisible
			};
		}

		public override void SetDataFilter (DataFilter filter)
		{
			entry.Text = filter?.Values?.FirstOrDefault ()?.ToString () ?? string.Empty;
		}
	}

	/// <summary>One of a list of values by its code, or any.</summary>
	public class ReportFilterChoose : ReportFilterBase
	{
		private readonly ComboBoxText combo = new ComboBoxText ();
		private KeyValuePair<int, string> [] choices;

		public ReportFilterChoose (bool columnVisible, bool enabled, KeyValuePair<int, string> [] choices, DataFilterLabel label, params DbField [] fields)
			: base (columnVisible, enabled, label, fields)
		{
			combo.Sensitive = enabled;
			SetNewValues (choices);
			combo.Changed += (o, e) => OnFilterChanged ();
		}

		public override Widget EntryWidget => combo;

		/// <summary>Replaces the values offered; the first entry is "any".</summary>
		public void SetNewValues (KeyValuePair<int, string> [] values)
		{
			choices = values ?? new KeyValuePair<int, string> [0];
			combo.RemoveAll ();
			combo.AppendText (Translator.GetString ("All"));
			foreach (var choice in choices)
				combo.AppendText (choice.Value);
			combo.Active = 0;
		}

		public override DataFilter GetDataFilter ()
		{
			int index = combo.Active - 1;
			bool chosen = index >= 0 && index < choices.Length;
			// Without a choice the value is null, which lets every row pass until a caller sets one.
			return new DataFilter (DataFilterLogic.Equal, FilteredFields) {
				Values = new object [] { chosen ? choices [index].Key : (object) null }, ShowColumns = ColumnVisible
			};
		}

		public override void SetDataFilter (DataFilter filter)
		{
			object value = filter?.Logic == DataFilterLogic.Equal ? filter.Values?.FirstOrDefault () : null;
			int index = value == null ? -1 : Array.FindIndex (choices, c => c.Key == Convert.ToInt32 (value));
			combo.Active = index + 1;
		}
	}

	/// <summary>
	/// A period of days: from the start of the first to the end of the last day typed. Its data filter
	/// always holds the two moments (a missing one as null).
	/// </summary>
	public class ReportFilterDateRange : ReportFilterBase
	{
		protected readonly Entry txtFrom = new Entry { Name = "txtDateFrom"};
		protected readonly Entry txtTo = new Entry { Name = "txtDateTo"};
		private readonly Box box = new Box (Orientation.Horizontal, 4);

		public ReportFilterDateRange (bool columnVisible, bool enabled, DataFilterLabel label, params DbField [] fields)
			: base (columnVisible, enabled, label, fields)
		{
			box.Append (txtFrom);
			box.Append (new Label ("-"));
			box.Append (txtTo);
			box.Sensitive = enabled;
			SetRange (BusinessDomain.Today, BusinessDomain.Today);
			txtFrom.Changed += (o, e) => OnFilterChanged ();
			txtTo.Changed += (o, e) => OnFilterChanged ();
		}

		public override Widget EntryWidget => box;

		public void SetRange (DateTime? from, DateTime? to)
		{
			txtFrom.Text = from.HasValue ? BusinessDomain.GetFormattedDate (from.Value) : string.Empty;
			txtTo.Text = to.HasValue ? BusinessDomain.GetFormattedDate (to.Value) : string.Empty;
		}

		public override DataFilter GetDataFilter ()
		{
			DateTime from = BusinessDomain.GetDateValue (txtFrom.Text);
			DateTime to = BusinessDomain.GetDateValue (txtTo.Text);
			return new DataFilter (DataFilterLogic.InRange, FilteredFields) {
				Values = new object [] { from == DateTime.MinValue ? null : from, to == DateTime.MinValue ? null : to.AddDays (1).AddSeconds (-1) },
				ShowColumns = ColumnVisible
			};
		}

		/// <summary>Takes the two moments of the filter, or, when they are missing, the named range in its third value.</summary>
		public override void SetDataFilter (DataFilter filter)
		{
			object [] values = filter?.Values ?? new object [0];
			if (values.Length > 2 && values [2] is FilterDateRange.DateRanges range && values [0] == null && values [1] == null) {
				FilterDateRange named = new FilterDateRange (false, false, default);
				named.SetDateRange (range);
				values = named.Values;
			}
			SetRange (values.ElementAtOrDefault (0) as DateTime?, values.ElementAtOrDefault (1) as DateTime?);
		}
	}

	/// <summary>A period between two moments; in 24-hour mode the same days as <see cref="ReportFilterDateRange"/>.</summary>
	public class ReportFilterDateTimeRange : ReportFilterDateRange
	{
		public ReportFilterDateTimeRange (bool columnVisible, bool enabled, DataFilterLabel label, params DbField [] fields)
			: base (columnVisible, enabled, label, fields)
		{
		}
	}

	/// <summary>The filters of the documents' pages and dialogs, kept by key while the program runs.</summary>
	public static class DocumentQueryState
	{
		private static readonly Dictionary<string, DataQuery> states = new Dictionary<string, DataQuery> ();

		public static bool TryGetByClass (string key, out DataQuery query)
		{
			return states.TryGetValue (key, out query);
		}

		public static void SetByClass (string key, DataQuery query)
		{
			states [key] = query;
		}
	}
}
