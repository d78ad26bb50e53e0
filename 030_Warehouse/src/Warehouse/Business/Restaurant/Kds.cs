/*
 * Drives the kitchen display stations. Each terminal's settings live in their own XML file and are
 * always brought into range by Normalize, both when they are read and when they are written.
 * KdsService.Load reads the open table orders, keeps only lines whose item group code starts with
 * one of the station's prefixes, and builds one ticket per table and one course per moment the
 * lines were sent. KdsService.Mark sets the prepared flag of lines by id and counts the ids it
 * could not update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Warehouse.Data;

namespace Warehouse.Business.Restaurant
{
	/// <summary>The settings of one kitchen display station.</summary>
	public class KdsSettings
	{
		public string Name { get; set; } = string.Empty;
		public string Mode { get; set; } = string.Empty;
		public long LocationGroupId { get; set; }
		public int RefreshSeconds { get; set; } = 5;
		public int WarnMinutes { get; set; } = 10;
		public int LateMinutes { get; set; } = 20;
		public int FastFoodHours { get; set; } = 12;
		public bool Sound { get; set; } = true;
		public bool ShowPrepared { get; set; }
		/// <summary>
		/// A monitor of -1 is the default; Normalize raises any lower value to -1.
		/// </summary>
		public int Monitor { get; set; } = -1;
		public string Groups { get; set; } = string.Empty;

		/// <summary>A copy with the values brought into their ranges (late after warn, a monitor of -1 or more).</summary>
		public static KdsSettings Normalize (KdsSettings settings)
		{
			// A null settings object is treated as all defaults.
			KdsSettings s = settings ?? new KdsSettings ();
			// Warn is clamped first, because Late's lower bound depends on it. For example, Warn
			// 30 with Late 20 gives Late 31, and Warn 300 becomes 240 with Late at least 241.
			int warn = Math.Clamp (s.WarnMinutes, 1, 240);
			return new KdsSettings { Name = (s.Name ?? string.Empty).Trim (), Mode = s.Mode ?? string.Empty, LocationGroupId = Math.Max (0, s.LocationGroupId),
				RefreshSeconds = Math.Clamp (s.RefreshSeconds, 2, 300), WarnMinutes = warn, LateMinutes = Math.Clamp (s.LateMinutes, warn + 1, 480),
				FastFoodHours = Math.Clamp (s.FastFoodHours, 1, 72), Sound = s.Sound, ShowPrepared = s.ShowPrepared, Monitor = Math.Max (-1, s.Monitor),
				Groups = string.Join (",", KdsStation.ParsePrefixes (s.Groups)) };
		}
	}

	/// <summary>The stations' settings, one XML file per terminal in the data folder.</summary>
	public static class KdsSettingsStore
	{
		private static readonly XmlSerializer serializer = new XmlSerializer (typeof (KdsSettings));

		/// <summary>
		/// Only the letters and digits of the terminal name are kept, so "Bar 1" and "Bar-1" share
		/// the file "Kds_Bar1" plus the suffix plus ".xml".
		/// </summary>
		private static string FileOf (string terminal) =>
			Path.Combine (StoragePaths.UserAppDataFolder, "Kds_" + string.Concat ((terminal ?? string.Empty).Where (char.IsLetterOrDigit)) + StoragePaths.ConfigFileSufix + ".xml");

		public static bool Exists (string terminal) => File.Exists (FileOf (terminal));

		/// <summary>
		/// Opening a missing file throws, so callers check Exists first.
		/// </summary>
		public static KdsSettings Load (string terminal)
		{
			using FileStream stream = File.OpenRead (FileOf (terminal));
			return KdsSettings.Normalize ((KdsSettings) serializer.Deserialize (stream));
		}

		public static void Save (string terminal, KdsSettings settings)
		{
			using FileStream stream = File.Create (FileOf (terminal));
			// The file always holds the normalized values, not the raw ones passed in.
			serializer.Serialize (stream, KdsSettings.Normalize (settings));
		}
	}

	public static class KdsStation
	{
		/// <summary>The item-group code prefixes of a station, from a list split by commas, semicolons or spaces.</summary>
		public static IReadOnlyList<string> ParsePrefixes (string groups)
		{
			// Duplicates are dropped, keeping the first order, and matching is case-sensitive. For
			// example, "A; B,A" gives A and B.
			return (groups ?? string.Empty).Split (new [] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct ().ToList ();
		}
	}

	/// <summary>
	/// Load fills DetailId, OperType, Prepared, Quantity, ItemName and Note; the other fields keep
	/// the defaults set here.
	/// </summary>
	public class KdsLine
	{
		public long DetailId;
		public int OperType;
		public bool Prepared;
		public double Quantity;
		public string ItemName;
		public List<string> Modifiers = new List<string> ();
		public string Note;
		public string ChangeNote;
		public bool CanMark = true;
		public bool HeaderOnly;
		public bool IsComponent;
		public List<long> ComponentIds = new List<long> ();
	}

	/// <summary>
	/// Numbers start at 1 and follow the order in which the table's lines were sent.
	/// </summary>
	public class KdsCourse
	{
		public int Number;
		public DateTime StartedAt;
		public int AgeSeconds;
		public List<KdsLine> Lines = new List<KdsLine> ();
	}

	/// <summary>
	/// Key is "T" followed by the table id. AgeSeconds is the age of the oldest course, and
	/// PendingCount counts the unprepared lines.
	/// </summary>
	public class KdsTicket
	{
		public string Key;
		public long LocationId;
		public string LocationName;
		public string OrderId;
		public int OperType;
		public string OperatorName;
		public string PartnerName;
		public int AgeSeconds;
		public int PendingCount;
		public List<KdsCourse> Courses = new List<KdsCourse> ();
	}

	/// <summary>
	/// The number of ids that Mark could not update.
	/// </summary>
	public class KdsMarkResult
	{
		public int Refused;
	}

	/// <summary>
	/// The kitchen's view of the open table orders (table waiterorders): one ticket per table, one course per
	/// time the waiter sent lines, and the lines' prepared flags.
	/// </summary>
	public static class KdsService
	{
		/// <summary>The operation type of the waiters' table orders.</summary>
		public const int TableOrder = 1;

		/// <summary>
		/// The provider is read again from BusinessDomain on every use.
		/// </summary>
		private static DataProvider Db => BusinessDomain.DataAccessProvider;

		public static List<KdsTicket> Load (KdsSettings settings)
		{
			IReadOnlyList<string> prefixes = KdsStation.ParsePrefixes (settings.Groups);
			Dictionary<long, KdsTicket> tickets = new Dictionary<long, KdsTicket> ();
			DateTime now = DateTime.Now;
			// A group of 0 means every table. Lines already prepared are left out unless
			// ShowPrepared is set. Sorting by Date and then ID makes each table's lines arrive in
			// the order they were sent, which the course grouping below relies on.
			using (IDataReader reader = Db.ExecuteReader ("SELECT w.ID, w.TableID, o.Name, u.Name, p.Company, g.Name, w.Qtty, w.Note, w.Date, w.Prepared, IFNULL(gg.Code, '') " +
				"FROM waiterorders w LEFT JOIN objects o ON o.ID = w.TableID LEFT JOIN users u ON u.ID = w.UserID LEFT JOIN partners p ON p.ID = w.PartnerID AND w.PartnerID > 0 " +
				"LEFT JOIN goods g ON g.ID = w.GoodID LEFT JOIN goodsgroups gg ON gg.ID = g.GroupID " +
				"WHERE (@group = 0 OR o.GroupID = @group) AND (@prepared = 1 OR w.Prepared = 0) ORDER BY w.Date, w.ID",
				new DbParam ("group", settings.LocationGroupId), new DbParam ("prepared", settings.ShowPrepared ? 1 : 0))) {
				while (reader.Read ()) {
					// Items with no group get an empty code, which matches no prefix, so such
					// lines are dropped whenever prefixes are set. With no prefixes, every line is
					// kept.
					if (prefixes.Count > 0 && !prefixes.Any (reader.GetString (10).StartsWith))
						continue;
					long table = reader.GetInt64 (1);
					// Date must be text in exactly this format; any other form throws.
					DateTime sent = DateTime.ParseExact (reader.GetString (8), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					// The table's first line supplies the ticket's location, operator and partner
					// names.
					if (!tickets.TryGetValue (table, out KdsTicket ticket))
						tickets [table] = ticket = new KdsTicket { Key = "T" + table, LocationId = table, LocationName = reader.IsDBNull (2) ? null : reader.GetString (2),
							OperType = TableOrder, OperatorName = reader.IsDBNull (3) ? null : reader.GetString (3), PartnerName = reader.IsDBNull (4) ? null : reader.GetString (4) };
					KdsCourse course = ticket.Courses.LastOrDefault ();
					// Rows are sorted by time, so lines that share a send time fall into one
					// course. For example, lines sent at 12:00:00, 12:00:00 and 12:05:10 form
					// course 1 with two lines and course 2 with one.
					if (course == null || course.StartedAt != sent)
						ticket.Courses.Add (course = new KdsCourse { Number = ticket.Courses.Count + 1, StartedAt = sent, AgeSeconds = (int) (now - sent).TotalSeconds });
					// Any nonzero flag counts as prepared.
					bool prepared = reader.GetInt64 (9) != 0;
					course.Lines.Add (new KdsLine { DetailId = reader.GetInt64 (0), OperType = TableOrder, Prepared = prepared, Quantity = reader.GetDouble (6),
						ItemName = reader.IsDBNull (5) ? null : reader.GetString (5), Note = reader.GetString (7) });
					if (!prepared)
						ticket.PendingCount++;
				}
			}
			foreach (KdsTicket ticket in tickets.Values)
				ticket.AgeSeconds = ticket.Courses.Max (c => c.AgeSeconds);
			// The oldest tickets come first.
			return tickets.Values.OrderByDescending (t => t.AgeSeconds).ToList ();
		}

		/// <summary>Marks the lines prepared or not; a line no longer in the orders (paid, moved) is refused.</summary>
		public static KdsMarkResult Mark (int operType, List<long> detailIds, bool prepared)
		{
			// Each id is updated on its own. With any operation type other than TableOrder, every
			// id is refused. An id that matches no row is also refused. For example, three ids
			// with one already paid give Refused 1, and an empty list gives 0.
			KdsMarkResult result = new KdsMarkResult ();
			foreach (long id in detailIds)
				if (operType != TableOrder || Db.ExecuteNonQuery ("UPDATE waiterorders SET Prepared = @prepared WHERE ID = @id",
					new DbParam ("prepared", prepared ? 1 : 0), new DbParam ("id", id)) == 0)
					result.Refused++;
			return result;
		}
	}
}
