/*
 * Exports a two-row stock table through the text and Excel exchangers and checks the result. The
 * CSV is read back through the delimited importer. A mailed export is checked as it arrives at a
 * local SMTP server. The workbook is opened with ClosedXML.
 */
extern alias app026;
using System;
using System.Data;
using System.IO;
using System.Linq;
using app026::App.Export;
using app026::TextExchange;
using ClosedXML.Excel;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's exchangers: a report's rows written to a file and read back.</summary>
	public class ExchangeTests : DatabaseTest
	{
		/// <summary>
		/// One text, one number and one date column; the DataType array gives each column's type in
		/// the same order.
		/// </summary>
		private static DataExchangeSet Report ()
		{
			DataTable table = new DataTable ("Stock");
			table.Columns.Add ("GoodName", typeof (string));
			table.Columns.Add ("Qtty", typeof (double));
			table.Columns.Add ("Date", typeof (DateTime));
			table.Rows.Add ("Bread", 12.5, new DateTime (2026, 3, 4));
			table.Rows.Add ("Milk", 3, new DateTime (2026, 3, 5));
			return new DataExchangeSet ("Stock", table, new [] { DataType.Text, DataType.Decimal, DataType.Date });
		}

		[Fact]
		public void CsvExportReadsBackThroughTheDelimitedImporter ()
		{
			string file = Path.Combine (folder, "stock.csv");
			// With the recipient and subject left null, the file is only written.
			new TextExchanger ().Export (file, false, false, null, null, Report ());

			DelimitedTextImporter importer = new DelimitedTextImporter ();
			string [] headers = importer.GetDataHeaders (file);
			importer.Import (new ImportSettings (), out string [] [] rows);
			importer.Close ();

			// The BOM and quotes are trimmed from the headers, and only the first three headers
			// are compared.
			Assert.Equal (new [] { "GoodName", "Qtty", "Date" }, headers.Take (3).Select (h => h.Trim ('\uFEFF', '"')));
			Assert.Equal (2, rows.Length);
			Assert.Equal ("Milk", rows [1] [0].Trim ('"'));
			// The expected value is 12.5.ToString (), so the check follows the current culture's
			// decimal separator.
			Assert.Equal (12.5.ToString (), rows [0] [1].Trim ('"'));
		}

		[Fact]
		public void CsvExportWithARecipientIsMailed ()
		{
			using SmtpServer.SmtpServerHost smtp = SmtpServer.SmtpServerHost.Start (0, Path.Combine (folder, "mails"));
			// Points the SMTP setting at the local server's port, with credentials saved in the
			// configuration.
			ConfigEntry.SaveValue ("SmtpServer", "127.0.0.1:" + smtp.Port, 1);
			ConfigEntry.SaveValue ("SmtpUser", "shop@example.com", 1);
			ConfigEntry.SaveValue ("SmtpPassword", "secret", 1);

			new TextExchanger ().Export (Path.Combine (folder, "stock.csv"), false, false, "ann@example.com", "Stock", Report ());

			// Waits up to 5000 ms for the one mail, since delivery is not awaited by Export.
			Assert.True (System.Threading.SpinWait.SpinUntil (() => smtp.Mails.Length == 1, 5000));
			Assert.Contains ("stock.csv", File.ReadAllText (smtp.Mails [0]));
		}

		[Fact]
		public void ExcelExportWritesTheTitleHeadersAndValues ()
		{
			string file = Path.Combine (folder, "stock.xlsx");
			new ExcelExchanger ().Export (file, false, false, null, null, Report ());

			using XLWorkbook workbook = new XLWorkbook (file);
			IXLWorksheet sheet = workbook.Worksheet ("Stock");
			// Layout: the title sits in B2, the headers in row 4, and the data in rows 5 and 6
			// from column B. So Qtty, the second header, is C4, and Milk, the second row, is B6.
			Assert.Equal ("Stock", sheet.Cell (2, 2).GetString ());
			Assert.Equal ("Qtty", sheet.Cell (4, 3).GetString ());
			Assert.Equal ("Milk", sheet.Cell (6, 2).GetString ());
			Assert.Equal (12.5, sheet.Cell (5, 3).GetDouble ());
			Assert.Equal (new DateTime (2026, 3, 5), sheet.Cell (6, 4).GetDateTime ());
		}
	}
}
