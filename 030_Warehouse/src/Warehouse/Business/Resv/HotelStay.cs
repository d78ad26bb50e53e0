using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// A hotel stay (or a room block) as the front desk shows it: the booking, its guest, the rooms
	/// its lodging lines hold and the charges put on its account (lines without a room).
	/// </summary>
	public class StayInfo
	{
		public Booking Booking { get; set; }

		public Partner Guest { get; set; }

		/// <summary>The booking's lines: lodging (a room from arrival to departure) and charges (no room).</summary>
		public List<BookingLine> Lines { get; set; } = new List<BookingLine> ();

		public List<Resource> Rooms { get; set; } = new List<Resource> ();

		public long Id => Booking.Id;

		/// <summary>The guest's name; a block shows its note.</summary>
		public string GuestName => Guest?.Name ?? Booking.Note ?? string.Empty;

		public string RoomsText => string.Join (", ", Rooms.Select (r => r.Name));

		public DateTime ArrivalDay => Booking.StartDate.Date;

		public DateTime DepartureDay => Booking.EndDate.Date;

		public int Nights => Math.Max (0, (DepartureDay - ArrivalDay).Days);

		public BookingStatus Status => Booking.Status;

		public bool IsBlock => Booking.Kind == BookingKind.Block;

		/// <summary>Neither cancelled, no-show nor checked out: it still holds its rooms.</summary>
		public bool IsActive => Booking.IsEditable;

		public IEnumerable<BookingLine> LodgingLines => Lines.Where (l => l.ResourceId > 0);

		public IEnumerable<BookingLine> Charges => Lines.Where (l => l.ResourceId <= 0);

		public double LodgingTotal => LodgingLines.Sum (l => l.Price * l.Qty);

		/// <summary>Whether a lodging line holds the room on the night that starts on the day.</summary>
		public bool OccupiesNight (long roomId, DateTime day)
		{
			return LodgingLines.Any (l => l.ResourceId == roomId && l.StartDate.Date <= day.Date && day.Date < l.EndDate.Date);
		}
	}

	/// <summary>The rooms and the stays of a run of days, as the rack draws them.</summary>
	public class HotelRack
	{
		public DateTime From { get; set; }

		public int Days { get; set; }

		public List<Resource> Rooms { get; set; } = new List<Resource> ();

		public List<StayInfo> Stays { get; set; } = new List<StayInfo> ();

		/// <summary>The active stay or block holding the room on the night of the day; null when it is free.</summary>
		public StayInfo StayAt (long roomId, DateTime day)
		{
			return Stays.FirstOrDefault (s => s.IsActive && s.OccupiesNight (roomId, day));
		}
	}
}
