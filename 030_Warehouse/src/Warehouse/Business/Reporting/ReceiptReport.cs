using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Reporting
{
	/// <summary>
	/// A short report printed on a receipt printer (a shift's cash book, sales by item...): its lines are
	/// key/value pairs, registered at <see cref="AddinPath"/>. A report of a shift reads
	/// <see cref="CurrentShift"/>; <see cref="Filters"/> narrow its query.
	/// </summary>
	public abstract partial class ReceiptReport
	{
		public const string AddinPath = "/Warehouse/Business/ReceiptReport";

		/// <summary>The width of a preview line, in characters.</summary>
		public const int LineWidth = 42;

		/// <summary>Every registered receipt report, in registry order.</summary>
		public static List<ReceiptReport> GetAll ()
		{
			return ValtaTro.Addins.AddinManager.GetExtensionObjects<ReceiptReport> (AddinPath).ToList ();
		}

		/// <summary>The shift the report is of; null for none.</summary>
		public Shift CurrentShift { get; set; }

		/// <summary>The conditions added to the report's query.</summary>
		public List<DataFilter> Filters { get; } = new List<DataFilter> ();

		public abstract string Title { get; }

		public abstract bool AllowOperatorsManage ();

		public abstract DataFilterLabel DateLabel { get; }

		public abstract DataField DateField { get; }

		public abstract DataField ShiftDateField { get; }

		public abstract DataField ShiftDateTimeField { get; }

		public abstract DataFilterLabel UserLabel { get; }

		public abstract DataField UserField { get; }

		protected abstract DataQueryResult ExecuteReport ();

		protected abstract IList<DataField> GetReportFields ();

		public abstract KeyValuePair<string, string> [] GetReportLines ();

		/// <summary>The report's query: its filters.</summary>
		protected DataQuery GetDataQuery ()
		{
			return new DataQuery (Filters.ToArray ());
		}

		/// <summary>
		/// The lines as text for a preview or a plain printer: the key on the left, the value on the
		/// right of a line <see cref="LineWidth"/> wide; a key alone is a heading, equal key and value a rule (of the
		/// one character they are, else of dashes).
		/// </summary>
		public string Display (KeyValuePair<string, string> [] lines)
		{
			return ToText (lines);
		}

		/// <summary>The lines as <see cref="Display"/> shows them.</summary>
		public static string ToText (KeyValuePair<string, string> [] lines)
		{
			StringBuilder text = new StringBuilder ();
			foreach (KeyValuePair<string, string> line in lines ?? new KeyValuePair<string, string> [0]) {
				string key = line.Key ?? string.Empty;
				string value = line.Value ?? string.Empty;
				if (key.Length > 0 && key == value)
					text.Append (new string (key.Trim ().Length == 1 ? key.Trim () [0] : '-', LineWidth));
				else if (value.Length == 0 || key.Length == 0)
					text.Append (key.Length == 0 ? value.PadLeft (Math.Max (value.Length, (LineWidth + value.Length) / 2)) : key);
				else
					text.Append (key).Append (' ', Math.Max (1, LineWidth - key.Length - value.Length)).Append (value);
				text.Append ('\n');
			}
			return text.ToString ();
		}
	}
}
