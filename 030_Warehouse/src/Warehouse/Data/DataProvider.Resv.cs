using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// The gym desk's queries (Warehouse.Business.Resv): the overlap count of a resource and the
	/// ReportResv* reports. Each report's rows name their columns by their <see cref="DataField"/>s;
	/// the report's filters narrow those rows before any grouping.
	/// </summary>
	public abstract partial class DataProvider
	{
		/// <summary>The bookings (not cancelled or no-show) holding the resource between start and end, other than the one excluded.</summary>
		public long CountResvOverlaps (long resourceId, DateTime start, DateTime end, long excludeBookingId)
		{
			return ExecuteScalar<long> ("SELECT COUNT(DISTINCT l.BookingID) FROM resvbookinglines l JOIN resvbookings b ON b.ID = l.BookingID " +
				"WHERE l.Deleted = 0 AND b.Deleted = 0 AND l.ResourceID = @resource AND l.StartDate < @end AND l.EndDate > @start " +
				"AND b.Status NOT IN (@cancelled, @noshow) AND b.ID <> @exclude",
				new DbParam ("resource", resourceId), new DbParam ("start", start), new DbParam ("end", end), new DbParam ("exclude", excludeBookingId),
				new DbParam ("cancelled", BookingStatus.Cancelled), new DbParam ("noshow", BookingStatus.NoShow));
		}

		public DataQueryResult ReportResvCheckins (DataQuery query)
		{
			return ResvReport (query, "SELECT c.At AS ResvCheckDateTime, c.PartnerID AS PartnerId, p.Company AS PartnerName, " +
				"IFNULL(g.Name, '') AS ResourceName, CASE WHEN c.IsExit = 1 THEN @out ELSE @in END AS ResvStatus, IFNULL(c.Note, '') AS Note " +
				"FROM resvcheckins c JOIN partners p ON p.ID = c.PartnerID LEFT JOIN resvmemberships m ON m.ID = c.MembershipID " +
				"LEFT JOIN resvpasses s ON s.ID = c.PassID LEFT JOIN goods g ON g.ID = IFNULL(m.ItemID, s.ItemID) WHERE c.Deleted = 0", null,
				new DbParam ("in", Translator.GetString ("In")), new DbParam ("out", Translator.GetString ("Out")));
		}

		/// <summary>The entries by hour of the day (GroupAttribute1) and ISO day of the week (GroupAttribute2).</summary>
		public DataQueryResult ReportResvCheckinsByHour (DataQuery query)
		{
			return ResvReport (query, "SELECT At AS ResvCheckDateTime, PartnerID AS PartnerId FROM resvcheckins WHERE Deleted = 0 AND IsExit = 0",
				"SELECT CAST(strftime('%H', ResvCheckDateTime) AS INTEGER) AS GroupAttribute1, " +
				"(CAST(strftime('%w', ResvCheckDateTime) AS INTEGER) + 6) % 7 + 1 AS GroupAttribute2, COUNT(*) AS Value " +
				"FROM ({0}) GROUP BY 1, 2");
		}

		/// <summary>Each class session: places taken (SeatsNum), members who came (Value) and the room's capacity.</summary>
		public DataQueryResult ReportResvClassAttendance (DataQuery query)
		{
			return ResvReport (query, "SELECT l.StartDate AS ReserveStartDate, IFNULL(gg.Name, '') AS ItemsGroupName, IFNULL(e.FullName, '') AS Clerk, " +
				"r.Name AS ResvResourceName, IFNULL(g.Name, '') AS ItemName, r.Capacity AS Capacity, b.Status AS Status, l.ResourceID AS ResourceID " +
				"FROM resvbookinglines l JOIN resvbookings b ON b.ID = l.BookingID JOIN resvresources r ON r.ID = l.ResourceID " +
				"LEFT JOIN goods g ON g.ID = l.ItemID LEFT JOIN goodsgroups gg ON gg.ID = g.GroupID LEFT JOIN employees e ON e.ID = r.EmployeeID " +
				"WHERE l.Deleted = 0 AND b.Deleted = 0 AND b.Kind = @event AND b.Status NOT IN (@cancelled, @noshow)",
				"SELECT ReserveStartDate, ItemsGroupName, Clerk, ResvResourceName, ItemName, COUNT(*) AS SeatsNum, " +
				"SUM(CASE WHEN Status IN (@attended, @done) THEN 1 ELSE 0 END) AS Value, Capacity FROM ({0}) " +
				"GROUP BY ResourceID, ReserveStartDate", ResvStatusParams ());
		}

		/// <summary>The members with check-ins, the days since their last (DaysSinceCheckin) and the group of their membership's item.</summary>
		public DataQueryResult ReportResvInactive (DataQuery query)
		{
			return ResvReport (query, "SELECT p.ID AS PartnerId, p.Company AS PartnerName, p.eMail AS GroupEmail, p.Phone AS Phone, " +
				"IFNULL((SELECT gg.Name FROM resvmemberships m JOIN goods g ON g.ID = m.ItemID JOIN goodsgroups gg ON gg.ID = g.GroupID " +
				"WHERE m.PartnerID = p.ID AND m.Deleted = 0 ORDER BY m.ID DESC LIMIT 1), '') AS ItemsGroupName, MAX(c.At) AS LastCheckin, " +
				"CAST(julianday(date(@today)) - julianday(date(MAX(c.At))) AS INTEGER) AS DaysSinceCheckin " +
				"FROM partners p JOIN resvcheckins c ON c.PartnerID = p.ID AND c.Deleted = 0 AND c.IsExit = 0 WHERE p.Deleted = 0 GROUP BY p.ID", null,
				new DbParam ("today", BusinessDomain.Today));
		}

		/// <summary>The sales of the memberships' items by month (GroupDate) and item (GroupField, GroupClassFieldsId): how many (SeatsNum) and how much (Value).</summary>
		public DataQueryResult ReportResvMembershipFlow (DataQuery query)
		{
			return ResvReport (query, "SELECT o.Date AS Date, o.Acct AS Acct, o.GoodID AS GoodID, g.Name AS ItemName, o.Qtty * o.PriceOut AS Amount " +
				"FROM operations o JOIN goods g ON g.ID = o.GoodID WHERE o.OperType = @sale AND o.GoodID IN (SELECT ItemID FROM resvmemberships WHERE Deleted = 0)",
				"SELECT strftime('%Y-%m', Date) AS GroupDate, ItemName AS GroupField, GoodID AS GroupClassFieldsId, COUNT(DISTINCT Acct) AS SeatsNum, " +
				"SUM(Amount) AS Value FROM ({0}) GROUP BY 1, 3", new DbParam ("sale", OperationType.Sale));
		}

		/// <summary>The memberships with their state (Membership: the <see cref="MembershipStatus"/>) and paid-through day (MembershipExpiry).</summary>
		public DataQueryResult ReportResvMemberships (DataQuery query)
		{
			return ResvReport (query, "SELECT p.Company AS PartnerName, p.Company2 AS PartnerLastName, p.Code AS ContactCode, IFNULL(g.Name, '') AS ItemName, " +
				"m.StartDate AS StartDate, m.PaidThrough AS MembershipExpiry, m.Status AS Membership " + ResvMembershipsFrom, null);
		}

		/// <summary>The active memberships paid before today, with the days since (MembershipOverdueDays).</summary>
		public DataQueryResult ReportResvOverdue (DataQuery query)
		{
			return ResvReport (query, "SELECT p.Company AS PartnerName, p.Company2 AS PartnerLastName, p.Code AS ContactCode, IFNULL(g.Name, '') AS ItemName, " +
				"m.PaidThrough AS MembershipExpiry, CAST(julianday(date(@today)) - julianday(date(m.PaidThrough)) AS INTEGER) AS MembershipOverdueDays, " +
				"p.Phone AS Phone, p.eMail AS GroupEmail " + ResvMembershipsFrom + " AND m.Status = @active AND date(m.PaidThrough) < date(@today)", null,
				new DbParam ("today", BusinessDomain.Today), new DbParam ("active", MembershipStatus.Active));
		}

		private const string ResvMembershipsFrom = "FROM resvmemberships m JOIN partners p ON p.ID = m.PartnerID LEFT JOIN goods g ON g.ID = m.ItemID WHERE m.Deleted = 0";

		/// <summary>
		/// By month of start (RetentionCohort) and for each period in months (RetentionMonth) already
		/// over by today: the memberships started (SeatsNum) and those paid through the period's end (Value).
		/// </summary>
		public DataQueryResult ReportResvRetention (DataQuery query, DateTime today, int [] periods)
		{
			List<DbParam> parameters = new List<DbParam> { new DbParam ("today", today) };
			List<string> selects = new List<string> ();
			for (int i = 0; i < periods.Length; i++) {
				string months = "@months" + i;
				parameters.Add (new DbParam (months, "+" + periods [i] + " months"));
				parameters.Add (new DbParam ("period" + i, periods [i]));
				selects.Add ($"SELECT RetentionCohort, @period{i} AS RetentionMonth, COUNT(*) AS SeatsNum, " +
					$"SUM(CASE WHEN date(PaidThrough) >= date(StartDate, {months}) THEN 1 ELSE 0 END) AS Value FROM ({{0}}) " +
					$"WHERE date(StartDate, {months}) <= date(@today) GROUP BY RetentionCohort");
			}
			if (selects.Count == 0)
				selects.Add ("SELECT RetentionCohort, 0 AS RetentionMonth, COUNT(*) AS SeatsNum, COUNT(*) AS Value FROM ({0}) GROUP BY RetentionCohort");
			return ResvReport (query, "SELECT strftime('%Y-%m', m.StartDate) AS RetentionCohort, m.StartDate AS StartDate, m.PaidThrough AS PaidThrough, " +
				"p.Code AS ContactCode FROM resvmemberships m JOIN partners p ON p.ID = m.PartnerID WHERE m.Deleted = 0 AND m.Status <> @estimate",
				string.Join (" UNION ALL ", selects), parameters.Append (new DbParam ("estimate", MembershipStatus.Estimate)).ToArray ());
		}

		/// <summary>The gym's sales by month (ResvRevenueMonth) and source (ResvRevenueSource): memberships, passes and bookings.</summary>
		public DataQueryResult ReportResvRevenue (DataQuery query)
		{
			return ResvReport (query, "SELECT o.Date AS DocumentDate, o.Qtty * o.PriceOut AS Amount, CASE " +
				"WHEN o.GoodID IN (SELECT ItemID FROM resvmemberships WHERE Deleted = 0) THEN @memberships " +
				"WHEN o.GoodID IN (SELECT ItemID FROM resvpasses WHERE Deleted = 0) THEN @passes " +
				"WHEN o.Acct IN (SELECT SaleID FROM resvbookings WHERE Deleted = 0 AND SaleID IS NOT NULL) THEN @bookings END AS ResvRevenueSource " +
				"FROM operations o WHERE o.OperType = @sale",
				"SELECT strftime('%Y-%m', DocumentDate) AS ResvRevenueMonth, ResvRevenueSource, SUM(Amount) AS Value FROM ({0}) " +
				"WHERE ResvRevenueSource IS NOT NULL GROUP BY 1, 2",
				new DbParam ("sale", OperationType.Sale), new DbParam ("memberships", Translator.GetString ("Memberships")),
				new DbParam ("passes", Translator.GetString ("Passes")), new DbParam ("bookings", Translator.GetString ("Bookings")));
		}

		/// <summary>The staff's checked-out appointments: the service (CommissionService), its amount and the staff's commission on it.</summary>
		public DataQueryResult ReportResvStaffCommissions (DataQuery query)
		{
			return ResvReport (query, "SELECT l.StartDate AS BookingStart, r.Name AS StaffName, IFNULL(g.Name, '') AS CommissionService, " +
				"date(l.StartDate) AS CommissionDate, l.Price * l.Qty AS Amount, r.CommissionPercent AS CommissionPercent, " +
				"l.Price * l.Qty * r.CommissionPercent / 100 AS Value FROM resvbookinglines l JOIN resvbookings b ON b.ID = l.BookingID " +
				"JOIN resvresources r ON r.ID = l.ResourceID LEFT JOIN goods g ON g.ID = l.ItemID " +
				"WHERE l.Deleted = 0 AND b.Deleted = 0 AND b.Kind = @appointment AND b.Status = @done AND r.Kind = @staff", null,
				new DbParam ("appointment", BookingKind.Appointment), new DbParam ("done", BookingStatus.CheckedOut), new DbParam ("staff", ResourceKind.Staff));
		}

		private static DbParam [] ResvStatusParams ()
		{
			return new [] {
				new DbParam ("event", BookingKind.Event), new DbParam ("cancelled", BookingStatus.Cancelled), new DbParam ("noshow", BookingStatus.NoShow),
				new DbParam ("attended", BookingStatus.CheckedIn), new DbParam ("done", BookingStatus.CheckedOut)
			};
		}

		/// <summary>
		/// The rows of the query that pass the filters (each on the column its field names), grouped
		/// by grouped ({0} the filtered rows) when given. A membership state filter of -1 passes all.
		/// </summary>
		private DataQueryResult ResvReport (DataQuery query, string rows, string grouped, params DbParam [] extra)
		{
			List<DbParam> parameters = new List<DbParam> (extra ?? new DbParam [0]);
			List<string> conditions = new List<string> ();
			foreach (DataFilter filter in query.Filters.Where (f => f.IsValid && f.Logic != DataFilterLogic.None && f.Values.Length > 0 && f.Values [0] != null)) {
				if (filter.FilteredFields.Any (f => f.StrongField == DataField.Membership) && Convert.ToInt64 (filter.Values [0]) < 0)
					continue;
				string first = "@rf" + parameters.Count;
				parameters.Add (new DbParam (first, filter.Values [0]));
				string second = first;
				if (filter.Logic == DataFilterLogic.InRange && filter.Values.Length > 1) {
					second = "@rf" + parameters.Count;
					parameters.Add (new DbParam (second, filter.Values [1]));
				}
				conditions.Add ("(" + string.Join (" OR ", filter.FilteredFields.Select (f => {
					string column = "r.[" + FieldsTable.GetFieldAlias (f) + "]";
					switch (filter.Logic) {
					case DataFilterLogic.Equal: return column + " = " + first;
					case DataFilterLogic.NotEqual: return column + " <> " + first;
					case DataFilterLogic.GreaterThanOrEqual: return column + " >= " + first;
					case DataFilterLogic.Contains: return column + " LIKE '%' || " + first + " || '%'";
					default: return column + " BETWEEN " + first + " AND " + second;
					}
				})) + ")");
			}
			string sql = "SELECT * FROM (" + rows + ") AS r" + (conditions.Count > 0 ? " WHERE " + string.Join (" AND ", conditions) : string.Empty);
			if (grouped != null)
				sql = string.Format (grouped, sql);

			List<LazyTableDataRow> result = new List<LazyTableDataRow> ();
			string [] columns;
			using (IDataReader reader = ExecuteReader (sql, parameters.ToArray ())) {
				columns = Enumerable.Range (0, reader.FieldCount).Select (reader.GetName).ToArray ();
				while (reader.Read ()) {
					object [] values = new object [reader.FieldCount];
					reader.GetValues (values);
					result.Add (new LazyTableDataRow (values.Select (v => v is DBNull ? null : v).ToArray ()));
				}
			}
			return new DataQueryResult (query, columns, new LazyListModel<LazyTableDataRow> (() => result));
		}
	}
}
