using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Documenting;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// A document as it prints: the values of its form fields (<see cref="FormMemberMappingAttribute"/>),
	/// its lines and tables (a report's rows), in a dialog to print it from.
	/// </summary>
	public class PrintPreview : DialogBase
	{
		private readonly Dialog dlgPrintPreview;

		public PrintPreview (object document)
		{
			dlgPrintPreview = new Dialog { Name = "dlgPrintPreview", Title = Translator.GetString ("Print preview"), DefaultWidth = 640, DefaultHeight = 480 };
			TextView text = new TextView { Name = "txvPreview", Editable = false, Vexpand = true };
			text.Buffer.Text = Render (document);
			dlgPrintPreview.ContentArea.Append (new ScrolledWindow { Child = text, Vexpand = true, Hexpand = true });
			dlgPrintPreview.AddButton (Translator.GetString ("Close"), ResponseType.Cancel);
			dlgPrintPreview.AddButton (Translator.GetString ("Print"), ResponseType.Ok);
			Initialize ();
		}

		public override Dialog DialogControl => dlgPrintPreview;

		/// <summary>The text of the document: its name, then "field: value" lines, then its lines and tables.</summary>
		public static string Render (object document)
		{
			StringBuilder text = new StringBuilder ();
			if (document is Business.Entities.Document named)
				text.AppendLine (named.Name).AppendLine ();
			foreach (PropertyInfo property in document.GetType ().GetProperties (BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)) {
				if (property.GetIndexParameters ().Length > 0)
					continue;
				object value = property.GetValue (property.GetMethod.IsStatic ? null : document);
				if (value is DataTable table)
					AppendTable (text, table);
				else if (value is IEnumerable lines && !(value is string))
					foreach (object line in lines)
						text.AppendLine ("  " + string.Join ("  ", line.GetType ().GetProperties ().Where (p => p.GetCustomAttribute<FormMemberMappingAttribute> () != null)
							.Select (p => Convert.ToString (p.GetValue (line)))));
				else if (property.GetCustomAttribute<FormMemberMappingAttribute> () != null || document is not Business.Entities.Document)
					text.AppendLine (property.Name + ": " + value);
			}
			return text.ToString ();
		}

		private static void AppendTable (StringBuilder text, DataTable table)
		{
			text.AppendLine (string.Join (" | ", table.Columns.Cast<DataColumn> ().Select (c => c.ColumnName)));
			foreach (DataRow row in table.Rows)
				text.AppendLine (string.Join (" | ", row.ItemArray.Select (Convert.ToString)));
		}
	}
}
