using System;
using System.Data;
using System.IO;
using System.Linq;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace Warehouse.Presentation
{
	/// <summary>
	/// Export... of a report's page: the rows go to a file through one of the exporters of
	/// /Warehouse/Business/Exchange (CSV, other separators, a spreadsheet), chosen by the user; the
	/// exporter e-mails the file to the address typed, when one is.
	/// </summary>
	public static class ReportExport
	{
		public const string ExchangePath = "/Warehouse/Business/Exchange";

		/// <summary>The table of the result: one column per field, the values as the query gave them.</summary>
		public static DataExchangeSet CreateSet (string title, DataQueryResult result)
		{
			DataTable table = new DataTable (title ?? string.Empty);
			var rows = result.Result.Select (r => r.Values).ToList ();
			DataType [] types = new DataType [result.Columns.Length];
			for (int i = 0; i < result.Columns.Length; i++) {
				object sample = rows.Select (r => i < r.Length ? r [i] : null).FirstOrDefault (v => v != null && v != DBNull.Value);
				types [i] = sample is DateTime ? DataType.DateTime : sample is string || sample == null ? DataType.Text : DataType.Decimal;
				table.Columns.Add (result.Columns [i], sample?.GetType () ?? typeof (string));
			}
			foreach (object [] values in rows)
				table.Rows.Add (values.Take (table.Columns.Count).Select (v => v ?? DBNull.Value).ToArray ());
			return new DataExchangeSet (title, table, types);
		}

		/// <summary>Asks for the exporter and the file, then writes the page's rows there.</summary>
		public static void Run (WbpReportResult page)
		{
			IDataExporter [] exporters = AddinManager.GetExtensionObjects<IDataExporter> (ExchangePath).Where (e => e.IsAvailable).ToArray ();
			if (exporters.Length == 0)
				return;

			Dialog dialog = new Dialog { Title = Translator.GetString ("Export") };
			ComboBoxText cboType = new ComboBoxText { Name = "cboExchangeType", MarginTop = 12, MarginStart = 12, MarginEnd = 12 };
			foreach (IDataExporter exporter in exporters)
				cboType.AppendText (exporter.ExchangeType);
			cboType.Active = 0;
			Entry txtEmail = new Entry { Name = "txtEmail", PlaceholderText = Translator.GetString ("E-mail to (optional)"), MarginTop = 6, MarginStart = 12, MarginEnd = 12 };
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			dialog.ContentArea.Append (cboType);
			dialog.ContentArea.Append (txtEmail);
			DialogBase.PushModalDialog (dialog);
			ResponseType response = dialog.Run ();
			DialogBase.PopModalDialog (dialog);
			int chosen = cboType.Active;
			string to = txtEmail.Text.Trim ();
			dialog.Destroy ();
			if (response != ResponseType.Ok || chosen < 0)
				return;

			IDataExporter selected = exporters [chosen];
			DataExchangeSet set = CreateSet (page.PageTitle, page.Result);
			if (selected.GetCustomWidget (set.Contents) is Widget custom && !AskChoices (selected.ExchangeType, custom))
				return;
			string file = null;
			if (selected.UsesFile) {
				FileChooserFilter filter = new FileChooserFilter { Name = selected.ExchangeType, FileMasks = selected.FileMasks };
				if (!PresentationDomain.OSIntegration.ChooseFileForSave (Translator.GetString ("Export"), null, out file, filter))
					return;
				if (string.IsNullOrEmpty (Path.GetExtension (file)))
					file += "." + selected.DefaultFileExtension;
			}
			selected.Export (file, false, false, to.Length > 0 ? to : null, page.PageTitle, set);
		}

		/// <summary>Shows the exporter's own choices (a printer's columns); false when cancelled.</summary>
		private static bool AskChoices (string title, Widget choices)
		{
			Dialog dialog = new Dialog { Title = title };
			choices.MarginTop = choices.MarginStart = choices.MarginEnd = 12;
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			dialog.ContentArea.Append (choices);
			DialogBase.PushModalDialog (dialog);
			ResponseType response = dialog.Run ();
			DialogBase.PopModalDialog (dialog);
			// The choices stay readable by the exporter once the dialog is gone.
			dialog.ContentArea.Remove (choices);
			dialog.Destroy ();
			return response == ResponseType.Ok;
		}
	}
}
