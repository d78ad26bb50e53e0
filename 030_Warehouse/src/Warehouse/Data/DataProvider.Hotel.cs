using System;
using System.Collections.Generic;
using Warehouse.Business.Resv;

namespace Warehouse.Data
{
	/// <summary>
	/// The hotel desk's queries (Warehouse.Business.Resv): stays and blocks are bookings of kind
	/// Stay and Block, their lodging lines hold a room (ResourceID), their charges hold none. The
	/// ReportResv* hotel reports name their columns by their <see cref="DataField"/>s, as the gym's do.
	/// </summary>
	public abstract partial class DataProvider
	{
		private const string HotelStays = "SELECT * FROM resvbookings WHERE Deleted = 0 AND Kind IN (@stay, @block) ";

		private static DbParam [] HotelParams (params DbParam [] more)
		{
			List<DbParam> parameters = new List<DbParam> {
				new DbParam ("stay", BookingKind.Stay), new DbParam ("block", BookingKind.Block),
				new DbParam ("cancelled", BookingStatus.Cancelled), new DbParam ("noshow", BookingStatus.NoShow),
				new DbParam ("inhouse", BookingStatus.CheckedIn)
			};
			parameters.AddRange (more);
			return parameters.ToArray ();
		}

		public long CountResvStays ()
		{
			return ExecuteScalar<long> ("SELECT COUNT(*) FROM resvbookings WHERE Deleted = 0 AND Kind = @stay", HotelParams ());
		}

		/// <summary>The stays and blocks (not cancelled) that start before to and end after from, by arrival.</summary>
		public List<Booking> GetResvStays (DateTime from, DateTime to)
		{
			return ExecuteList<Booking> (HotelStays + "AND Status <> @cancelled AND StartDate < @to AND EndDate > @from ORDER BY StartDate, ID",
				HotelParams (new DbParam ("from", from), new DbParam ("to", to)));
		}

		/// <summary>The stays arriving on the day, not yet in house, cancelled or no-show.</summary>
		public List<Booking> GetResvArrivals (DateTime day)
		{
			return ExecuteList<Booking> (HotelStays + "AND Kind = @stay AND date(StartDate) = date(@day) AND Status NOT IN (@cancelled, @noshow, @inhouse, @out) ORDER BY ID",
				HotelParams (new DbParam ("day", day), new DbParam ("out", BookingStatus.CheckedOut)));
		}

		public List<Booking> GetResvInHouse ()
		{
			return ExecuteList<Booking> (HotelStays + "AND Kind = @stay AND Status = @inhouse ORDER BY EndDate, ID", HotelParams ());
		}

		private const string StayRooms = "IFNULL((SELECT GROUP_CONCAT(r.Name, ', ') FROM resvbookinglines rl JOIN resvresources r ON r.ID = rl.ResourceID " +
			"WHERE rl.BookingID = b.ID AND rl.Deleted = 0), '')";

		/// <summary>The stays: arrival (DocDate), departure (DueDate), state (DocType), guest (PartyCode), rooms (LocationCode), code (IdentityCode), lodging and charges.</summary>
		public DataQueryResult ReportResvStays (DataQuery query)
		{
			return ResvReport (query, "SELECT b.StartDate AS DocDate, b.EndDate AS DueDate, b.Status AS DocType, IFNULL(p.Company, '') AS PartyCode, " +
				StayRooms + " AS LocationCode, b.Code AS IdentityCode, b.Persons AS SeatsNum, " +
				"(SELECT IFNULL(SUM(l.Price * l.Qty), 0) FROM resvbookinglines l WHERE l.BookingID = b.ID AND l.Deleted = 0 AND l.ResourceID > 0) AS ProductPrice, " +
				"(SELECT IFNULL(SUM(l.Price * l.Qty), 0) FROM resvbookinglines l WHERE l.BookingID = b.ID AND l.Deleted = 0 AND l.ResourceID <= 0) AS Value " +
				"FROM resvbookings b LEFT JOIN partners p ON p.ID = b.PartnerID WHERE b.Deleted = 0 AND b.Kind = @stay", null, HotelParams ());
		}

		private const string HotelNights = "WITH RECURSIVE nights (BookingID, ResourceID, Night, EndDate) AS (" +
			"SELECT l.BookingID, l.ResourceID, date(l.StartDate), date(l.EndDate) FROM resvbookinglines l JOIN resvbookings b ON b.ID = l.BookingID " +
			"WHERE l.Deleted = 0 AND b.Deleted = 0 AND l.ResourceID > 0 AND b.Kind = @stay AND b.Status NOT IN (@cancelled, @noshow) AND date(l.StartDate) < date(l.EndDate) " +
			"UNION ALL SELECT BookingID, ResourceID, date(Night, '+1 day'), EndDate FROM nights WHERE date(Night, '+1 day') < EndDate) ";

