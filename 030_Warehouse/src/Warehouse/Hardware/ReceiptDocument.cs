using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Devices
{
	/// <summary>The rest of the receipt a printer builds: fonts, title, lines, items, taxes and totals, and its template.</summary>
	public partial class ReceiptPrinter
	{
		public string CmdFontA { get; set; } = string.Empty;
		public string CmdFontB { get; set; } = string.Empty;
		public string CmdFontC { get; set; } = string.Empty;
		public string CmdFontD { get; set; } = string.Empty;
		public string CmdFontE { get; set; } = string.Empty;
		public string CmdFontF { get; set; } = string.Empty;
		public string CmdFontG { get; set; } = string.Empty;
		public string CmdFontH { get; set; } = string.Empty;

		public bool IsFiscalPrinter { get; set; }
		public int NonFiscalTextCharsPerLine { get; set; } = 40;
		public string Title { get; set; } = string.Empty;
		public List<string> HeaderLines { get; } = new List<string> ();
		public List<string> DetailsLines { get; } = new List<string> ();
		/// <summary>The items, each a driver's record of a line (read by <see cref="ExpandTemplate"/> by its property names).</summary>
		public List<object> ItemsDetails { get; } = new List<object> ();
		/// <summary>The tax of each tax group code.</summary>
		public Dictionary<string, double> VatInfo { get; } = new Dictionary<string, double> ();
		public double ItemsQtty { get; set; }
		public double Total { get; set; }
		public double TotalDiscount { get; set; }
		public double TotalNet { get; set; }
		public double TotalFull { get; set; }
		public double AmountPaid { get; set; }
		public double Change { get; set; }
		public int PaymentMethod { get; set; }
		public List<KeyValuePair<string, string>> keyValues { get; } = new List<KeyValuePair<string, string>> ();
		/// <summary>The item lines as a register keeps them.</summary>
		public List<string> ItemList { get; } = new List<string> ();
		public string ReceiptCode { get; set; } = string.Empty;
		public int KitchenCounter { get; set; }
		public List<string> KitchenTables { get; } = new List<string> ();
		public string Operator { get; set; } = string.Empty;
		public string OperatorCode { get; set; } = string.Empty;
		public string OperatorGroup { get; set; } = string.Empty;
		public Partner Partner { get; set; }
		public string Location { get; set; } = string.Empty;

		/// <summary>
		/// The line with each {Name} replaced by that property of the item (when given) or of the receipt, amounts
		/// to cents; {Date} and {Time} are now. A name neither has stays as written.
		/// </summary>
		public string ExpandTemplate (string line, object item)
		{
			if (string.IsNullOrEmpty (line))
				return line;
			return Regex.Replace (line, @"\{(\w+)\}", m => {
				string name = m.Groups [1].Value;
				if (name == "Date")
					return BusinessDomain.GetFormattedDate (BusinessDomain.Today);
				if (name == "Time")
					return BusinessDomain.Now.ToString ("HH:mm", CultureInfo.InvariantCulture);
				foreach (object source in new [] { item, this }) {
					PropertyInfo property = source?.GetType ().GetProperty (name);
					if (property == null)
						continue;
					object value = property.GetValue (source);
					return value is double d ? d.ToString ("0.00", CultureInfo.InvariantCulture) :
						value is Partner p ? p.Name : Convert.ToString (value, CultureInfo.InvariantCulture);
				}
				return m.Value;
			});
		}

		/// <summary>The text with its escapes read: \xHH is that character, \\ a backslash, \ before another character that character.</summary>
		public static string UnescapeHexCodes (string text)
		{
			if (string.IsNullOrEmpty (text))
				return text;
			StringBuilder result = new StringBuilder ();
			for (int i = 0; i < text.Length; i++) {
				if (text [i] != '\\' || i + 1 >= text.Length) {
					result.Append (text [i]);
					continue;
				}
				if (text [i + 1] == 'x' && i + 3 < text.Length && int.TryParse (text.AsSpan (i + 2, 2), NumberStyles.HexNumber, null, out int code)) {
					result.Append ((char) code);
					i += 3;
				} else {
					result.Append (text [i + 1]);
					i++;
				}
			}
			return result.ToString ();
		}
	}
}
