/*
 * Prints a report data set on the receipt printer instead of writing a file. GetCustomWidget
 * builds one check box per column of a sample table, all checked at first. Export must come after
 * it, because Export reads those boxes into selectedCol, keyed by column name. Export then hands
 * HandlePrinter to the device manager, which picks the output path from the type of the customer
 * order printer: a non-fiscal receipt for a cash receipt printer, or free text for a kitchen
 * printer. The data set is kept in receiptData while printing runs.
 */
namespace App.Export
{
    using Warehouse.Business;
    using Warehouse.Business.Reporting;
    using Warehouse.Business.Entities;
    using Warehouse.Business.Licensing;
    using ValtaTro.Addins;
    using Gtk;
    using System;
    using System.Collections.Generic;
    using Warehouse.Component;
    using Warehouse.Data;
    using System.Data;
    using Warehouse.Presentation.Dialogs;
    using Warehouse.Business.Devices;
    using System.Linq;
    using Warehouse.Presentation;
    using App.Text;

    [Extension("/Warehouse/Business/Exchange")]
    public class ReceiptExporter : IDataExporter, IDataExchanger
	{
		public string ExchangeType => Translator.GetString(StringTable.GetString450());

		public string[] FileMasks => [StringTable.GetString29()];

		public string DefaultFileExtension => StringTable.GetString29();

		public bool IsAvailable => true;

		public bool UsesFile => false;

		public bool AllowFileOpen => false;

		public bool UsesEmail => false;

		public bool UsesEmailSubject => false;

		/// <summary>
		/// Created by GetCustomWidget and read back in Export. Each check box's Name holds the
		/// column name and its Label holds the caption.
		/// </summary>
		public ScrolledWindow ColumnScrollWindow;
		public Box columnWidgets;
		/// <summary>
		/// Maps each column name to its checked state and is rebuilt on every export. The printing
		/// code uses only entries whose value is true.
		/// </summary>
		public Dictionary<string, bool> selectedCol;

        public object GetCustomWidget(DataTable sample)
        {
            ColumnScrollWindow = new ScrolledWindow();
            ColumnScrollWindow.SetSizeRequest(-1, 150);
            columnWidgets = new Box(Orientation.Vertical, 0);
            ColumnScrollWindow.Add(columnWidgets);
            foreach (DataColumn col in sample.Columns)
            {
                CheckButton btn = new CheckButton();
                btn.Active = true;
                btn.Name = col.ColumnName;
                btn.Label = col.Caption;
                columnWidgets.Add(btn);
            }
            ColumnScrollWindow.ShowAll();
            return ColumnScrollWindow;
        }

        private MessageProgress exportProgress;

		public bool SupportsType(Type dataType) => true;

		public ReceiptExporter()
		{
			selectedCol = new Dictionary<string, bool>();
        }