		/// <summary>Each room night sold: the night (DocDate and ResvDate), the room (ItemCode), the guest (PartyCode) and the night's price (Value).</summary>
		public DataQueryResult ReportResvOccupancy (DataQuery query)
		{
			return ResvReport (query, HotelNights + "SELECT datetime(n.Night) AS DocDate, n.Night AS ResvDate, r.Name AS ItemCode, IFNULL(p.Company, '') AS PartyCode, " +
				"b.Code AS IdentityCode, (SELECT l.Price FROM resvbookinglines l WHERE l.BookingID = n.BookingID AND l.ResourceID = n.ResourceID AND l.Deleted = 0) AS Value " +
				"FROM nights n JOIN resvresources r ON r.ID = n.ResourceID JOIN resvbookings b ON b.ID = n.BookingID LEFT JOIN partners p ON p.ID = b.PartnerID",
				null, HotelParams ());
		}

		/// <summary>The charges on the stays' accounts: when (DueDate), guest (PartyCode), item (ItemId, its name), stay (IdentityCode), quantity, price and amount (Value).</summary>
		public DataQueryResult ReportResvFolioCharges (DataQuery query)
		{
			return ResvReport (query, "SELECT l.StartDate AS DueDate, IFNULL(p.Company, '') AS PartyCode, IFNULL(g.Name, '') AS ItemId, IFNULL(g.Name, '') AS ItemName, " +
				"b.Code AS IdentityCode, " + StayRooms + " AS LocationCode, l.Qty AS ProductQuantity, l.Price AS ProductPrice, l.Qty * l.Price AS Value " +
				"FROM resvbookinglines l JOIN resvbookings b ON b.ID = l.BookingID LEFT JOIN partners p ON p.ID = b.PartnerID LEFT JOIN goods g ON g.ID = l.ItemID " +
				"WHERE l.Deleted = 0 AND b.Deleted = 0 AND b.Kind = @stay AND l.ResourceID <= 0", null, HotelParams ());
		}

		/// <summary>The rooms (DisplayText) with their clean state (CleanState), location (LocationCode) and today's guest (PartyCode).</summary>
		public DataQueryResult ReportResvHousekeeping (DataQuery query)
		{
			return ResvReport (query, "SELECT r.Name AS DisplayText, r.CleanState AS CleanState, IFNULL(o.Name, '') AS LocationCode, " +
				"IFNULL((SELECT p.Company FROM resvbookinglines l JOIN resvbookings b ON b.ID = l.BookingID JOIN partners p ON p.ID = b.PartnerID " +
				"WHERE l.ResourceID = r.ID AND l.Deleted = 0 AND b.Deleted = 0 AND b.Kind = @stay AND b.Status = @inhouse LIMIT 1), '') AS PartyCode " +
				"FROM resvresources r LEFT JOIN objects o ON o.ID = r.LocationID WHERE r.Deleted = 0 AND r.IsActive = 1 AND r.Kind = @room", null,
				HotelParams (new DbParam ("room", ResourceKind.HotelRoom)));
		}

		/// <summary>Each room (Code) on each of the days from the first (ResvDay): 1 in Value when a stay holds it that night, and its guest (PartyCode).</summary>
		public DataQueryResult ReportResvOccupancyByDay (DataQuery query, DateTime from, int days)
		{
			return ResvReport (query, HotelNights + ", days (Day) AS (SELECT date(@from) UNION ALL SELECT date(Day, '+1 day') FROM days WHERE Day < date(@from, @span)) " +
				"SELECT CASE WHEN r.Code <> '' THEN r.Code ELSE r.Name END AS Code, d.Day AS ResvDay, " +
				"CASE WHEN n.BookingID IS NULL THEN 0 ELSE 1 END AS Value, IFNULL(p.Company, '') AS PartyCode " +
				"FROM days d CROSS JOIN resvresources r LEFT JOIN nights n ON n.ResourceID = r.ID AND n.Night = d.Day " +
				"LEFT JOIN resvbookings b ON b.ID = n.BookingID LEFT JOIN partners p ON p.ID = b.PartnerID " +
				"WHERE r.Deleted = 0 AND r.IsActive = 1 AND r.Kind = @room", null,
				HotelParams (new DbParam ("room", ResourceKind.HotelRoom), new DbParam ("from", from), new DbParam ("span", "+" + (days - 1) + " days")));
		}
	}
}
