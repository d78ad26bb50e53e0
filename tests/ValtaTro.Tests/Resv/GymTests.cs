/*
 * Checks the gym rules directly in the service layer. Each test starts with an admin login, a
 * monthly item priced 40 and one member. Memberships come from NewMembership; the tests then call
 * ResvBookingService or GymService as the desk would. They verify either the stored result or that
 * an InvalidOperationException refuses the step. Some steps follow a fixed order: a sale is built,
 * then committed, and only then applied to the membership or booking.
 */
using System;
using System.Collections.Generic;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Resv
{
	/// <summary>
	/// The rules the gym desk's jobs rest on, through the data layer as the desk calls it:
	/// renewals, entry, passes, lockers, appointments and freezing.
	/// </summary>
	public class GymTests : DatabaseTest
	{
		private readonly Item monthly;
		private readonly Partner member;

		public GymTests ()
		{
			// The login is needed because the renewal sale is built with the logged user's id.
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			monthly = new Item { Code = "GM", Name = "Monthly", PriceOut = 40 }.CommitChanges ();
			member = new Partner { Name = "Ann Member", CardNumber = "C-1" }.CommitChanges ();
		}

		/// <summary>
		/// The membership is paid through the given day and starts the day after, so the next
		/// period is the one owed.
		/// </summary>
		private Membership NewMembership (DateTime paidThrough)
		{
			return new Membership {
				PartnerId = member.Id, ItemId = monthly.Id, Periodicity = MembershipPeriodicity.Monthly,
				StartDate = paidThrough.AddDays (1), PaidThrough = paidThrough, CreatedAt = DateTime.Now
			}.CommitChanges ();
		}

		[Fact]
		public void RenewalSaleExtendsPaidThrough ()
		{
			DateTime start = new DateTime (2030, 1, 15);
			// Paid through the 14th, the day before start; after the sale is committed, applying
			// one monthly renewal priced 40 moves the end to the 14th of the next month.
			Membership membership = NewMembership (start.AddDays (-1));

			Sale sale = ResvBookingService.BuildRenewalSale (membership, 1, BusinessDomain.LoggedUser.Id);
			sale.Commit ();
			ResvBookingService.ApplyRenewal (membership);

			Assert.Equal (40, Sale.GetById (sale.Id).Total);
			Assert.Equal (new DateTime (2030, 2, 14), Membership.GetById (membership.Id).PaidThrough);
		}

		[Fact]
		public void ExpiredMembershipIsRefusedAtTheDoor ()
		{
			// Paid through five days ago, so the status is Overdue with DaysOverdue 5.
			NewMembership (DateTime.Today.AddDays (-5));

			MemberStatus status = GymService.GetStatus (member, DateTime.Today);
			Assert.False (status.MayEnter);
			Assert.Equal (MemberStatusKind.Overdue, status.Kind);
			Assert.Equal (5, status.DaysOverdue);
			// Registering an entry for a refused status throws and leaves no check-in for the day.
			Assert.Throws<InvalidOperationException> (() => GymService.RegisterCheckIn (status, 1, null));
			Assert.Empty (CheckIn.GetByPartner (member.Id, DateTime.Today));
		}

		[Fact]
		public void SessionPassIsUsedDownToZeroThenRefused ()
		{
			// A pass of 2 sessions valid for 30 days; each turn of the loop checks in and then
			// uses one session, so Remaining goes 2, 1, 0.
			ResvBookingService.CreatePass (member.Id, monthly.Id, 2, DateTime.Today.AddDays (30), null, 1);
			for (int i = 0; i < 2; i++) {
				MemberStatus status = GymService.GetStatus (member, DateTime.Today);
				Assert.Equal (MemberStatusKind.Pass, status.Kind);
				GymService.RegisterCheckIn (status, 1, null);
				ResvBookingService.UsePassSession (status.Pass);
			}

			// With no session left the status no longer admits, and using a session at zero
			// throws.
			MemberStatus spent = GymService.GetStatus (member, DateTime.Today);
			Assert.False (spent.MayEnter);
			Assert.Throws<InvalidOperationException> (() => GymService.RegisterCheckIn (spent, 1, null));
			SessionPass pass = SessionPass.GetByPartner (member.Id) [0];
			Assert.Equal (0, pass.Remaining);
			Assert.Throws<InvalidOperationException> (() => ResvBookingService.UsePassSession (pass));
		}

		[Fact]
		public void LockerIsAssignedThenReleased ()
		{
			Resource locker = new Resource { Code = "L1", Name = "Locker 1", Kind = ResourceKind.Locker }.CommitChanges ();
			Partner other = new Partner { Name = "Bob" }.CommitChanges ();

			// Assigned with no end date; while it is held, another partner cannot take the same
			// locker.
			Booking held = GymService.AssignLocker (locker, member.Id, null, 1, 0);
			Assert.Equal (locker.Id, GymService.LockerOf (member.Id).Locker.Id);
			Assert.Throws<InvalidOperationException> (() => GymService.AssignLocker (locker, other.Id, null, 1, 0));

			// After release the member has no locker and no assignment remains, so the locker can
			// go to the other partner, this time until a week ahead.
			GymService.ReleaseLocker (held);
			Assert.Null (GymService.LockerOf (member.Id));
			Assert.Empty (GymService.GetLockerAssignments ());
			Assert.NotNull (GymService.AssignLocker (locker, other.Id, DateTime.Today.AddDays (7), 1, 0));
		}

		[Fact]
		public void OverlappingAppointmentForTheSameResourceIsRefused ()
		{
			Resource trainer = new Resource { Code = "S1", Name = "Eve", Kind = ResourceKind.Staff }.CommitChanges ();
			BookableService massage = new BookableService { ItemId = monthly.Id, DurationMinutes = 60 }.CommitChanges ();
			Partner other = new Partner { Name = "Bob" }.CommitChanges ();
			// Tomorrow at 10:00; the service lasts 60 minutes, so the first booking runs until
			// 11:00.
			DateTime ten = DateTime.Today.AddDays (1).AddHours (10);
			List<Resource> with = new List<Resource> { trainer };

			Booking first = ResvBookingService.SaveAppointment (null, member.Id, massage, with, ten, null, 1);
			// 10:30 falls inside 10:00 to 11:00 with the same trainer, so it is refused.
			Assert.Throws<InvalidOperationException> (() => ResvBookingService.SaveAppointment (null, other.Id, massage, with, ten.AddMinutes (30), null, 1));

			// 11:00 starts where the first booking ends and is accepted; the first booking, passed
			// as the one to edit, then moves to 9:30 to 10:30, which overlaps neither.
			ResvBookingService.SaveAppointment (null, other.Id, massage, with, ten.AddHours (1), null, 1);
			ResvBookingService.SaveAppointment (first, member.Id, massage, with, ten.AddMinutes (-30), null, 1);
			// The move edits the first booking instead of adding one, so the day holds two
			// bookings.
			Assert.Equal (2, Booking.GetInRange (ten.Date, ten.Date.AddDays (1)).Count);
		}

		[Fact]
		public void FreezeAndUnfreezeShiftTheEndDate ()
		{
			DateTime paidThrough = DateTime.Today.AddDays (20);
			Membership membership = NewMembership (paidThrough);

			// A frozen membership does not admit.
			ResvBookingService.FreezeMembership (membership);
			Assert.False (GymService.GetStatus (member, DateTime.Today).MayEnter);
			// Back-dates the freeze to ten days ago, so unfreezing adds those ten days:
			// PaidThrough goes from today + 20 to today + 30, and the status returns to Active.
			membership.FrozenAt = DateTime.Today.AddDays (-10);
			membership.CommitChanges ();

			ResvBookingService.UnfreezeMembership (Membership.GetById (membership.Id));
			Membership thawed = Membership.GetById (membership.Id);
			Assert.Equal (paidThrough.AddDays (10), thawed.PaidThrough);
			Assert.Equal (MembershipStatus.Active, thawed.Status);
			// Unfreezing a membership that is no longer frozen throws.
			Assert.Throws<InvalidOperationException> (() => ResvBookingService.UnfreezeMembership (thawed));
		}

		[Fact]
		public void MembershipsReportFiltersByState ()
		{
			NewMembership (DateTime.Today.AddDays (10));
			Membership frozen = NewMembership (DateTime.Today.AddDays (3));
			ResvBookingService.FreezeMembership (frozen);

			// Filtered on the Frozen status value, the report matches only the second membership;
			// with the value -1, both memberships are returned.
			DataQuery query = new DataQuery (new DataFilter (DataFilterLogic.Equal, DataField.Membership) { Values = new object [] { (int) MembershipStatus.Frozen } });
			Assert.Equal (1, BusinessDomain.DataAccessProvider.ReportResvMemberships (query).Result.Count);
			query.Filters [0].Values = new object [] { -1 };
			Assert.Equal (2, BusinessDomain.DataAccessProvider.ReportResvMemberships (query).Result.Count);
		}

		[Fact]
		public void ClassEnrolmentOverCapacityIsRefused ()
		{
			// With a capacity of 2, a third enrolment in the same occurrence is refused.
			Resource room = new Resource { Code = "R1", Name = "Studio", Kind = ResourceKind.GymClass, Capacity = 2 }.CommitChanges ();
			// Weekly on day 3 at 18 * 60 = 1080 minutes, that is 18:00; NextOccurrence gives the
			// first such start after now.
			ClassSchedule yoga = new ClassSchedule { ResourceId = room.Id, ItemId = monthly.Id, DayOfWeek = 3, StartMinutes = 18 * 60 }.CommitChanges ();
			DateTime next = yoga.NextOccurrence (DateTime.Now);

			ResvBookingService.EnrollInClass (yoga, next, member.Id, 1);
			ResvBookingService.EnrollInClass (yoga, next, new Partner { Name = "Bob" }.CommitChanges ().Id, 1);
			Assert.Throws<InvalidOperationException> (() => ResvBookingService.EnrollInClass (yoga, next, new Partner { Name = "Cy" }.CommitChanges ().Id, 1));
			// The two accepted enrolments are the only lines in the hour from the start.
			Assert.Equal (2, BookingLine.GetInRange (next, next.AddMinutes (60)).Count);
		}

		[Fact]
		public void AppointmentIsCheckedOutAsASale ()
		{
			Resource trainer = new Resource { Code = "S1", Name = "Eve", Kind = ResourceKind.Staff }.CommitChanges ();
			BookableService session = new BookableService { ItemId = monthly.Id, DurationMinutes = 60 }.CommitChanges ();
			// Today plus 30 hours is tomorrow at 06:00.
			Booking booking = ResvBookingService.SaveAppointment (null, member.Id, session, new List<Resource> { trainer }, DateTime.Today.AddHours (30), null, 1);
			List<BookingLine> lines = BookingLine.GetForBooking (booking.Id);

			// Built, committed and then applied in that order, because ApplyCheckout takes the
			// committed sale's id.
			Sale sale = ResvBookingService.BuildCheckoutSale (booking, lines, 1, 1);
			sale.Commit ();
			ResvBookingService.ApplyCheckout (booking, lines, sale.Id);

			Booking done = Booking.GetById (booking.Id);
			Assert.Equal (BookingStatus.CheckedOut, done.Status);
			Assert.Equal (sale.Id, done.SaleId);
			// The sale totals the service item's price of 40, and building a second checkout for a
			// checked-out booking throws.
			Assert.Equal (40, Sale.GetById (sale.Id).Total);
			Assert.Throws<InvalidOperationException> (() => ResvBookingService.BuildCheckoutSale (done, lines, 1, 1));
		}
	}
}
