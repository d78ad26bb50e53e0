using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Reporting
{
	/// <summary>
	/// A condition of a report on one or more fields, set by the user before the report runs and
	/// handed to the query as a <see cref="DataFilter"/>.
	/// </summary>
	public abstract partial class FilterBase
	{
		protected FilterBase (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
		{
			ColumnVisible = initialCheck;
			Enabled = prependSeparator;
			Label = label;
			FilteredFields = fields;
		}

		public bool ColumnVisible { get; set; }

		/// <summary>Whether the user may change the filter.</summary>
		public bool Enabled { get; set; }

		public DataFilterLabel Label { get; }

		/// <summary>The caption shown instead of the label's.</summary>
		public string CustomLabel { get; set; }

		public string Caption => CustomLabel ?? Translator.GetString (Label.ToString ());

		public DbField [] FilteredFields { get; }

		public DataFilterLogic Logic { get; set; }

		public object [] Values { get; set; } = new object [0];

		public DataFilter GetDataFilter ()
		{
			return new DataFilter (Logic, FilteredFields) { Values = Values, ShowColumns = ColumnVisible };
		}

		public void SetDataFilter (DataFilter filter)
		{
			Logic = filter.Logic;
			Values = filter.Values ?? new object [0];
			ColumnVisible = filter.ShowColumns;
		}

		/// <summary>Whether the filter is on the same fields as the data filter.</summary>
		public bool Matches (DataFilter filter)
		{
			return FilteredFields.Select (f => f.ToString ()).SequenceEqual (filter.FilteredFields.Select (f => f.ToString ()));
		}
	}

	/// <summary>A text the field contains.</summary>
	public class FilterFind : FilterBase
	{
		public FilterFind (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
		}
	}

	/// <summary>A value the field is equal to, or at least.</summary>
	public class FilterCompare : FilterBase
	{
		public FilterCompare (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
		}
	}

	/// <summary>One of a list of values, by its code.</summary>
	public class FilterChoose : FilterBase
	{
		public FilterChoose (bool initialCheck, bool prependSeparator, KeyValuePair<int, string> [] choices, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
			Choices = choices;
		}

		public KeyValuePair<int, string> [] Choices { get; }

		public void SetData (int value)
		{
			Logic = DataFilterLogic.Equal;
			Values = new object [] { value };
		}
	}

	/// <summary>A period of days, from the start of the first to the end of the last.</summary>
	public class FilterDateRange : FilterBase
	{
		public enum DateRanges
		{
			Today,
			ThisMonth,
			ThisYear,
			ThisWeek,
			YesterdayAndToday
		}

		public FilterDateRange (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
		}

		public void SetDateRange (DateRanges range)
		{
			DateTime today = BusinessDomain.Now.Date;
			if (range == DateRanges.ThisWeek || range == DateRanges.YesterdayAndToday) {
				DateTime first = range == DateRanges.ThisWeek ? today.AddDays (-(((int) today.DayOfWeek + 6) % 7)) : today.AddDays (-1);
				SetRange (first, (range == DateRanges.ThisWeek ? first.AddDays (7) : today.AddDays (1)).AddSeconds (-1));
				return;
			}
			DateTime from = range == DateRanges.Today ? today
				: range == DateRanges.ThisMonth ? new DateTime (today.Year, today.Month, 1) : new DateTime (today.Year, 1, 1);
			DateTime to = range == DateRanges.Today ? today
				: range == DateRanges.ThisMonth ? from.AddMonths (1).AddDays (-1) : new DateTime (today.Year, 12, 31);
			SetRange (from, to.AddDays (1).AddSeconds (-1));
		}

		public void SetRange (DateTime from, DateTime to)
		{
			Logic = DataFilterLogic.InRange;
			Values = new object [] { from, to };
		}
	}

	/// <summary>A period between two moments.</summary>
	public class FilterDateTimeRange : FilterDateRange
	{
		public FilterDateTimeRange (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
		}
	}

	/// <summary>The fields a report's rows are sorted by.</summary>
	public partial class Order
	{
		public Order (params DbField [] fields)
		{
			Fields = fields;
		}

		public DbField [] Fields { get; }
	}

	/// <summary>A value from one to another.</summary>
	public class FilterRange : FilterBase
	{
		public FilterRange (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
		}
	}

	/// <summary>A text the field or its group contains.</summary>
	public class FilterGroupFind : FilterFind
	{
		public FilterGroupFind (bool initialCheck, bool prependSeparator, DataFilterLabel label, params DbField [] fields)
			: base (initialCheck, prependSeparator, label, fields)
		{
		}
	}
}
