/*
 * Writes a gzip-compressed backup of a set of database tables, and parses single XML records back
 * into a DataSet. ExportBackup asks for a target file and writes a row-count line and a timestamp
 * line. It then writes the XML schema of each TablesItems table that has at least one row,
 * followed by one XML element per row built by BuildXmlRecord. The constructor runs
 * BuildTableQueries, which fills the Tables and TablesCount maps that supply every query.
 * CountTotalRows must add to totalProgress before rows are written, so the Progress callback gets
 * a fraction. ReadXmlIntoTable keeps the matched table in currentDatatable between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.OS;

using App.Text;

namespace App.Export;

public partial class DatabaseExporter
{
	/// <summary>
	/// Callback that receives a line of log text after a backup completes.
	/// </summary>
	protected Action<string> AddLogMessage = null;

	/// <summary>
	/// Table matched by the last ReadXmlIntoTable call; it is reused while consecutive records
	/// carry the same element name.
	/// </summary>
	protected DataTable currentDatatable = null;

	/// <summary>
	/// Last fraction sent to Progress, rounded to four decimals.
	/// </summary>
	protected double currentProgressBar = 0.0;

	/// <summary>
	/// Rows written so far by ExportBackup; every 1000th row triggers a progress report.
	/// </summary>
	protected long currentProgressRow = 0L;

	protected bool isErrorState = false;

	/// <summary>
	/// Callback receiving the export fraction; a finished backup always ends by sending 1.0.
	/// </summary>
	protected Action<double> Progress = null;

	/// <summary>
	/// Callback that shows a message to the user when ExportBackup fails.
	/// </summary>
	protected Action<string> ShowAlertMessage = null;

	/// <summary>
	/// Maps each table name in TablesItems and TablesOperations to the query that reads its rows.
	/// </summary>
	protected Dictionary<string, string> Tables;

	/// <summary>
	/// Maps the same table names to queries returning a row count, read as a long.
	/// </summary>
	protected Dictionary<string, string> TablesCount;

	/// <summary>
	/// Tables whose schema and rows ExportBackup writes; also the only tables CountTotalRows
	/// counts.
	/// </summary>
	protected List<string> TablesItems = new List<string>
	{
		StringTable.GetString247(),
		StringTable.GetString248(),
		StringTable.GetString249(),
		StringTable.GetString250(),
		StringTable.GetString251(),
		StringTable.GetString252()
	};

	/// <summary>
	/// Second group of table names; they have entries in Tables and TablesCount, but ExportBackup
	/// does not loop over them.
	/// </summary>
	protected List<string> TablesOperations = new List<string>
	{
		StringTable.GetString253(),
		StringTable.GetString254(),
		StringTable.GetString255(),
		StringTable.GetString256(),
		StringTable.GetString257(),
		StringTable.GetString258()
	};

	/// <summary>
	/// Denominator for progress; each count method adds to it.
	/// </summary>
	protected long totalProgress = 0L;

	/// <summary>
	/// Stores the three callbacks and builds the query maps at once, so the maps exist before any
	/// count or export runs.
	/// </summary>
	public DatabaseExporter(Action<double> _Progress, Action<string> _AddLogMessage, Action<string> _ShowAlertMessage)
	{
		Progress = _Progress;
		AddLogMessage = _AddLogMessage;
		ShowAlertMessage = _ShowAlertMessage;
		this.BuildTableQueries();
	}

	/// <summary>
	/// The configuration flag picks one of two fragments that is spliced into both the row query
	/// and the count query of one operation table, so the two maps stay in step. Every other table
	/// gets a fixed query. Calling this again replaces both dictionaries to match the current
	/// setting.
	/// </summary>
	public void BuildTableQueries()
	{
		string value = (BusinessDomain.GetExportImportConfig(false).IncludeAllOperationsOnExport ? StringTable.GetString260() : StringTable.GetString259());
		Tables = new Dictionary<string, string>
		{
			[StringTable.GetString247()] = StringTable.GetString261(),
			[StringTable.GetString248()] = StringTable.GetString262(),
			[StringTable.GetString249()] = StringTable.GetString263(),
			[StringTable.GetString252()] = StringTable.GetString264(),
			[StringTable.GetString250()] = StringTable.GetString265(),
			[StringTable.GetString251()] = StringTable.GetString266(),
			[StringTable.GetString254()] = StringTable.GetString267() + value + StringTable.GetString268(),
			[StringTable.GetString255()] = StringTable.GetString269(),
			[StringTable.GetString256()] = StringTable.GetString270(),
			[StringTable.GetString257()] = StringTable.GetString271(),
			[StringTable.GetString253()] = StringTable.GetString272(),
			[StringTable.GetString258()] = StringTable.GetString273()
		};
		TablesCount = new Dictionary<string, string>
		{
			[StringTable.GetString247()] = StringTable.GetString274(),
			[StringTable.GetString248()] = StringTable.GetString275(),
			[StringTable.GetString249()] = StringTable.GetString276(),
			[StringTable.GetString252()] = StringTable.GetString277(),
			[StringTable.GetString250()] = StringTable.GetString278(),
			[StringTable.GetString251()] = StringTable.GetString279(),
			[StringTable.GetString254()] = StringTable.GetString280() + value + StringTable.GetString19(),
			[StringTable.GetString255()] = StringTable.GetString281(),
			[StringTable.GetString256()] = StringTable.GetString282(),
			[StringTable.GetString257()] = StringTable.GetString283(),
			[StringTable.GetString253()] = StringTable.GetString284(),
			[StringTable.GetString258()] = StringTable.GetString285()
		};
	}

	public static void ApplyDecimalSeparator()
	{
		// The culture is cloned because the thread's current culture can be read-only. The new
		// separator stays on the calling thread, so numbers that BuildXmlRecord later turns into
		// text use it.
		System.Globalization.CultureInfo obj = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
		obj.NumberFormat.NumberDecimalSeparator = StringTable.GetString197();
		Thread.CurrentThread.CurrentCulture = obj;
	}

	/// <summary>
	/// Each xml string holds one record element. The two replacements are the same first two that
	/// BuildXmlRecord applies to values.
	/// </summary>
	public virtual void ReadXmlIntoTable(DataSet dataSet, string xml)
	{
		xml = xml.Replace(StringTable.GetString294(), StringTable.GetString295());
		xml = xml.Replace(StringTable.GetString296(), StringTable.GetString297());
		XElement xElement = XElement.Parse(xml);
		// The dataset is searched only when the element name differs from the cached table; if no
		// table matches, the previous currentDatatable is kept.
		if (currentDatatable == null || !xElement.Name.LocalName.Equals(currentDatatable.TableName))
		{
			foreach (DataTable table in dataSet.Tables)
			{
				if (table.TableName.Equals(xElement.Name.LocalName))
				{
					currentDatatable = table;
					break;
				}
			}
		}
		// Records of a table listed in TablesItems go to a; all others, including a null table, go
		// to A.
		if (currentDatatable != null && TablesItems.Contains(currentDatatable.TableName))
		{
			this.a(currentDatatable, xElement);
		}
		else
		{
			this.A(currentDatatable, xElement);
		}
	}

	/// <summary>
	/// Runs the count query of each TablesItems table and adds the result to totalProgress;
	/// operation tables are not counted.
	/// </summary>
	public virtual void CountTotalRows()
	{
		foreach (string item in TablesItems)
		{
			TablesCount.TryGetValue(item, out var value);
			long num = BusinessDomain.DataAccessProvider.ExecuteScalar<long>(value);
			totalProgress += num;
		}
	}

	/// <summary>
	/// Runs every count query in TablesCount, items and operations alike, with from and to bound as
	/// parameters, and adds each count to totalProgress.
	/// </summary>
	public virtual void CountRowsInRange(DateTime from, DateTime to)
	{
		foreach (string key in TablesCount.Keys)
		{
			string value = StringTable.GetString29();
			TablesCount.TryGetValue(key, out value);
			long num = BusinessDomain.DataAccessProvider.ExecuteScalar<long>(value, new DbParam(StringTable.GetString342(), from), new DbParam(StringTable.GetString343(), to));
			totalProgress += num;
		}
	}

	/// <summary>
	/// File layout, with the same terminator string after each part: total row count, export time
	/// in ticks, dataset schema as XML, then one record per row.
	/// </summary>
	public virtual void ExportBackup()
	{
		GZipStream gZipStream = null;
		try
		{
			CompanyRecord compRecord = CompanyRecord.GetDefault() ?? new CompanyRecord();
			string lastFilePath = ExportSettings.ReadConfigValue(ExportSettings.LAST_FILE_PATH);
			string title = Translator.GetString(StringTable.GetString200());
			string text = Translator.GetString(StringTable.GetString357()) + compRecord.Name + StringTable.GetString345();
			// The dialog starts at the last used file if it still exists, otherwise in the user's
			// documents folder.
			string folder = ((!File.Exists(lastFilePath)) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : lastFilePath);
			FileChooserFilter[] fileChooserFilters = new FileChooserFilter[1]
			{
				new FileChooserFilter
				{
					Name = string.Format(StringTable.GetString25(), StringTable.GetString358(), string.Join(StringTable.GetString16(), StringTable.GetString286())),
					FileMasks = new string[1] { StringTable.GetString286() }
				}
			};
			string filePath = default(string);
			// Cancelling the dialog returns before any file is created.
			if (!OSIntegration.ChooseFileForSave(title, folder, text, out filePath, fileChooserFilters))
			{
				return;
			}
			DataSet dataSet = new DataSet(StringTable.GetString102());
			gZipStream = new GZipStream(new FileStream(filePath, FileMode.Create, FileAccess.Write), CompressionMode.Compress);
			ApplyDecimalSeparator();
			UTF8Encoding uTF8Encoding = new UTF8Encoding();
			// Counting must come before the first write, because the count is the first line of
			// the file and the denominator for progress.
			this.CountTotalRows();
			byte[] bytes = uTF8Encoding.GetBytes(totalProgress.ToString() + StringTable.GetString288());
			gZipStream.Write(bytes, 0, bytes.Length);
			// Export time in ticks, used in the log messages after success.
			string text2 = BusinessDomain.Now.Ticks.ToString();
			bytes = uTF8Encoding.GetBytes(BusinessDomain.Now.Ticks.ToString() + StringTable.GetString288());
			gZipStream.Write(bytes, 0, bytes.Length);
			foreach (string tablesItem in TablesItems)
			{
				using IDataReader dataReader = BusinessDomain.DataAccessProvider.ExecuteReader(StringTable.GetString346() + tablesItem);
				DataTable dataTable = new DataTable(tablesItem);
				DataTable schemaTable = dataReader.GetSchemaTable();
				if (schemaTable == null || schemaTable.Rows.Count < 1)
				{
					return;
				}
				// Each schema row describes one column; its name, type and the read-only,
				// auto-increment, unique and null flags are copied to a DataColumn.
				foreach (DataRow row in schemaTable.Rows)
				{
					DataColumn column = new DataColumn
					{
						ColumnName = row[StringTable.GetString347()].ToString(),
						DataType = (Type)row[StringTable.GetString348()],
						ReadOnly = (bool)row[StringTable.GetString349()],
						AutoIncrement = (bool)row[StringTable.GetString350()],
						Unique = (bool)row[StringTable.GetString351()],
						AllowDBNull = (bool)row[StringTable.GetString352()]
					};
					dataTable.Columns.Add(column);
				}
				// Only tables that return at least one row are added, so empty tables are absent
				// from both the schema and the data section.
				if (dataReader.Read())
				{
					dataSet.Tables.Add(dataTable);
				}
				dataReader.Close();
			}
			// WriteSchema embeds the table definitions in the XML. ReadLine drops line breaks, so
			// the schema goes out as one unbroken run of text, followed by a single terminator.
			StringWriter stringWriter = new StringWriter();
			dataSet.WriteXml(stringWriter, XmlWriteMode.WriteSchema);
			StringReader stringReader = new StringReader(stringWriter.ToString());
			string text3 = StringTable.GetString29();
			while ((text3 = stringReader.ReadLine()) != null)
			{
				byte[] bytes2 = uTF8Encoding.GetBytes(text3);
				gZipStream.Write(bytes2, 0, bytes2.Length);
			}
			bytes = uTF8Encoding.GetBytes(StringTable.GetString288());
			gZipStream.Write(bytes, 0, bytes.Length);
			foreach (DataTable table in dataSet.Tables)
			{
				// The dataset holds only TablesItems tables, and each of them has an entry in
				// Tables.
				Tables.TryGetValue(table.TableName, out var value);
				IDataReader dataReader2 = BusinessDomain.DataAccessProvider.ExecuteReader(string.Format(value));
				try
				{
					while (dataReader2.Read())
					{
						// Fields are collected as name/value pairs in reader order and turned into
						// one XML element per row.
						List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();
						for (int i = 0; i < dataReader2.FieldCount; i++)
						{
							list.Add(new KeyValuePair<string, object>(dataReader2.GetName(i), dataReader2.GetValue(i)));
						}
						string text4 = this.BuildXmlRecord(table.TableName, list);
						text4 += StringTable.GetString288();
						byte[] bytes3 = uTF8Encoding.GetBytes(text4);
						gZipStream.Write(bytes3, 0, bytes3.Length);
						currentProgressRow++;
						// Example: with totalProgress at 10000, row 3000 reports 0.3; rows between
						// multiples of 1000 send nothing.
						if (currentProgressRow % 1000 == 0L)
						{
							currentProgressBar = Number.Round((double)currentProgressRow / (double)totalProgress, 4);
							Progress(currentProgressBar);
						}
					}
				}
				finally
				{
					if (dataReader2 != null)
					{
						dataReader2.Dispose();
					}
				}
			}
			Progress(1.0);
			// Closing the gzip stream flushes its remaining data and closes the underlying file
			// stream.
			gZipStream.Close();
			AddLogMessage(string.Format(Translator.GetString(StringTable.GetString359()), text2) + StringTable.GetString80());
			ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString359()), text2), string.Format(StringTable.GetString354(), text2));
			// After success, the chosen path is saved as the next start location.
			ExportSettings.SaveConfigValue(ExportSettings.LAST_FILE_PATH, filePath, StringTable.GetString29());
		}
		catch (Exception ex)
		{
			// On failure, an alert is shown, the exception is logged and the stream is closed;
			// whatever was already written stays in the file.
			ShowAlertMessage(Translator.GetString(StringTable.GetString356()));
			ErrorHandling.LogException(ex, ErrorSeverity.Error);
			gZipStream?.Close();
		}
	}

	/// <summary>
	/// Builds the element as text. A field whose name matches one fixed key, in any case, is
	/// skipped, and DBNull fields are left out entirely. Dates use a fixed format string and
	/// strings get two extra replacements. Every value then passes through four replacements, the
	/// first two shared with ReadXmlIntoTable. Other values use ToString under the current thread
	/// culture, which ApplyDecimalSeparator sets.
	/// </summary>
	public string BuildXmlRecord(string tableName, List<KeyValuePair<string, object>> fields)
	{
		XElement xElement = new XElement(tableName);
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(StringTable.GetString360() + tableName + StringTable.GetString361());
		foreach (KeyValuePair<string, object> field in fields)
		{
			if (!field.Key.Equals(StringTable.GetString298(), StringComparison.CurrentCultureIgnoreCase))
			{
				string text = null;
				text = ((!(field.Value is DBNull)) ? ((field.Value.GetType() == typeof(DateTime)) ? ((DateTime)field.Value).ToString(StringTable.GetString174()) : ((!(field.Value.GetType() == typeof(string))) ? field.Value.ToString() : field.Value.ToString().Replace(StringTable.GetString80(), StringTable.GetString299()).Replace(StringTable.GetString288(), StringTable.GetString300()))) : null);
				if (text != null)
				{
					stringBuilder.Append(StringTable.GetString360() + field.Key + StringTable.GetString361());
					text = text.Replace(StringTable.GetString294(), StringTable.GetString295());
					text = text.Replace(StringTable.GetString296(), StringTable.GetString297());
					text = text.Replace(StringTable.GetString361(), StringTable.GetString297());
					text = text.Replace(StringTable.GetString360(), StringTable.GetString362());
					stringBuilder.Append(text);
					stringBuilder.Append(StringTable.GetString363() + field.Key + StringTable.GetString361());
				}
			}
		}
		stringBuilder.Append(StringTable.GetString363() + tableName + StringTable.GetString361());
		return stringBuilder.ToString();
	}

	private byte[] Compress(string text)
	{
		MemoryStream memoryStream = new MemoryStream();
		// leaveOpen keeps the memory stream readable after the gzip stream closes; closing first
		// flushes the compressed trailer, so ToArray returns a complete gzip payload.
		using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, leaveOpen: true))
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			gZipStream.Write(bytes, 0, bytes.Length);
			gZipStream.Close();
		}
		return memoryStream.ToArray();
	}

	private string Decompress(byte[] data)
	{
		// Copies the input into a stream and rewinds it so decompression starts at the first byte.
		// It then reads 64-byte chunks until Read returns 0 and decodes the collected bytes as
		// UTF-8.
		MemoryStream memoryStream = new MemoryStream();
		MemoryStream memoryStream2 = new MemoryStream();
		memoryStream2.Write(data, 0, data.Length);
		memoryStream2.Position = 0L;
		using (GZipStream gZipStream = new GZipStream(memoryStream2, CompressionMode.Decompress, leaveOpen: true))
		{
			byte[] buffer = new byte[64];
			int num = gZipStream.Read(buffer, 0, buffer.Length);
			while (num > 0)
			{
				memoryStream.Write(buffer, 0, num);
				num = gZipStream.Read(buffer, 0, buffer.Length);
			}
			gZipStream.Close();
		}
		return Encoding.UTF8.GetString(memoryStream.ToArray());
	}
}
