using System;
using System.Collections.Generic;
using System.Data;

namespace Warehouse.Business
{
	/// <summary>The rows picked of a report and the report they are of (026's receipt exporter prints them).</summary>
	public partial class DataExchangeSet
	{
		/// <summary>The rows picked; none: all of <see cref="Contents"/>.</summary>
		public List<DataRow> Rows { get; } = new List<DataRow> ();

		public Reporting.ReportTable ReportTable { get; set; }
	}

	/// <summary>What an exporter asks besides the exporter itself (026's receipt exporter: no file, its columns).</summary>
	public partial interface IDataExporter
	{
		/// <summary>Whether the export is written to a file the user chooses.</summary>
		bool UsesFile => true;

		/// <summary>A widget of the exporter's own choices for rows like the sample's; null for none.</summary>
		object GetCustomWidget (DataTable sample) => null;
	}

	/// <summary>The helpers 026's exporters call on tables, rows and texts.</summary>
	public static class DataExchangeExtensions
	{
		public static bool IsDeleted (this DataRow row)
		{
			return row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached;
		}

		public static void Apply<T> (this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
				action (item);
		}

		/// <summary>The text centred on a line of the width (cut to it when longer).</summary>
		public static string AlignCenter (this string text, int width)
		{
			text ??= string.Empty;
			if (text.Length >= width)
				return text.Substring (0, Math.Max (0, width));
			return text.PadLeft ((width + text.Length) / 2).PadRight (width);
		}

		extension (DataTable table)
		{
			/// <summary>What the report put beside its rows (a key and value to print under them: "col_key", "col_value").</summary>
			public PropertyCollection UserData => table.ExtendedProperties;
		}
	}
}

namespace Warehouse.Business.Reporting
{
	/// <summary>The report a table of data is of, where an exporter treats it apart (a total printed under it).</summary>
	public enum ReportTable
	{
		None,
		Debts,
		BestsellingProductsByPieces,
		BestsellingProductsByQuantity
	}

	public abstract partial class ReceiptReport
	{
		/// <summary>A line of a printed report: the key on the left, the value flush right, on a line of the width.</summary>
		public static string GetReportLine (string key, string value, int width)
		{
			key ??= string.Empty;
			value ??= string.Empty;
			int room = Math.Max (0, width - value.Length - 1);
			return (key.Length > room ? key.Substring (0, room) : key).PadRight (room) + " " + value;
		}
	}
}
