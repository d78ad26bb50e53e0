using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// The hotel front desk's data: rooms (resources of kind HotelRoom), stays and blocks (bookings whose
	/// lodging lines hold a room from the arrival day to the departure day, nights counted between),
	/// the charges on a stay's account (lines without a room, sold with the lodging when the stay
	/// is settled), the rack and the rooms' clean state. A refusal is an <see cref="InvalidOperationException"/>.
	/// </summary>
	public static class HotelService
	{
		/// <summary>Whether the hotel desk has ever booked a stay, so the sales screens offer charging to a room.</summary>
		public static bool IsInUse ()
		{
			return BusinessDomain.DataAccessProvider.CountResvStays () > 0;
		}

		/// <summary>The rooms, by ordinal; the inactive ones too when asked.</summary>
		public static List<Resource> GetRooms (bool includeInactive = false)
		{
			return Resource.GetAll ().Where (r => r.Kind == ResourceKind.HotelRoom && (includeInactive || r.IsActive)).ToList ();
		}

		/// <summary>The stays due to arrive on the day and not checked in yet.</summary>
		public static List<StayInfo> Arrivals (DateTime day)
		{
			return ToStays (BusinessDomain.DataAccessProvider.GetResvArrivals (day.Date));
		}

		/// <summary>The stays checked in and not checked out.</summary>
		public static List<StayInfo> InHouse ()
		{
			return ToStays (BusinessDomain.DataAccessProvider.GetResvInHouse ());
		}

		/// <summary>The stay or block of that id; null when there is none.</summary>
		public static StayInfo Load (long stayId)
		{
			Booking booking = Booking.GetById (stayId);
			return booking == null || (booking.Kind != BookingKind.Stay && booking.Kind != BookingKind.Block) ? null : ToStays (new List<Booking> { booking }).First ();
		}

		/// <summary>The rooms and the stays and blocks (not cancelled) on the days from the first.</summary>
		public static HotelRack LoadRack (DateTime from, int days)
		{
			return new HotelRack {
				From = from.Date, Days = days, Rooms = GetRooms (),
				Stays = ToStays (BusinessDomain.DataAccessProvider.GetResvStays (from.Date, from.Date.AddDays (days)))
			};
		}

		/// <summary>The rooms of the rack a guest's stay holds on the night of the day (blocks aside).</summary>
		public static int CountOccupied (HotelRack rack, DateTime day)
		{
			return rack.Rooms.Count (room => rack.StayAt (room.Id, day) is StayInfo stay && !stay.IsBlock);
		}

		/// <summary>The nights of the stay already spent by the day: none before arrival, all after departure.</summary>
		public static int NightsConsumed (StayInfo stay, DateTime day)
		{
			return Math.Max (0, Math.Min (stay.Nights, (day.Date - stay.ArrivalDay).Days));
		}

		public static void SetCleanState (Resource room, RoomCleanState state)
		{
			room.CleanState = (int) state;
			room.CommitChanges ();
		}

		/// <summary>
		/// Books a stay (or a block: kind Block, no guest needed) of the rooms from arrival to departure,
		/// a lodging line per room of the nights at the night's price; a room held on one of those
		/// nights is refused.
		/// </summary>
		public static Booking BookStay (BookingKind kind, long partnerId, IList<Resource> rooms, DateTime arrival, DateTime departure,
			int persons, long itemId, double nightPrice, string note, long userId)
		{
			if (kind == BookingKind.Stay && partnerId <= 0)
				throw new InvalidOperationException (Translator.GetString ("Choose the guest of the stay."));
			if (rooms == null || rooms.Count == 0)
				throw new InvalidOperationException (Translator.GetString ("Choose the room of the stay."));
			CheckFree (rooms, arrival, departure, -1);

			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			Booking booking = new Booking {
				Kind = kind, Status = BookingStatus.Confirmed, PartnerId = Math.Max (0, partnerId), StartDate = arrival.Date, EndDate = departure.Date,
				Persons = Math.Max (1, persons), Note = note ?? string.Empty, UserId = userId
			}.CommitChanges ();
			foreach (Resource room in rooms)
				new BookingLine {
					BookingId = booking.Id, ResourceId = room.Id, ItemId = itemId, Price = nightPrice,
					Qty = Math.Max (1, (departure.Date - arrival.Date).Days), StartDate = arrival.Date, EndDate = departure.Date
				}.CommitChanges ();
			transaction.Complete ();
			return booking;
		}

		/// <summary>Moves the stay to new days; its rooms must be free on the new nights, and the lodging is counted again.</summary>
		public static void ChangeDates (StayInfo stay, DateTime arrival, DateTime departure)
		{
			if (!stay.IsActive)
				throw new InvalidOperationException (Translator.GetString ("The booking is closed and cannot be changed."));
			CheckFree (stay.Rooms, arrival, departure, stay.Id);

			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			stay.Booking.StartDate = arrival.Date;
			stay.Booking.EndDate = departure.Date;
			stay.Booking.CommitChanges ();
			foreach (BookingLine line in stay.LodgingLines) {
				line.StartDate = arrival.Date;
				line.EndDate = departure.Date;
				line.Qty = Math.Max (1, (departure.Date - arrival.Date).Days);
				line.CommitChanges ();
			}
			transaction.Complete ();
		}

		private static void CheckFree (IEnumerable<Resource> rooms, DateTime arrival, DateTime departure, long excludeBookingId)
		{
			if (departure.Date < arrival.Date)
				throw new InvalidOperationException (Translator.GetString ("The departure must not be before the arrival."));
			foreach (Resource room in rooms)
				if (BusinessDomain.DataAccessProvider.CountResvOverlaps (room.Id, arrival.Date, departure.Date, excludeBookingId) > 0)
					throw new InvalidOperationException (string.Format (Translator.GetString ("Room {0} is taken on those nights."), room.Name));
		}

		/// <summary>
		/// Puts the lines of the order (a restaurant order, a sale) on the account of the stay, a guest
		/// in house whose stay is not settled yet; lines without quantity are left out.
		/// </summary>
		public static void ChargeOrderToRoom (Operation order, StayInfo stay, long userId)
		{
			if (stay == null || stay.Status != BookingStatus.CheckedIn || stay.Booking.SaleId != null)
				throw new InvalidOperationException (Translator.GetString ("Only the stay of a guest in house can be charged."));
			List<OperationDetail> lines = order.DetailsBase.Cast<OperationDetail> ().Where (d => d.ItemId > 0 && d.Quantity > 0).ToList ();
			if (lines.Count == 0)
				throw new InvalidOperationException (Translator.GetString ("No products in Order."));

			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			DateTime now = BusinessDomain.Now;
			foreach (OperationDetail detail in lines)
				new BookingLine {
					BookingId = stay.Id, ItemId = detail.ItemId, Price = detail.PriceOut, Qty = detail.Quantity, StartDate = now, EndDate = now
				}.CommitChanges ();
			transaction.Complete ();
			stay.Lines = BookingLine.GetForBooking (stay.Id);
		}

		private static List<StayInfo> ToStays (List<Booking> bookings)
		{
			Dictionary<long, Resource> resources = Resource.GetAll ().ToDictionary (r => r.Id);
			List<StayInfo> stays = new List<StayInfo> ();
			foreach (Booking booking in bookings) {
				List<BookingLine> lines = BookingLine.GetForBooking (booking.Id);
				stays.Add (new StayInfo {
					Booking = booking, Lines = lines,
					Guest = booking.PartnerId > 0 ? Entities.Partner.GetById (booking.PartnerId) : null,
					Rooms = lines.Where (l => l.ResourceId > 0).Select (l => l.ResourceId).Distinct ()
						.Select (id => resources.TryGetValue (id, out Resource room) ? room : null).Where (r => r != null).ToList ()
				});
			}
			return stays;
		}
	}
}
