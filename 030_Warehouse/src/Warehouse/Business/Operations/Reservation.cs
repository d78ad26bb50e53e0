using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// A table booked for a time and a number of persons, with what is pre-ordered for it (tables reservations and
	/// reservationlines). Started, it becomes the table's order; <see cref="LotId"/> above 0 marks it as still to
	/// come, -1 as started or let go.
	/// </summary>
	public class Reservation : Operation<RestaurantOrderDetail>
	{
		private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		public Reservation ()
		{
			operationType = Data.OperationType.Reservation;
			LotId = 1;
		}

		private static DataProvider Db => BusinessDomain.DataAccessProvider;

		/// <summary>When the guests come.</summary>
		public DateTime DateTime { get; set; } = BusinessDomain.Now;

		public double Persons { get; set; }

		/// <summary>The note of the booking (who called, what for).</summary>
		public string Description { get; set; } = string.Empty;

		/// <summary>Above 0 while the reservation is to come; -1 once started as an order or let go.</summary>
		public long LotId { get; set; }

		/// <summary>The first stored line's id: above 0 when the reservation has stored lines.</summary>
		public long DetailId => details.Count > 0 ? details.Max (d => d.DetailId) : Id > 0 && Db.ExecuteScalar<long> ("SELECT COUNT(*) FROM reservationlines WHERE ReservationID = @id", new DbParam ("id", Id)) > 0 ? 1 : -1;

		/// <summary>1 while the reservation is to come, -1 when it is not (the chooser's column).</summary>
		public int ReservationIsActive => LotId > 0 ? 1 : -1;

		public string ReservationPartnerName => PartnerName;

		public string ReservationPhoneNumber => Partner.Cache.GetById (PartnerId)?.Telephone ?? string.Empty;

		public string ReservationEmail => Partner.Cache.GetById (PartnerId)?.Email ?? string.Empty;

		public RestaurantOrderDetail AddNewDetail ()
		{
			RestaurantOrderDetail detail = new RestaurantOrderDetail ();
			details.Add (detail);
			return detail;
		}

		/// <summary>Drops the lines kept here (withStored: they are deleted when the reservation is saved).</summary>
		public void ClearDetails (bool withStored = true)
		{
			details.Clear ();
		}

		protected override void LoadDetails (bool usePriceIn)
		{
			details.Clear ();
			if (Id <= 0)
				return;
			using IDataReader reader = Db.ExecuteReader ("SELECT ID, GoodID, Qtty, Price, Note, LocationID FROM reservationlines WHERE ReservationID = @id ORDER BY ID",
				new DbParam ("id", Id));
			while (reader.Read ()) {
				Item item = Item.Cache.GetById (reader.GetInt64 (1));
				RestaurantOrderDetail detail = new RestaurantOrderDetail ();
				if (item != null)
					detail.SetItem (item);
				detail.ItemId = reader.GetInt64 (1);
				detail.Quantity = reader.GetDouble (2);
				detail.PriceOut = detail.OriginalPriceOut = reader.GetDouble (3);
				detail.Note = reader.GetString (4);
				detail.LocationId = reader.GetInt64 (5);
				detail.DetailId = reader.GetInt64 (0);
				detail.IsDirty = false;
				details.Add (detail);
			}
		}

		/// <summary>Saves the reservation and its lines (the lines stored before are replaced).</summary>
		public override void Commit ()
		{
			using DbTransaction transaction = new DbTransaction (Db);
			DbParam [] head = {
				new DbParam ("loc", LocationId), new DbParam ("partner", PartnerId), new DbParam ("partnerName", PartnerName ?? string.Empty),
				new DbParam ("user", UserId), new DbParam ("at", DateTime.ToString (DateFormat, CultureInfo.InvariantCulture)),
				new DbParam ("persons", Persons), new DbParam ("description", Description ?? string.Empty), new DbParam ("note", Note ?? string.Empty),
				new DbParam ("lot", LotId), new DbParam ("id", Id)
			};
			if (Id > 0)
				Db.ExecuteNonQuery ("UPDATE reservations SET LocationID = @loc, PartnerID = @partner, PartnerName = @partnerName, UserID = @user, DateTime = @at, " +
					"Persons = @persons, Description = @description, Note = @note, LotID = @lot WHERE ID = @id", head);
			else
				Id = Db.ExecuteScalar<long> ("INSERT INTO reservations (LocationID, PartnerID, PartnerName, UserID, DateTime, Persons, Description, Note, LotID) " +
					"VALUES (@loc, @partner, @partnerName, @user, @at, @persons, @description, @note, @lot); SELECT last_insert_rowid()", head);
			Db.ExecuteNonQuery ("DELETE FROM reservationlines WHERE ReservationID = @id", new DbParam ("id", Id));
			foreach (RestaurantOrderDetail detail in details.Where (d => d.Quantity != 0)) {
				detail.DetailId = Db.ExecuteScalar<long> ("INSERT INTO reservationlines (ReservationID, GoodID, Qtty, Price, Note, LocationID) " +
					"VALUES (@res, @item, @qtty, @price, @note, @loc); SELECT last_insert_rowid()",
					new DbParam ("res", Id), new DbParam ("item", detail.ItemId), new DbParam ("qtty", detail.Quantity),
					new DbParam ("price", detail.PriceOut), new DbParam ("note", detail.Note ?? string.Empty), new DbParam ("loc", detail.LocationId > 0 ? detail.LocationId : LocationId));
				detail.IsDirty = false;
			}
			State = OperationState.Saved;
			IsDirty = false;
			transaction.Complete ();
		}

		/// <summary>Saves the reservation; logChanges writes the change to the log.</summary>
		public void CommitChanges (bool logChanges = false, bool logDetails = false)
		{
			Commit ();
			if (logChanges)
				ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Reservation of {0} for {1} saved"), Location, BusinessDomain.GetFormattedDate (DateTime)));
		}

		/// <summary>Deletes the reservation with its lines.</summary>
		public override void Annul (bool logChanges)
		{
			Db.ExecuteNonQuery ("DELETE FROM reservationlines WHERE ReservationID = @id", new DbParam ("id", Id));
			Db.ExecuteNonQuery ("DELETE FROM reservations WHERE ID = @id", new DbParam ("id", Id));
		}

		/// <summary>The table's order the reservation starts: its partner, table and pre-ordered lines, not saved yet.</summary>
		public RestaurantOrder GetRestaurantOrder ()
		{
			RestaurantOrder order = new RestaurantOrder ();
			CopyHeaderTo (order);
			order.Id = 0;
			order.State = OperationState.New;
			order.Date = BusinessDomain.Today;
			order.TimeStamp = BusinessDomain.Now;
			foreach (RestaurantOrderDetail detail in details) {
				RestaurantOrderDetail line = new RestaurantOrderDetail ();
				line.Populate (detail, false);
				line.Note = detail.Note;
				line.LocationId = LocationId;
				line.DetailId = -1;
				line.IsDirty = true;
				order.Details.Add (line);
			}
			order.IsDirty = true;
			return order;
		}

		/// <summary>The reservations at the locations (none given: at any) from one time to another (null: open).</summary>
		public static List<T> Load<T> (IEnumerable<long> locationIds, DateTime? from, DateTime? to) where T : Reservation, new ()
		{
			List<long> locations = (locationIds ?? Enumerable.Empty<long> ()).ToList ();
			List<DbParam> parameters = new List<DbParam> {
				new DbParam ("from", from?.ToString (DateFormat, CultureInfo.InvariantCulture)), new DbParam ("to", to?.ToString (DateFormat, CultureInfo.InvariantCulture))
			};
			for (int i = 0; i < locations.Count; i++)
				parameters.Add (new DbParam ("l" + i, locations [i]));
			string inLocations = locations.Count == 0 ? string.Empty : $" AND LocationID IN ({string.Join (", ", locations.Select ((l, i) => "@l" + i))})";
			List<T> result = new List<T> ();
			using IDataReader reader = Db.ExecuteReader ("SELECT ID, LocationID, PartnerID, PartnerName, UserID, DateTime, Persons, Description, Note, LotID FROM reservations " +
				$"WHERE (@from IS NULL OR DateTime >= @from) AND (@to IS NULL OR DateTime <= @to){inLocations} ORDER BY DateTime, ID", parameters.ToArray ());
			while (reader.Read ()) {
				T reservation = new T {
					Id = reader.GetInt64 (0), LocationId = reader.GetInt64 (1), PartnerId = reader.GetInt64 (2), PartnerName = reader.GetString (3),
					UserId = reader.GetInt64 (4),
					DateTime = System.DateTime.ParseExact (reader.GetString (5), DateFormat, CultureInfo.InvariantCulture),
					Persons = reader.GetDouble (6), Description = reader.GetString (7), Note = reader.GetString (8), LotId = reader.GetInt64 (9),
					State = OperationState.Saved
				};
				reservation.Date = reservation.DateTime.Date;
				reservation.IsDirty = false;
				result.Add (reservation);
			}
			return result;
		}
	}
}

namespace Warehouse.Data
{
	public abstract partial class DataProvider
	{
		/// <summary>The reservations of the locations from one time to another (see <see cref="Business.Operations.Reservation.Load{T}"/>).</summary>
		public LazyListModel<T> GetReservations<T> (List<long> locationIds, DateTime? from, DateTime? to) where T : Business.Operations.Reservation, new ()
		{
			return new LazyListModel<T> (() => Business.Operations.Reservation.Load<T> (locationIds, from, to));
		}
	}
}
