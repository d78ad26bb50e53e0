using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Documenting;
using Warehouse.Component.Documenting;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;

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
			// The exporters of the path that take the document: one is chosen, Export runs it.
			IDocumentExporter [] exporters = GetExporters (document);
			if (exporters.Length > 0) {
				ComboBoxText cboExport = new ComboBoxText { Name = "cboExport" };
				foreach (IDocumentExporter exporter in exporters)
					cboExport.AppendText (exporter.ExchangeType);
				cboExport.Active = 0;
				Entry txtEmail = new Entry { Name = "txtEmail", PlaceholderText = Translator.GetString ("E-mail to (optional)") };
				Button btnExport = new Button { Label = Translator.GetString ("Export"), Name = "btnExport" };
				btnExport.Clicked += (o, e) => Export (exporters [cboExport.Active], document, null, txtEmail.Text.Trim ());
				Box row = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginTop = 6 };
				row.Append (cboExport);
				row.Append (txtEmail);
				row.Append (btnExport);
				dlgPrintPreview.ContentArea.Append (row);
			}
			dlgPrintPreview.AddButton (Translator.GetString ("Close"), ResponseType.Cancel);
			dlgPrintPreview.AddButton (Translator.GetString ("Print"), ResponseType.Ok);
			Initialize ();
		}

		public override Dialog DialogControl => dlgPrintPreview;

		public const string DocumentExchangePath = "/Warehouse/Component/DocumentExchange";

		/// <summary>The available exporters of <see cref="DocumentExchangePath"/> that take the document's type.</summary>
		public static IDocumentExporter [] GetExporters (object document)
		{
			return AddinManager.GetExtensionObjects<IDocumentExporter> (DocumentExchangePath).Where (e => e.IsAvailable && e.SupportsType (document.GetType ())).ToArray ();
		}

		/// <summary>
		/// Exports the document as one form; the file is asked for when the exporter writes one and none is given.
		/// The exporter e-mails it to the address, when one is given.
		/// </summary>
		public static void Export (IDocumentExporter exporter, object document, string file, string to = null)
		{
			if (exporter.UsesFile && file == null) {
				FileChooserFilter filter = new FileChooserFilter { Name = exporter.ExchangeType, FileMasks = exporter.FileMasks };
				if (!PresentationDomain.OSIntegration.ChooseFileForSave (Translator.GetString ("Export"), null, out file, filter))
					return;
				if (string.IsNullOrEmpty (Path.GetExtension (file)))
					file += "." + exporter.DefaultFileExtension;
			}
			string name = (document as Business.Entities.Document)?.Name;
			exporter.Export (file, exporter.UsesFile, false, string.IsNullOrEmpty (to) ? null : to, name, name, new List<Form> { new Form { SourceObject = document } },
				true, false, null, null);
		}

		/// <summary>Prints the text of the document (<see cref="Render"/>) through GTK's print dialog, on as many pages as it takes.</summary>
		public static PrintOperationResult Print (object document)
		{
			using TextPrint print = new TextPrint (Render (document));
			return print.Run (PrintOperationAction.PrintDialog, TopWindow);
		}

		private class TextPrint : PrintOperation
		{
			private const double Margin = 36;
			private readonly string [] lines;
			private int linesPerPage = 1;

			public TextPrint (string text)
			{
				lines = text.TrimEnd ().Split ('\n');
				Unit = Unit.Points;
			}

			protected override void OnBeginPrint (PrintContext context)
			{
				using Pango.Layout layout = context.CreatePangoLayout ();
				layout.SetText ("X");
				layout.GetPixelSize (out _, out int height);
				linesPerPage = Math.Max (1, (int) ((context.Height - 2 * Margin) / Math.Max (1, height)));
				NPages = (lines.Length + linesPerPage - 1) / linesPerPage;
			}

			protected override void OnDrawPage (PrintContext context, int pageNr)
			{
				using Cairo.Context cr = context.CairoContext;
				using Pango.Layout layout = context.CreatePangoLayout ();
				layout.SetText (string.Join ("\n", lines.Skip (pageNr * linesPerPage).Take (linesPerPage)));
				cr.MoveTo (Margin, Margin);
				Pango.CairoHelper.ShowLayout (cr, layout);
			}
		}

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
							.Select (p => Format (p, p.GetValue (line)))));
				else if (property.GetCustomAttribute<FormMemberMappingAttribute> () != null || document is not Business.Entities.Document)
					text.AppendLine (property.Name + ": " + Format (property, value));
			}
			return text.ToString ();
		}

		/// <summary>A value as its form prints it: an amount (<see cref="FormMemberType.Amount"/>) in the currency, to cents.</summary>
		private static string Format (PropertyInfo property, object value)
		{
			return property.GetCustomAttribute<FormMemberMappingAttribute> ()?.Type == FormMemberType.Amount ?
				Business.Entities.Currency.ToString (Convert.ToDouble (value)) : Convert.ToString (value);
		}

		private static void AppendTable (StringBuilder text, DataTable table)
		{
			text.AppendLine (string.Join (" | ", table.Columns.Cast<DataColumn> ().Select (c => c.ColumnName)));
			foreach (DataRow row in table.Rows)
				text.AppendLine (string.Join (" | ", row.ItemArray.Select (Convert.ToString)));
		}
	}
}