		public void Export(string filename, bool open, bool unidirectional, string destination, string subject, DataExchangeSet data)
		{
			var license = new BackOfficeLicenseConsumer();
			if (license.Status == LicenseConsumerStatus.UnlicensedCommunity)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString451()), ErrorSeverity.Notice, null, MessageButtons.OK);
				return;
			}
			// Cleared first because Add throws on a key left over from a previous export.
			selectedCol.Clear();
			receiptData = data;
			// The finally block disposes the progress window even when the printer command throws.
			// The license check above returns before the window is created.
			try
			{
				exportProgress = new MessageProgress(Translator.GetString(StringTable.GetString452()), null, null);
                exportProgress.Show();
                foreach (CheckButton btn in columnWidgets.ChildWidgets())
				{
					selectedCol.Add(btn.Name, btn.Active);
				}

				BusinessDomain.DeviceManager.TryReceiptPrinterCommand(HandlePrinter, false, MessageButtons.All);
			}
			finally
			{

				exportProgress.Dispose();
				exportProgress = null;
            }
            
		}

		private DataExchangeSet receiptData;

		private void ReportProgress(double progress)
		{
			PresentationDomain.Invoke(() => exportProgress.Progress = progress, true, false);
		}

		private void HandlePrinter(HardwareErrorResponse resp)
		{
			DeviceManagerBase manager = BusinessDomain.DeviceManager;
			
			// If the printer is neither of these types, nothing is printed.
			if (manager.CustomerOrderPrinter is ICashReceiptPrinterController printer)
			{
				ContinueHandling(manager, printer);
			}
			else if (manager.CustomerOrderPrinter is IKitchenPrinterController kitchenPrinter)
			{
				ContinueHandling(manager, kitchenPrinter);
			}
		}

		private void ContinueHandling(DeviceManagerBase manager, ICashReceiptPrinterController printer)
		{
			// Sums the VALUE field of the Contents rows whose NAME matches a checked column name.
			// For example, with columns A and B checked, rows (A, 2), (B, 3) and (C, 5) give 5.
			// double.Parse uses the current culture.
			double total = receiptData.Contents.AsEnumerable().Where(r => selectedCol.Where(kvp => kvp.Value).Any(kvp => kvp.Key == r.Field<string>("NAME"))).Sum(row => double.Parse(row["VALUE"].ToString()));

			printer.OpenNonFiscal(false);
			// The title goes through the dedicated title command when the printer offers it.
			// Otherwise it is centred to the printer's line width and printed as plain text.
			if (printer.SupportedCommands.Contains(DeviceCommands.PrintTitleNonFiscalText))
			{
				printer.PrintTitleNonFiscal(receiptData.Title);
			}
			else
			{
				printer.PrintTextNonFiscal(receiptData.Title.AlignCenter(printer.NonFiscalTextCharsPerLine));
			}
			printer.PrintTextNonFiscal(StringTable.GetString453());
			// Rows takes priority. When it has any rows, only their first two columns are printed
			// and the column selection is ignored.
			if (receiptData.Rows.Count > 0)
			{
				foreach (DataRow dataRow in receiptData.Rows)
				{
					if (!dataRow.IsDeleted())
					{
						printer.PrintKeyValueNonFiscal(dataRow[0].ToString(), dataRow[1].ToString(), StringTable.GetString240());
					}
				}
			}
			else
			{
				// Collects the indexes of the checked columns in table order, and the first two
				// become key and value. At least two columns must be checked for selection[1] to
				// exist.
				List<int> selection = receiptData.Contents.Columns.Cast<DataColumn>().Where(c => selectedCol.Where(kvp => kvp.Value).Any(kvp => kvp.Key == c.ColumnName)).Select(c => receiptData.Contents.Columns.IndexOf(c)).ToList();
				receiptData.Contents.Rows.Cast<DataRow>().Apply(dataRow => printer.PrintKeyValueNonFiscal(dataRow[selection[0]].ToString(), dataRow[selection[1]].ToString(), StringTable.GetString108()));
			}
			// Only these three report types get a total line, formatted from the sum computed at
			// the top.
			switch (receiptData.ReportTable)
			{
				case ReportTable.Debts:
				case ReportTable.BestsellingProductsByPieces:
				case ReportTable.BestsellingProductsByQuantity:
					printer.PrintKeyValueNonFiscal(Translator.GetString(StringTable.GetString590()), total.ToString(StringTable.GetString591()), StringTable.GetString108());
					break;
			}

			// Prints an optional key/value pair stored in the table's UserData. col_value is read
			// whenever col_key is present.
			if (receiptData.Contents.UserData?.ContainsKey("col_key") == true)
			{
				string key = (string)receiptData.Contents.UserData["col_key"];
				string val = (string)receiptData.Contents.UserData["col_value"];

				printer.PrintKeyValueNonFiscal(key, val, StringTable.GetString108());
				if (printer.SupportedCommands.Contains(DeviceCommands.PrintFontText))
				{
					printer.PrintTextNonFiscal(ReceiptReport.GetReportLine(key, val, printer.NonFiscalTextCharsPerLine));
				}
			}

			printer.CloseNonFiscal();
		}

		private void ContinueHandling(DeviceManagerBase manager, IKitchenPrinterController kitchenPrinter)
		{
            // Kitchen printers get free-text lines only: there is no non-fiscal open or close and
            // no total. In the Contents branch the first two columns are printed whatever was
            // checked.
            kitchenPrinter.PrintFreeText(receiptData.Title.AlignCenter(kitchenPrinter.TextCharsPerLine));
            kitchenPrinter.PrintFreeText(StringTable.GetString453());

            if (receiptData.Rows.Count > 0)
            {
                foreach (DataRow dataRow in receiptData.Rows)
                {
                    if (!dataRow.IsDeleted())
                    {
                        string key = dataRow[0].ToString();
                        string val = dataRow[1].ToString();
                        kitchenPrinter.PrintFreeText(ReceiptReport.GetReportLine(key, val, kitchenPrinter.TextCharsPerLine));
                    }
                }
            }
            else
            {
                receiptData.Contents.Rows.Cast<DataRow>().Apply(dataRow =>
                {
                    string key = dataRow[0].ToString();
                    string val = dataRow[1].ToString();
                    kitchenPrinter.PrintFreeText(ReceiptReport.GetReportLine(key, val, kitchenPrinter.TextCharsPerLine));
                });
            }

            // Paper is fed only when the printer reports that command.
            if (kitchenPrinter.SupportedCommands.Contains(DeviceCommands.PrinterPaperFeed))
			{
				kitchenPrinter.PaperFeed();
			}
        }
	}
}
