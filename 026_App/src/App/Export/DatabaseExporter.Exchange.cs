using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using App.Text;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.OS;

namespace App.Export;

public partial class DatabaseExporter
{
	private readonly Dictionary<string, HashSet<string>> dbColumns = new Dictionary<string, HashSet<string>> (StringComparer.OrdinalIgnoreCase);

	private FileChooserFilter [] XmlFilters => new [] {
		new FileChooserFilter { Name = string.Format (StringTable.GetString25 (), StringTable.GetString358 (), StringTable.GetString286 ()), FileMasks = new [] { StringTable.GetString286 () } }
	};

	/// <summary>
	/// The station's export: the documents since the last export (all tables of operations, in that
	/// period) and, when the settings say so, the items, partners, locations, users, currencies and
	/// payment types, into a compressed XML file the user chooses.
	/// </summary>
	public virtual void Export ()
	{
		string lastFilePath = ExportSettings.ReadConfigValue (ExportSettings.LAST_FILE_PATH);
		string folder = File.Exists (lastFilePath) ? Path.GetDirectoryName (lastFilePath) : Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
		if (!OSIntegration.ChooseFileForSave (Translator.GetString (StringTable.GetString200 ()), folder, StringTable.GetString102 () + StringTable.GetString345 (), out string filePath, XmlFilters))
			return;
		try {
			DateTime to = BusinessDomain.Now;
			ExportToFile (filePath, ExportSettings.GetLastExportDateTime (), to, BusinessDomain.GetExportImportConfig ().IncludeItemsOnExport);
			ExportSettings.SaveConfigValue (ExportSettings.LAST_EXPORT_DATETIME, to.ToString (StringTable.GetString174 ()));
			ExportSettings.SaveConfigValue (ExportSettings.LAST_FILE_PATH, filePath);
			AddLogMessage (string.Format (Translator.GetString (StringTable.GetString359 ()), filePath) + StringTable.GetString80 ());
		} catch (Exception ex) {
			ShowAlertMessage (Translator.GetString (StringTable.GetString356 ()));
			ErrorHandling.LogException (ex, ErrorSeverity.Error);
		}
	}

	/// <summary>
	/// Writes the file as the backup does: the number of records, the ticks of the export, the schema
	/// of the tables written (one line), then one XML record a line; the documents are those dated
	/// from..to.
	/// </summary>
	public void ExportToFile (string filePath, DateTime from, DateTime to, bool includeItems)
	{
		ApplyDecimalSeparator ();
		DbParam [] range = { new DbParam (StringTable.GetString342 (), from), new DbParam (StringTable.GetString343 (), to) };
		List<string> tables = (includeItems ? TablesItems : new List<string> ()).Concat (TablesOperations).ToList ();
		totalProgress = 0;
		currentProgressRow = 0;
		if (includeItems)
			CountTotalRows ();
		foreach (string table in TablesOperations)
			totalProgress += BusinessDomain.DataAccessProvider.ExecuteScalar<long> (TablesCount [table], range);

		DataSet dataSet = new DataSet (StringTable.GetString102 ());
		foreach (string table in tables)
			using (IDataReader reader = BusinessDomain.DataAccessProvider.ExecuteReader (StringTable.GetString346 () + table + " LIMIT 0")) {
				DataTable dataTable = new DataTable (table);
				for (int i = 0; i < reader.FieldCount; i++)
					dataTable.Columns.Add (reader.GetName (i), reader.GetFieldType (i));
				dataSet.Tables.Add (dataTable);
			}

		using GZipStream zip = new GZipStream (new FileStream (filePath, FileMode.Create, FileAccess.Write), CompressionMode.Compress);
		void Write (string text)
		{
			byte [] bytes = Encoding.UTF8.GetBytes (text);
			zip.Write (bytes, 0, bytes.Length);
		}
		Write (totalProgress + StringTable.GetString288 ());
		Write (BusinessDomain.Now.Ticks + StringTable.GetString288 ());
		StringWriter schema = new StringWriter ();
		dataSet.WriteXmlSchema (schema);
		Write (schema.ToString ().Replace ("\r", string.Empty).Replace ("\n", string.Empty) + StringTable.GetString288 ());
		foreach (string table in tables)
			using (IDataReader reader = TablesItems.Contains (table)
				? BusinessDomain.DataAccessProvider.ExecuteReader (Tables [table])
				: BusinessDomain.DataAccessProvider.ExecuteReader (Tables [table], range))
				while (reader.Read ()) {
					List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>> ();
					for (int i = 0; i < reader.FieldCount; i++)
						fields.Add (new KeyValuePair<string, object> (reader.GetName (i), reader.GetValue (i)));
					Write (BuildXmlRecord (table, fields) + StringTable.GetString288 ());
					ReportRow ();
				}
		Progress (1.0);
	}

