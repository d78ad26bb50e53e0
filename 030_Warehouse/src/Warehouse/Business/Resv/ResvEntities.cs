using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>A member's recurring membership: the item it sells, how often, and the day it is paid through.</summary>
	public class Membership : DbEntity<Membership>
	{
		protected override string TableName => "resvmemberships";

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("ItemID")]
		public long ItemId { get; set; }

		[DbColumn ("Periodicity")]
		public MembershipPeriodicity Periodicity { get; set; } = MembershipPeriodicity.Monthly;

		[DbColumn ("StartDate")]
		public DateTime StartDate { get; set; }

		[DbColumn ("PaidThrough")]
		public DateTime PaidThrough { get; set; }

		[DbColumn ("FrozenAt")]
		public DateTime? FrozenAt { get; set; }

		[DbColumn ("Status")]
		public MembershipStatus Status { get; set; } = MembershipStatus.Active;

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("CreatedAt")]
		public DateTime CreatedAt { get; set; }

		public static List<Membership> GetAll ()
		{
			return Load ("1 = 1");
		}

		public static List<Membership> GetByPartner (long partnerId)
		{
			return Load ("PartnerID = @partner", new DbParam ("partner", partnerId));
		}

		/// <summary>The day the paid period ends after one more period is paid.</summary>
		public DateTime NextPaidThrough ()
		{
			DateTime from = PaidThrough.Date.AddDays (1);
			switch (Periodicity) {
			case MembershipPeriodicity.Weekly: return from.AddDays (6);
			case MembershipPeriodicity.Quarterly: return from.AddMonths (3).AddDays (-1);
			case MembershipPeriodicity.HalfYear: return from.AddMonths (6).AddDays (-1);
			case MembershipPeriodicity.Yearly: return from.AddYears (1).AddDays (-1);
			default: return from.AddMonths (1).AddDays (-1);
			}
		}
	}

	/// <summary>A pack of sessions (a day pass is a pack of one) a member uses up on entry.</summary>
	public class SessionPass : DbEntity<SessionPass>
	{
		protected override string TableName => "resvpasses";

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("ItemID")]
		public long ItemId { get; set; }

		[DbColumn ("TotalSessions")]
		public int TotalSessions { get; set; }

		[DbColumn ("Remaining")]
		public int Remaining { get; set; }

		[DbColumn ("ExpiresAt")]
		public DateTime? ExpiresAt { get; set; }

		[DbColumn ("PurchasedAt")]
		public DateTime PurchasedAt { get; set; }

		[DbColumn ("SaleID")]
		public long? SaleId { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		/// <summary>Sessions left and not expired on the day.</summary>
		public bool IsValidOn (DateTime day)
		{
			return Remaining > 0 && (ExpiresAt == null || ExpiresAt.Value.Date >= day.Date);
		}

		public static List<SessionPass> GetAll ()
		{
			return Load ("1 = 1");
		}

		public static List<SessionPass> GetByPartner (long partnerId)
		{
			return Load ("PartnerID = @partner", new DbParam ("partner", partnerId));
		}
	}

	/// <summary>A member's movement at the door: an entry, or an exit when IsExit.</summary>
	public class CheckIn : DbEntity<CheckIn>
	{
		protected override string TableName => "resvcheckins";

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("At")]
		public DateTime At { get; set; }

		[DbColumn ("IsExit")]
		public bool IsExit { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; }

		[DbColumn ("MembershipID")]
		public long? MembershipId { get; set; }

		[DbColumn ("PassID")]
		public long? PassId { get; set; }

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		/// <summary>The movements from (inclusive) to (exclusive), by time.</summary>
		public static List<CheckIn> GetInRange (DateTime from, DateTime to)
		{
			return Load ("At >= @from AND At < @to", new DbParam ("from", from), new DbParam ("to", to)).OrderBy (c => c.At).ToList ();
		}

		/// <summary>The member's movements since the day, by time.</summary>
		public static List<CheckIn> GetByPartner (long partnerId, DateTime since)
		{
			return Load ("PartnerID = @partner AND At >= @since", new DbParam ("partner", partnerId), new DbParam ("since", since)).OrderBy (c => c.At).ToList ();
		}
	}

	/// <summary>A booking: an appointment, a place in a class, a locker held or a stay. Its lines say what and where.</summary>
	public class Booking : DbEntity<Booking>
	{
		protected override string TableName => "resvbookings";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Kind")]
		public BookingKind Kind { get; set; }

		[DbColumn ("Status")]
		public BookingStatus Status { get; set; }

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("StartDate")]
		public DateTime StartDate { get; set; }

		/// <summary>The end; <see cref="OpenEnd"/> when open-ended (a locker held with no end).</summary>
		[DbColumn ("EndDate")]
		public DateTime EndDate { get; set; }

		/// <summary>The end of a booking that has none.</summary>
		public static readonly DateTime OpenEnd = DateTime.MaxValue.Date;

		[DbColumn ("Persons")]
		public int Persons { get; set; } = 1;

		[DbColumn ("AdvanceAmount")]
		public double AdvanceAmount { get; set; }

		[DbColumn ("SaleID")]
		public long? SaleId { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("CreatedAt")]
		public DateTime CreatedAt { get; set; }

		[DbColumn ("ModifiedAt")]
		public DateTime ModifiedAt { get; set; }

		/// <summary>Neither cancelled, no-show nor checked out.</summary>
		public bool IsEditable => Status != BookingStatus.Cancelled && Status != BookingStatus.NoShow && Status != BookingStatus.CheckedOut;

		public override Booking CommitChanges ()
		{
			DateTime now = DateTime.Now;
			if (Id <= 0 && CreatedAt == default)
				CreatedAt = now;
			ModifiedAt = now;
			base.CommitChanges ();
			if (string.IsNullOrEmpty (Code)) {
				Code = "B" + Id.ToString ("000000");
				base.CommitChanges ();
			}
			return this;
		}

		/// <summary>The bookings that start before to and end after from.</summary>
		public static List<Booking> GetInRange (DateTime from, DateTime to)
		{
			return Load ("StartDate < @to AND EndDate > @from", new DbParam ("from", from), new DbParam ("to", to));
		}

		public static BookingStatus [] GetAllStatuses ()
		{
			return Enum.GetValues<BookingStatus> ().Distinct ().ToArray ();
		}
	}

	/// <summary>A line of a booking: a resource held from start to end, for an item at a price.</summary>
	public class BookingLine : DbEntity<BookingLine>
	{
		protected override string TableName => "resvbookinglines";

		[DbColumn ("BookingID")]
		public long BookingId { get; set; }

		[DbColumn ("ResourceID")]
		public long ResourceId { get; set; }

		[DbColumn ("ItemID")]
		public long ItemId { get; set; }

		/// <summary>The item, under the name the booking editor reads it.</summary>
		public long SPLocId { get => ItemId; set => ItemId = value; }

		[DbColumn ("Price")]
		public double Price { get; set; }

		[DbColumn ("Qty")]
		public double Qty { get; set; } = 1;

		[DbColumn ("StartDate")]
		public DateTime StartDate { get; set; }

		[DbColumn ("EndDate")]
		public DateTime EndDate { get; set; }

		/// <summary>The lines that start before to and end after from.</summary>
		public static List<BookingLine> GetInRange (DateTime from, DateTime to)
		{
			return Load ("StartDate < @to AND EndDate > @from", new DbParam ("from", from), new DbParam ("to", to));
		}

		public static List<BookingLine> GetForBooking (long bookingId)
		{
			return Load ("BookingID = @booking", new DbParam ("booking", bookingId));
		}
	}

	/// <summary>What can be booked: a member of staff, a room (also a locker or a class's room), equipment.</summary>
	public class Resource : DbEntity<Resource>
	{
		protected override string TableName => "resvresources";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Kind")]
		public ResourceKind Kind { get; set; }

		[DbColumn ("Capacity")]
		public int Capacity { get; set; } = 1;

		[DbColumn ("Ordinal")]
		public int Ordinal { get; set; }

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		[DbColumn ("CommissionPercent")]
		public double CommissionPercent { get; set; }

		[DbColumn ("EmployeeID")]
		public long? EmployeeId { get; set; }

		[DbColumn ("LocationID")]
		public long? LocationId { get; set; }

		[DbColumn ("CleanState")]
		public int CleanState { get; set; } = (int) RoomCleanState.Clean;

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		/// <summary>All resources, inactive ones too, by ordinal.</summary>
		public static List<Resource> GetAll ()
		{
			return Load ("1 = 1").OrderBy (r => r.Ordinal).ThenBy (r => r.Id).ToList ();
		}

		public static RoomCleanState [] GetAllCleanStates ()
		{
			return Enum.GetValues<RoomCleanState> ();
		}
	}

	/// <summary>An item sold as a booked service: how long it takes, the pause after it and the deposit it asks.</summary>
	public class BookableService : DbEntity<BookableService>
	{
		protected override string TableName => "resvservices";

		[DbColumn ("ItemID")]
		public long ItemId { get; set; }

		[DbColumn ("DurationMinutes")]
		public int DurationMinutes { get; set; } = 60;

		[DbColumn ("BufferMinutes")]
		public int BufferMinutes { get; set; }

		[DbColumn ("DepositPercent")]
		public double DepositPercent { get; set; }

		[DbColumn ("RequiredKind")]
		public ResourceKind RequiredKind { get; set; }

		/// <summary>The resource the service is usually booked with; 0 for none.</summary>
		[DbColumn ("ResourceID")]
		public long ResourceId { get; set; }

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		/// <summary>The name of the service's item.</summary>
		public string Name => Item.Cache.GetById (ItemId)?.Name ?? string.Empty;

		public static List<BookableService> GetAll ()
		{
			return Load ("1 = 1");
		}
	}

	/// <summary>A weekly class: in a room, for an item, on an ISO day of the week (1 Monday .. 7 Sunday) at a time.</summary>
	public class ClassSchedule : DbEntity<ClassSchedule>
	{
		protected override string TableName => "resvclasses";

		[DbColumn ("ResourceID")]
		public long ResourceId { get; set; }

		[DbColumn ("ItemID")]
		public long ItemId { get; set; }

		[DbColumn ("DayOfWeek")]
		public int DayOfWeek { get; set; } = 1;

		[DbColumn ("StartMinutes")]
		public int StartMinutes { get; set; }

		[DbColumn ("DurationMinutes")]
		public int DurationMinutes { get; set; } = 60;

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		public static List<ClassSchedule> GetAll ()
		{
			return Load ("1 = 1");
		}

		public static void Delete (long id)
		{
			GetById (id)?.Delete ();
		}

		/// <summary>The next start of the class at or after the moment.</summary>
		public DateTime NextOccurrence (DateTime after)
		{
			int today = ((int) after.DayOfWeek + 6) % 7 + 1;
			DateTime start = after.Date.AddDays ((DayOfWeek - today + 7) % 7).AddMinutes (StartMinutes);
			return start < after ? start.AddDays (7) : start;
		}
	}
}
