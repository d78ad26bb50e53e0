namespace Warehouse.Business.Resv
{
	/// <summary>
	/// What a member's status lets the desk do. Where the parts name one state by several
	/// spellings, the others point at the first.
	/// </summary>
	public enum MemberStatusKind
	{
		/// <summary>No membership and no pass.</summary>
		None = 0,
		Inactive = None,
		/// <summary>A membership paid through the day.</summary>
		Active = 1,
		MembershipPaid = Active,
		Current = Active,
		/// <summary>No paid membership, but a pass with sessions left.</summary>
		Pass = 2,
		PassValid = Pass,
		SessionMarked = Pass,
		/// <summary>A membership whose paid period ended before the day.</summary>
		Overdue = 3,
		FeeOverdue = Overdue,
		NoAccess = Overdue,
		Frozen = 4,
		MembershipFrozen = Frozen
	}

	/// <summary>The state of a membership; the membership report's state choices are these values.</summary>
	public enum MembershipStatus
	{
		Active = 1,
		Frozen = 2,
		/// <summary>Offered, not yet paid.</summary>
		Estimate = 3,
		Cancelled = 4
	}

	public enum MembershipPeriodicity
	{
		Weekly = 1,
		Monthly = 2,
		Quarterly = 3,
		HalfYear = 4,
		Yearly = 5
	}

	/// <summary>The state of a booking, of the gym's appointments and classes and of the hotel's stays.</summary>
	public enum BookingStatus
	{
		Draft = 0,
		Tentative = 1,
		Pending = Tentative,
		WaitingConfirmation = Tentative,
		Confirmed = 2,
		Reserved = Confirmed,
		/// <summary>The guest or member came.</summary>
		CheckedIn = 3,
		Arrived = CheckedIn,
		Attended = CheckedIn,
		Presence = CheckedIn,
		InHouse = CheckedIn,
		CheckedOut = 4,
		Completed = CheckedOut,
		NoShow = 5,
		Cancelled = 6,
		Waitlisted = 7,
		DayUse = 8
	}

	public enum BookingKind
	{
		Appointment = 1,
		/// <summary>A place in a class session.</summary>
		Event = 2,
		Locker = 3,
		Stay = 4,
		/// <summary>A room held out of sale for some nights: by the desk, or for a booking a sales channel took.</summary>
		Block = 5
	}

	/// <summary>
	/// The kind of a bookable resource. Rooms are where classes are held, so the class schedule's GymClass
	/// is Room; the lockers panel's lockers and the hotel's rooms are kinds of their own.
	/// </summary>
	public enum ResourceKind
	{
		None = 0,
		Any = None,
		Staff = 1,
		Trainer = Staff,
		Room = 2,
		GymClass = Room,
		Class = 3,
		Equipment = 4,
		Locker = 5,
		HotelRoom = 6
	}

	public enum RoomCleanState
	{
		Clean = 1,
		Dirty = 2,
		Inspected = 3
	}
}
