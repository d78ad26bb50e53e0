using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// The gym desk's rows as the cloud exchanges them, one list per kind, each row its columns by
	/// name. Kinds without a table here stay empty. Skipped names the rows the other side refused.
	/// </summary>
	public class ResvSyncPackage
	{
		public List<Dictionary<string, object>> Resources { get; set; } = new ();
		public List<Dictionary<string, object>> Schedules { get; set; } = new ();
		public List<Dictionary<string, object>> Memberships { get; set; } = new ();
		public List<Dictionary<string, object>> Passes { get; set; } = new ();
		public List<Dictionary<string, object>> Bookings { get; set; } = new ();
		public List<Dictionary<string, object>> FolioCharges { get; set; } = new ();
		public List<Dictionary<string, object>> Checkins { get; set; } = new ();
		public List<Dictionary<string, object>> DeletedSchedules { get; set; } = new ();
		public List<Dictionary<string, object>> DeletedFolioCharges { get; set; } = new ();
		public List<Dictionary<string, object>> Equipment { get; set; } = new ();
		public List<Dictionary<string, object>> Exercises { get; set; } = new ();
		public List<Dictionary<string, object>> MemberPhotos { get; set; } = new ();
		public List<Dictionary<string, object>> Programs { get; set; } = new ();
		public List<Dictionary<string, object>> DeletedPrograms { get; set; } = new ();
		public List<Dictionary<string, object>> WorkoutLogs { get; set; } = new ();

		public List<string> Skipped { get; set; } = new ();

		public List<string> SkippedKeys { get; set; } = new ();

		[JsonIgnore]
		public bool IsEmpty => Lists ().All (l => l.rows.Count == 0);

		/// <summary>The lists by kind, with the table each is kept in (null: none here).</summary>
		internal IEnumerable<(string kind, string table, List<Dictionary<string, object>> rows)> Lists ()
		{
			yield return ("Resources", "resvresources", Resources);
			yield return ("Schedules", "resvclasses", Schedules);
			yield return ("Memberships", "resvmemberships", Memberships);
			yield return ("Passes", "resvpasses", Passes);
			yield return ("Bookings", "resvbookings", Bookings);
			yield return ("Checkins", "resvcheckins", Checkins);
			yield return ("FolioCharges", null, FolioCharges);
			yield return ("DeletedSchedules", null, DeletedSchedules);
			yield return ("DeletedFolioCharges", null, DeletedFolioCharges);
			yield return ("Equipment", null, Equipment);
			yield return ("Exercises", null, Exercises);
			yield return ("MemberPhotos", null, MemberPhotos);
			yield return ("Programs", null, Programs);
			yield return ("DeletedPrograms", null, DeletedPrograms);
			yield return ("WorkoutLogs", null, WorkoutLogs);
		}

		internal static string KeyOf (string kind, Dictionary<string, object> row)
		{
			return kind + ":" + (row.TryGetValue ("ID", out object id) ? Convert.ToString (id) : string.Empty);
		}
	}

	/// <summary>What was last exchanged: each row's key and its contents then, to tell the rows changed since.</summary>
	public class ResvSyncState
	{
		private const string Key = "ResvSyncState";

		public Dictionary<string, string> Rows { get; set; } = new ();

		public static ResvSyncState Load ()
		{
			string json = ConfigEntry.GetByName (Key, 1)?.Value;
			return string.IsNullOrEmpty (json) ? new ResvSyncState () : JsonConvert.DeserializeObject<ResvSyncState> (json) ?? new ResvSyncState ();
		}

		public void Save ()
		{
			ConfigEntry entry = ConfigEntry.GetByName (Key, 1) ?? new ConfigEntry { Key = Key, UserId = 1 };
			entry.Value = JsonConvert.SerializeObject (this);
			entry.CommitChanges ();
		}
	}

	/// <summary>A merge of this desk's rows with the cloud's: what to send, what to take, and the state after.</summary>
	public class ResvSyncMerge
	{
		public ResvSyncPackage ToPush { get; } = new ResvSyncPackage ();

		public ResvSyncPackage ToApply { get; } = new ResvSyncPackage ();

		public ResvSyncState NewState { get; } = new ResvSyncState ();

		/// <summary>The rows of these keys count as not exchanged, so the next run tries them again.</summary>
		public void Forget (IEnumerable<string> keys)
		{
			foreach (string key in keys ?? Enumerable.Empty<string> ())
				NewState.Rows.Remove (key);
		}
	}

	/// <summary>The exchange of the gym desk's rows with the cloud (026's reservation stage).</summary>
	public static class ResvSync
	{
		/// <summary>The desk's rows, up to the moment given.</summary>
		public static ResvSyncPackage Export (DateTime until)
		{
			ResvSyncPackage package = new ResvSyncPackage ();
			foreach (var (_, table, rows) in package.Lists ().Where (l => l.table != null))
				using (IDataReader reader = BusinessDomain.DataAccessProvider.ExecuteReader ($"SELECT * FROM {table} ORDER BY ID"))
					while (reader.Read ())
						rows.Add (Enumerable.Range (0, reader.FieldCount).ToDictionary (reader.GetName, i => reader.IsDBNull (i) ? null : reader.GetValue (i)));
			return package;
		}

		/// <summary>The request that asks the cloud for its rows: the desk's own, so it can answer with what differs.</summary>
		public static string ExportRequestJson (ResvSyncPackage local)
		{
			return JsonConvert.SerializeObject (local);
		}

		/// <summary>
		/// Rows changed here since the last exchange are sent; rows changed in the cloud and not here
		/// are taken; a row changed on both sides is sent (this desk wins).
		/// </summary>
		public static ResvSyncMerge Merge (ResvSyncPackage local, ResvSyncPackage remote, ResvSyncState state)
		{
			ResvSyncMerge merge = new ResvSyncMerge ();
			var remoteLists = remote.Lists ().ToDictionary (l => l.kind, l => l.rows);
			foreach (var (kind, _, rows) in local.Lists ()) {
				var push = merge.ToPush.Lists ().First (l => l.kind == kind).rows;
				var apply = merge.ToApply.Lists ().First (l => l.kind == kind).rows;
				HashSet<string> pushed = new HashSet<string> ();
				foreach (Dictionary<string, object> row in rows) {
					string key = ResvSyncPackage.KeyOf (kind, row), json = JsonConvert.SerializeObject (row);
					if (!state.Rows.TryGetValue (key, out string old) || old != json) {
						push.Add (row);
						pushed.Add (key);
					}
					merge.NewState.Rows [key] = json;
				}
				foreach (Dictionary<string, object> row in remoteLists [kind]) {
					string key = ResvSyncPackage.KeyOf (kind, row), json = JsonConvert.SerializeObject (row);
					if (pushed.Contains (key) || (merge.NewState.Rows.TryGetValue (key, out string mine) && mine == json))
						continue;
					apply.Add (row);
					merge.NewState.Rows [key] = json;
				}
			}
			return merge;
		}

		/// <summary>Writes the rows into their tables, in place of those of the same id; a row that can't be written is skipped and named.</summary>
		public static ResvSyncPackage ImportWithReport (ResvSyncPackage package)
		{
			ResvSyncPackage report = new ResvSyncPackage ();
			DataProvider dp = BusinessDomain.DataAccessProvider;
			foreach (var (kind, table, rows) in package.Lists ()) {
				HashSet<string> columns = table == null ? new HashSet<string> () : new HashSet<string> (
					dp.ExecuteList<TableColumn> ($"SELECT name AS Name FROM pragma_table_info('{table}')").Select (c => c.Name), StringComparer.OrdinalIgnoreCase);
				foreach (Dictionary<string, object> row in rows) {
					string key = ResvSyncPackage.KeyOf (kind, row);
					string [] names = row.Keys.Where (columns.Contains).ToArray ();
					if (table == null || names.Length != row.Count || !names.Contains ("ID", StringComparer.OrdinalIgnoreCase)) {
						report.Skipped.Add (key);
						report.SkippedKeys.Add (key);
						continue;
					}
					try {
						dp.ExecuteNonQuery ($"INSERT OR REPLACE INTO {table} ({string.Join (", ", names.Select (n => "[" + n + "]"))}) VALUES ({string.Join (", ", names.Select ((n, i) => "@p" + i))})",
							names.Select ((n, i) => new DbParam ("p" + i, row [n])).ToArray ());
					} catch (Exception ex) {
						report.Skipped.Add (key + " " + ex.Message);
						report.SkippedKeys.Add (key);
					}
				}
			}
			return report;
		}

		private class TableColumn
		{
			[DbColumn ("Name")]
			public string Name { get; set; }
		}
	}
}