	/// <summary>Asks for an exported file and reads it into the database.</summary>
	public virtual void Import ()
	{
		string lastFilePath = ExportSettings.ReadConfigValue (ExportSettings.LAST_FILE_PATH);
		string folder = File.Exists (lastFilePath) ? Path.GetDirectoryName (lastFilePath) : Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
		if (!OSIntegration.ChooseFileForOpen (Translator.GetString (StringTable.GetString200 ()), folder, out string filePath, XmlFilters))
			return;
		try {
			ImportFile (filePath);
			ExportSettings.SaveConfigValue (ExportSettings.LAST_FILE_PATH, filePath);
			AddLogMessage (Translator.GetString (StringTable.GetString170 ()) + StringTable.GetString80 ());
		} catch (Exception ex) {
			ShowAlertMessage (ex.Message);
			ErrorHandling.LogException (ex, ErrorSeverity.Error);
		}
	}

	/// <summary>
	/// Reads an export or backup: its schema, then each record into the table of its name, a row of
	/// the same id taking the record's fields; all in one transaction.
	/// </summary>
	public void ImportFile (string filePath)
	{
		ApplyDecimalSeparator ();
		string [] lines;
		using (GZipStream zip = new GZipStream (File.OpenRead (filePath), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader (zip, Encoding.UTF8))
			lines = reader.ReadToEnd ().Split (StringTable.GetString288 ());
		if (lines.Length < 3 || !long.TryParse (lines [0], out totalProgress))
			throw new InvalidDataException (Translator.GetString ("The file is not an export."));

		DataSet dataSet = new DataSet ();
		dataSet.ReadXmlSchema (new StringReader (lines [2]));
		currentDatatable = null;
		currentProgressRow = 0;
		using (DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider)) {
			foreach (string line in lines.Skip (3).Where (l => !string.IsNullOrWhiteSpace (l))) {
				ReadXmlIntoTable (dataSet, line);
				ReportRow ();
			}
			transaction.Complete ();
		}
		Progress (1.0);
	}

	private void ReportRow ()
	{
		currentProgressRow++;
		if (currentProgressRow % 1000 == 0 && totalProgress > 0)
			Progress (Number.Round ((double) currentProgressRow / totalProgress, 4));
	}

	/// <summary>A record of the items' tables: kept under its id.</summary>
	private void a (DataTable table, XElement record)
	{
		Store (table, record);
	}

	/// <summary>A record of the documents' tables: kept under its id.</summary>
	private void A (DataTable table, XElement record)
	{
		Store (table, record);
	}

	/// <summary>Writes the record's fields that are columns of the table: a new row, or into the row of its id (its other columns kept).</summary>
	private void Store (DataTable table, XElement record)
	{
		if (table == null)
			return;
		if (!dbColumns.TryGetValue (table.TableName, out HashSet<string> columns))
			dbColumns [table.TableName] = columns = new HashSet<string> (BusinessDomain.DataAccessProvider.ExecuteArray<string> (
				"SELECT name FROM pragma_table_info(@table)", new DbParam ("table", table.TableName)), StringComparer.OrdinalIgnoreCase);
		XElement [] fields = record.Elements ().Where (e => columns.Contains (e.Name.LocalName) && table.Columns.Contains (e.Name.LocalName)).ToArray ();
		if (fields.Length == 0)
			return;
		BusinessDomain.DataAccessProvider.ExecuteNonQuery (
			$"INSERT INTO {table.TableName} ({string.Join (", ", fields.Select (f => "[" + f.Name.LocalName + "]"))}) VALUES ({string.Join (", ", fields.Select ((f, i) => "@p" + i))}) " +
			$"ON CONFLICT DO UPDATE SET {string.Join (", ", fields.Select (f => "[" + f.Name.LocalName + "] = excluded.[" + f.Name.LocalName + "]"))}",
			fields.Select ((f, i) => new DbParam ("p" + i, f.Value)).ToArray ());
	}
}
