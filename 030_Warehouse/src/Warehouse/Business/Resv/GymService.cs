using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// The gym desk's rules: what a member holds on a day, entries and exits at the door, and the
	/// lockers. A refusal is an <see cref="InvalidOperationException"/>.
	/// </summary>
	public static class GymService
	{
		/// <summary>
		/// The member's status on the day: a frozen membership keeps them out; a membership paid
		/// through the day lets them in; else a pass with sessions left does; else a membership
		/// paid before the day is overdue, and without anything they hold nothing.
		/// </summary>
		public static MemberStatus GetStatus (Partner partner, DateTime day)
		{
			day = day.Date;
			MemberStatus status = new MemberStatus { Partner = partner };
			if (partner == null)
				return status;

			status.Membership = Membership.GetByPartner (partner.Id).Where (m => m.Status != MembershipStatus.Cancelled)
				.OrderByDescending (m => m.PaidThrough).ThenByDescending (m => m.Id).FirstOrDefault ();
			status.Pass = SessionPass.GetByPartner (partner.Id).Where (p => p.IsValidOn (day))
				.OrderBy (p => p.ExpiresAt ?? DateTime.MaxValue).ThenBy (p => p.Id).FirstOrDefault ();

			Membership membership = status.Membership;
			if (membership != null && membership.Status == MembershipStatus.Frozen) {
				status.Kind = MemberStatusKind.Frozen;
				status.DaysLeft = Math.Max (0, (membership.PaidThrough.Date - day).Days);
				return status;
			}
			if (membership != null && membership.Status == MembershipStatus.Active && membership.PaidThrough.Date >= day) {
				status.Kind = MemberStatusKind.Active;
				status.DaysLeft = (membership.PaidThrough.Date - day).Days;
				status.MayEnter = true;
				return status;
			}
			if (membership != null && membership.PaidThrough.Date < day)
				status.DaysOverdue = (day - membership.PaidThrough.Date).Days;
			if (status.Pass != null) {
				status.Kind = MemberStatusKind.Pass;
				status.MayEnter = true;
			} else
				status.Kind = membership != null ? MemberStatusKind.Overdue : MemberStatusKind.None;
			return status;
		}

		/// <summary>The members whose name, phone, code or card holds the text, up to max, exact card matches first.</summary>
		public static IList<Partner> FindMembers (string text, int max)
		{
			text = (text ?? string.Empty).Trim ();
			if (text.Length == 0)
				return new List<Partner> ();
			List<long> ids = BusinessDomain.DataAccessProvider.ExecuteList<long> ("SELECT ID FROM partners WHERE Deleted = 0 AND " +
				"(Company LIKE @like OR Phone LIKE @like OR Phone2 LIKE @like OR Code LIKE @like OR CardNumber LIKE @like OR eMail LIKE @like) " +
				"ORDER BY CASE WHEN lower(CardNumber) = lower(@text) THEN 0 ELSE 1 END, Company LIMIT @max",
				new DbParam ("like", "%" + text + "%"), new DbParam ("text", text), new DbParam ("max", max));
			return ids.Select (Partner.GetById).Where (p => p != null).ToList ();
		}

		/// <summary>Records the member's entry; one that may not enter is refused.</summary>
		public static CheckIn RegisterCheckIn (MemberStatus status, long userId, string note)
		{
			if (status?.Partner == null)
				throw new InvalidOperationException (Translator.GetString ("No member was chosen."));
			if (!status.MayEnter)
				throw new InvalidOperationException (string.Format (Translator.GetString ("{0} may not enter: no paid membership or pass."), status.Partner.Name));
			CheckIn checkIn = new CheckIn {
				PartnerId = status.Partner.Id,
				At = DateTime.Now,
				Note = note,
				MembershipId = status.Kind == MemberStatusKind.Active ? status.Membership?.Id : null,
				PassId = status.Kind == MemberStatusKind.Active ? null : status.Pass?.Id,
				UserId = userId
			};
			return checkIn.CommitChanges ();
		}

		/// <summary>Records the member's exit.</summary>
		public static CheckIn RegisterCheckOut (long partnerId, long userId, string note)
		{
			return new CheckIn { PartnerId = partnerId, At = DateTime.Now, IsExit = true, Note = note, UserId = userId }.CommitChanges ();
		}

		public static bool IsCheckOut (CheckIn record)
		{
			return record != null && record.IsExit;
		}

		/// <summary>The entries among the movements.</summary>
		public static List<CheckIn> EntriesToday (IEnumerable<CheckIn> records)
		{
			return records.Where (r => !IsCheckOut (r)).ToList ();
		}

		/// <summary>
		/// The members inside at the moment: those whose last movement is an entry, when exits are
		/// tracked, and that entry not older than the policy's automatic exit.
		/// </summary>
		public static int CountInside (IEnumerable<CheckIn> records, GymExitPolicy policy, DateTime now)
		{
			if (policy == null || !policy.ShowsInside)
				return 0;
			return records.GroupBy (r => r.PartnerId)
				.Select (g => g.OrderBy (r => r.At).ThenBy (r => r.Id).Last ())
				.Count (last => !IsCheckOut (last) &&
					(policy.AutoExitMinutes <= 0 || (now - last.At).TotalMinutes < policy.AutoExitMinutes));
		}

		public static CheckIn LastCheckInToday (long partnerId)
		{
			return CheckIn.GetByPartner (partnerId, DateTime.Today).LastOrDefault (r => !IsCheckOut (r));
		}

		public static CheckIn LastMovementToday (long partnerId)
		{
			return CheckIn.GetByPartner (partnerId, DateTime.Today).LastOrDefault ();
		}

		/// <summary>Entered today and not gone out since.</summary>
		public static bool IsInside (long partnerId)
		{
			CheckIn last = LastMovementToday (partnerId);
			return last != null && !IsCheckOut (last);
		}

		/// <summary>The active memberships whose paid period ends within the days from the day.</summary>
		public static List<Membership> GetExpiring (int days, DateTime day)
		{
			day = day.Date;
			return Membership.GetAll ().Where (m => m.Status == MembershipStatus.Active &&
				m.PaidThrough.Date >= day && m.PaidThrough.Date <= day.AddDays (days)).ToList ();
		}

		#region Lockers

		/// <summary>The lockers the lockers panel creates, active ones only unless asked.</summary>
		public static List<Resource> GetLockers (bool includeInactive)
		{
			return Resource.GetAll ().Where (r => r.Kind == ResourceKind.Locker && (includeInactive || r.IsActive)).ToList ();
		}

		private static List<Booking> HeldLockers ()
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<long> ("SELECT ID FROM resvbookings WHERE Deleted = 0 AND Kind = @kind AND Status = @held",
				new DbParam ("kind", BookingKind.Locker), new DbParam ("held", BookingStatus.CheckedIn)).Select (Booking.GetById).ToList ();
		}

		/// <summary>The lockers held now, by locker id, with the booking that holds each.</summary>
		public static Dictionary<long, Booking> GetLockerAssignments ()
		{
			Dictionary<long, Booking> taken = new Dictionary<long, Booking> ();
			foreach (Booking booking in HeldLockers ())
				foreach (BookingLine line in BookingLine.GetForBooking (booking.Id))
					taken [line.ResourceId] = booking;
			return taken;
		}

		/// <summary>The locker the member holds, or null.</summary>
		public static LockerAssignment LockerOf (long partnerId)
		{
			Booking booking = HeldLockers ().FirstOrDefault (b => b.PartnerId == partnerId);
			if (booking == null)
				return null;
			long lockerId = BookingLine.GetForBooking (booking.Id).Select (l => l.ResourceId).FirstOrDefault ();
			return new LockerAssignment { Booking = booking, Locker = Resource.GetById (lockerId) };
		}

		/// <summary>Gives the locker to the member until the day (no end when null); a taken locker, or a member who holds one, is refused.</summary>
		public static Booking AssignLocker (Resource locker, long partnerId, DateTime? until, long userId, long itemId)
		{
			if (locker == null || !locker.IsActive)
				throw new InvalidOperationException (Translator.GetString ("The locker is not available."));
			if (GetLockerAssignments ().ContainsKey (locker.Id))
				throw new InvalidOperationException (string.Format (Translator.GetString ("Locker {0} is taken."), locker.Name));
			if (LockerOf (partnerId) != null)
				throw new InvalidOperationException (Translator.GetString ("The member already holds a locker."));

			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			DateTime now = DateTime.Now;
			Booking booking = new Booking {
				Kind = BookingKind.Locker, Status = BookingStatus.CheckedIn, PartnerId = partnerId,
				StartDate = now, EndDate = until?.Date.AddDays (1) ?? Booking.OpenEnd, UserId = userId
			}.CommitChanges ();
			new BookingLine {
				BookingId = booking.Id, ResourceId = locker.Id, ItemId = itemId, Qty = 1,
				StartDate = now, EndDate = booking.EndDate
			}.CommitChanges ();
			transaction.Complete ();
			return booking;
		}

		/// <summary>Takes the locker back: the booking is checked out and ends now.</summary>
		public static void ReleaseLocker (Booking booking)
		{
			if (booking == null || booking.Status != BookingStatus.CheckedIn)
				throw new InvalidOperationException (Translator.GetString ("The locker is not held."));
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			DateTime now = DateTime.Now;
			booking.Status = BookingStatus.CheckedOut;
			booking.EndDate = now;
			booking.CommitChanges ();
			foreach (BookingLine line in BookingLine.GetForBooking (booking.Id)) {
				line.EndDate = now;
				line.CommitChanges ();
			}
			transaction.Complete ();
		}

		#endregion
	}
}
