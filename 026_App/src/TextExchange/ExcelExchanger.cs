/*
 * Writes a DataExchangeSet to an .xlsx workbook with ClosedXML, then optionally opens it and
 * emails it through the base class. Export lays out a merged, large-font title in row 2, bold
 * silver column headers in row 4 and data from row 5, all starting at column B. ConvertToCellValue
 * maps CLR values to typed cell values, and GetSheetName turns the title into a usable worksheet
 * name. ConvertToClosedXmlFormat rewrites the culture's short date and time patterns for use as
 * cell formats.
 */
using System;
using System.Drawing;
using System.Data;
using System.IO;
using ClosedXML.Excel;
using App.Export;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace TextExchange
{
	[ValtaTro.Addins.Extension("/Warehouse/Business/Exchange")]
	public class ExcelExchanger : DataExchangerBase
	{
		public override string ExchangeType
		{
			get { return Translator.GetString("Microsoft Excel File (*.xlsx)"); }
		}

		public override string[] FileMasks
		{
			get { return [ "*.xlsx" ]; }
		}

		public override string DefaultFileExtension
		{
			get { return "xlsx"; }
		}

		public override bool IsAvailable
		{
			get
			{
				return true;
			}
		}

		public override bool UsesFile
		{
			get { return true; }
		}

		public override bool AllowFileOpen
		{
			get { return true; }
		}

		public override bool UsesEmail
		{
			get { return true; }
		}

		public override bool UsesEmailSubject
		{
			get { return true; }
		}

		public override object GetCustomWidget(DataTable defaultSettings)
		{
			return null;
		}

		public override bool SupportsType(Type entityType)
		{
			return true;
		}

		public override void Export(string exportFile, bool deleteExchangeSource, bool openInUI, string to, string subject, DataExchangeSet set)
		{
			// An expired license stops the export before any file is written.
			BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
			if (license.Status == LicenseConsumerStatus.Expired)
			{
				MessageError.ShowDialog(Translator.GetString("Software license expired. Action not allowed."), ErrorSeverity.Error, null, MessageButtons.OK);
				return;
			}

			int columns = set.Contents.Columns.Count;
			string dateFormat = ConvertToClosedXmlFormat(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
			string timeFormat = ConvertToClosedXmlFormat(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
			using var workbook = new XLWorkbook();
			var worksheet = workbook.Worksheets.Add(GetSheetName(set.Title));
			// The title spans column B to column columns+1; for example, 3 columns merge B2:D2.
			// Math.Max keeps at least column B when the table has no columns.
			var titleRange = worksheet.Range(2, 2, 2, Math.Max(columns, 1) + 1).Merge();
			titleRange.Value = set.Title;
			titleRange.Style.Font.Bold = true;
			titleRange.Style.Font.Italic = true;
			titleRange.Style.Font.FontName = DataHelper.DefaultDocumentsFont;
			titleRange.Style.Font.FontSize = 24;

			// header
			for (int i = 0; i < columns; i++)
			{
				string columnCaption = set.Contents.Columns[i].Caption;
				string columnName = set.Contents.Columns[i].ColumnName;
				var headerCell = worksheet.Cell(4, i + 2);
				// The caption is preferred; an empty caption falls back to the column name.
				headerCell.Value = string.IsNullOrEmpty(columnCaption) ? columnName : columnCaption;
				headerCell.Style.Font.Bold = true;
				headerCell.Style.Fill.BackgroundColor = XLColor.Silver;
			}

			// data, full detail transfer
			int row = 5;
			foreach (DataRow item in set.Contents.Rows)
			{
				for (int column = 0; column < columns; column++)
				{
					object value = item[column];
					// Null and DBNull values are skipped, so those cells stay empty.
					if (value == null || value == DBNull.Value)
						continue;

					var cell = worksheet.Cell(row, column + 2);
					cell.Value = ConvertToCellValue(value);

					// ColumnTypes may be missing or shorter than the column list, and such columns
					// get no date format. Time and DateTime columns both get the date pattern
					// followed by the time pattern.
					if (set.ColumnTypes != null && column < set.ColumnTypes.Length)
					{
						DataType columnType = set.ColumnTypes[column];
						if (columnType == DataType.Date)
							cell.Style.DateFormat.Format = dateFormat;
						else if (columnType == DataType.Time || columnType == DataType.DateTime)
							cell.Style.DateFormat.Format = dateFormat + " " + timeFormat;
					}
				}
				row++;
			}

			try
			{
				// Auto-fit measures from header row 4 down to row, one past the last data row. A
				// failure here is only logged, so the file is still saved.
				worksheet.Columns(2, columns + 1).AdjustToContents(4, row);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Exception);
			}

			workbook.SaveAs(exportFile);

            // display
            if (openInUI)
            {
                ComponentHelper.OpenUrlInBrowser(exportFile);
            }
        
            // Email is sent only when a recipient string is given, and the subject is also used as
            // the message body.
            if (!string.IsNullOrWhiteSpace(to))
            {
                SendExportByEmail(to, subject, subject, [ exportFile ]);
            }
        }

		private static XLCellValue ConvertToCellValue(object value)
		{
			if (value is string text)
				return text;
			if (value is bool flag)
				return flag;
			if (value is DateTime date)
				return date;
			if (value is TimeSpan time)
				return time;
			// Every numeric CLR type is stored as a double; any value not matched above is written
			// as its ToString text.
			if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal)
				return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);

			return value.ToString();
		}

		private static string GetSheetName(string title)
		{
			// A blank title gives the sheet name "Report".
			if (string.IsNullOrWhiteSpace(title))
				return "Report";

			// Characters not allowed in sheet names become underscores, surrounding quotes and
			// spaces are trimmed, and the result is cut to 31 characters. For example, "Sales:
			// Q1/Q2" becomes "Sales_ Q1_Q2".
			char[] invalidCharacters = { ':', '\\', '/', '?', '*', '[', ']' };
			char[] chars = title.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalidCharacters, chars[i]) >= 0)
					chars[i] = '_';
			}

			string sheetName = new string(chars).Trim('\'', ' ');
			if (sheetName.Length > 31)
				sheetName = sheetName.Substring(0, 31);

			// If trimming leaves nothing, for example a title made only of quotes, "Report" is
			// used instead.
			return sheetName.Length == 0 ? "Report" : sheetName;
		}

		private static string ConvertToClosedXmlFormat(string dotNetFormat)
		{
			// Rewrites "dd" to "DD" and "MM" to "MMM" in the pattern; for example, "dd.MM.yyyy"
			// becomes "DD.MMM.yyyy".
			return dotNetFormat.Replace("dd", "DD").Replace("MM", "MMM");
		}
	}
}
