using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using App.Text;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Data;

namespace App.Export
{
	public partial class CloudSyncClient
	{
		/// <summary>The service's upload of a stage's rows: api/sync/{name}.</summary>
		private const string SyncPath = "api/sync/";

		/// <summary>
		/// Runs a stage of the report: Running while it works, then Ok (Warning with warnings) and the
		/// stage's answer as its detail, or Error and the error. A failed required stage ends the run,
		/// so the stages after it are reported skipped.
		/// </summary>
		private async Task RunStageAsync (string key, Func<Task<string>> stage, bool required = true)
		{
			SyncStage current = report [key] ?? new SyncStage { Key = key };
			currentStage = current;
			current.State = JobStatus.Running;
			NotifyReportChanged ();
			Stopwatch watch = Stopwatch.StartNew ();
			try {
				current.Detail = await stage ();
				if (current.State == JobStatus.Running)
					current.State = current.Warnings.Count > 0 ? JobStatus.Warning : JobStatus.Ok;
				AddLogMessage?.Invoke (current.Name + StringTable.GetString108 () + current.Detail + StringTable.GetString80 ());
			} catch (Exception ex) {
				current.State = JobStatus.Error;
				current.Detail = Warehouse.Business.CloudHttp.Describe (ex, apiURL);
				isErrorState = true;
				AddLogMessage?.Invoke (current.Name + StringTable.GetString108 () + current.Detail + StringTable.GetString80 ());
				Warehouse.Business.ErrorHandling.LogException (ex, Warehouse.Business.ErrorSeverity.Warning);
				if (required)
					throw;
			} finally {
				current.Seconds = watch.Elapsed.TotalSeconds;
				currentStage = null;
				NotifyReportChanged ();
			}
		}

		/// <summary>The rows of the query, each its columns by name (passwords left out).</summary>
		private static List<Dictionary<string, object>> ReadRows (string sql, params DbParam [] parameters)
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>> ();
			using (IDataReader reader = BusinessDomain.DataAccessProvider.ExecuteReader (sql, parameters))
				while (reader.Read ())
					rows.Add (Enumerable.Range (0, reader.FieldCount).Where (i => !reader.GetName (i).Equals (StringTable.GetString298 (), StringComparison.OrdinalIgnoreCase))
						.ToDictionary (reader.GetName, i => reader.IsDBNull (i) ? null : reader.GetValue (i)));
			return rows;
		}

		/// <summary>Sends the tables' rows ({"table": [rows]}) as the stage's upload; the answer counts the records taken.</summary>
		private async Task<string> PostTablesAsync (string name, bool gzip, params (string table, string sql) [] tables)
		{
			string json = JsonConvert.SerializeObject (tables.ToDictionary (t => t.table, t => ReadRows (t.sql)));
			HttpResponseMessage response;
			if (gzip) {
				MemoryStream buffer = new MemoryStream ();
				using (GZipStream zip = new GZipStream (buffer, CompressionMode.Compress, true)) {
					byte [] bytes = Encoding.UTF8.GetBytes (json);
					zip.Write (bytes, 0, bytes.Length);
				}
				response = await PostGzipAsync (SyncPath + name, buffer.ToArray ());
			} else
				response = await PostJsonAsync (SyncPath + name, json);
			string body = await response.Content.ReadAsStringAsync ();
			if (!response.IsSuccessStatusCode)
				throw new HttpRequestException (string.IsNullOrEmpty (body) ? response.ReasonPhrase : body);
			return FormatResultCount (body);
		}

		/// <summary>
		/// The documents compressed: this station's lines of documents (local), and with operations
		/// also its payments and cash book, each from the id after the last one sent.
		/// </summary>
		private async Task<string> ExportGzipAsync (bool local, bool operations)
		{
			long lastOperation = ExportSettings.GetLastExportOperationsId (), lastPayment = ExportSettings.GetLastExportPaymentsId (), lastCash = ExportSettings.GetLastExportCashbookId ();
			var tables = new List<(string, string)> { ("operations", "SELECT * FROM operations WHERE ID > " + lastOperation + " ORDER BY ID") };
			if (operations) {
				tables.Add (("payments", "SELECT * FROM payments WHERE ID > " + lastPayment + " ORDER BY ID"));
				tables.Add (("cashbook", "SELECT * FROM cashbook WHERE ID > " + lastCash + " ORDER BY ID"));
			}
			string result = await PostTablesAsync (local ? "local" : "operations", true, tables.ToArray ());
			ExportSettings.SaveConfigValue (ExportSettings.LAST_EXPORT_OPERATIONS_ID, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT IFNULL(MAX(ID), 0) FROM operations").ToString ());
			if (operations) {
				ExportSettings.SaveConfigValue (ExportSettings.LAST_EXPORT_PAYMENTS_ID, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT IFNULL(MAX(ID), 0) FROM payments").ToString ());
				ExportSettings.SaveConfigValue (ExportSettings.LAST_EXPORT_CASHBOOK_ID, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT IFNULL(MAX(ID), 0) FROM cashbook").ToString ());
			}
			return result;
		}

		private Task<string> ExportLocationsAsync () => PostTablesAsync ("locations", false, ("objects", "SELECT * FROM objects ORDER BY ID"));

		private Task<string> ExportClassesAsync () => PostTablesAsync ("classes", false, ("resvclasses", "SELECT * FROM resvclasses ORDER BY ID"));

		/// <summary>The session passes (all of them; full is the same here).</summary>
		private Task<string> ExportPassesAsync (bool full) => PostTablesAsync ("passes", false, ("resvpasses", "SELECT * FROM resvpasses ORDER BY ID"));

		/// <summary>The items, their groups and the partners.</summary>
		private Task<string> ExportDataAsync (bool full) => PostTablesAsync ("data", true, ("goods", "SELECT * FROM goods ORDER BY ID"),
			("goodsgroups", "SELECT * FROM goodsgroups ORDER BY ID"), ("partners", "SELECT * FROM partners ORDER BY ID"));

		/// <summary>The desk's resources and bookable services.</summary>
		private Task<string> ExportResvAsync (bool full) => PostTablesAsync ("resv", false, ("resvresources", "SELECT * FROM resvresources ORDER BY ID"),
			("resvservices", "SELECT * FROM resvservices ORDER BY ID"));

		private Task<string> ExportBookingsAsync () => PostTablesAsync ("bookings", false, ("resvbookings", "SELECT * FROM resvbookings ORDER BY ID"),
			("resvbookinglines", "SELECT * FROM resvbookinglines ORDER BY ID"));

		private Task<string> ExportCheckinsAsync (bool full) => PostTablesAsync ("checkins", false, ("resvcheckins", "SELECT * FROM resvcheckins ORDER BY ID"));

		private Task<string> ExportMembersAsync () => PostTablesAsync ("members", false, ("resvmemberships", "SELECT * FROM resvmemberships ORDER BY ID"));

		private Task<string> ExportUsersAsync () => PostTablesAsync ("users", false, ("users", "SELECT * FROM users ORDER BY ID"));

		/// <summary>The JSON-files mode's run: the stages of the import (connection, this station's documents, locations, classes).</summary>
		public void Import ()
		{
			_ = SynchronizeAsync ();
		}
	}
}
