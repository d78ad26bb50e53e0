using System;
using Gtk;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.AxisWidgets;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
	/// <summary>
	/// Locker operations: hiring a locker to a member through a sale of the locker
	/// service item, releasing it again, and the member row that shows the held locker.
	/// </summary>
	public static class LockerActions
	{
		private static long LocationId { get { return 1; } }
		private static long UserId { get { return BusinessDomain.LoggedUser.Id; } }

		// ---------------------------------------------------------------- item

		/// <summary>
		/// The service item a locker booking is billed as, `null` until the shop has
		/// named one or once it has been deleted.
		/// </summary>
		public static Item FindLockerItem ()
		{
			// A missing configuration or an unset item id both yield 0, which is treated as "no
			// locker item".
			long itemId = SchedulingConfiguration.Instance?.LockerItemId ?? 0;
			var item = itemId > 0 ? Item.GetById (itemId) : null;
			return item != null && !item.Deleted ? item : null;
		}

		// ----------------------------------------------------------- assign/release

		/// <summary>
		/// Sells the locker service item to the given member. Returns false when no
		/// locker item is configured or the sale cannot be built.
		/// </summary>
		public static bool BookLocker (Partner partner)
		{
			// The sale is refused when this check returns false, so a booking proceeds only when
			// it returns true.
			if (GymAccessRestrictions.IsDenied (StringTable.GetString10 ()))
				return false;
			if (partner == null)
				return false;
			Item item = FindLockerItem ();
			if (item == null) {
				MessageError.ShowDialog (Translator.GetString (StringTable.GetString338 ()), Warehouse.Business.ErrorSeverity.Warning, null, Warehouse.Business.MessageButtons.OK);
				return false;
			}
			Sale sale;
			try {
				// Always one unit of the locker item, billed at the fixed location and by the
				// logged-in user.
				sale = ResvBookingService.BuildItemSale (partner.Id, item.Id, 1, LocationId, UserId);
			} 
			catch (InvalidOperationException ex) {
				MessageError.ShowDialog (ex.Message, Warehouse.Business.ErrorSeverity.Warning, null, Warehouse.Business.MessageButtons.OK);
				return false;
			}
			// The empty delegate means nothing extra runs once the sale is processed.
			return CheckInFlows.ProcessSale (sale, partner, delegate () {});
		}

		/// <summary>
		/// Lets the cashier pick a member and assigns the given locker to them.
		/// </summary>
		public static bool CanBookResource (Resource locker)
		{
			// A cancelled member choice returns false without opening the assignment dialog.
			Partner partner = CheckInFlows.ChoosePartner ();
			return partner != null && BookingDialogs.AssignLocker (partner, locker) != null;
		}

		/// <summary>
		/// Takes the key back after confirmation: the booking is released through
		/// <see cref="GymService.ReleaseLocker"/>.
		/// </summary>
		public static bool ReleaseAssignment (LockerAssignment assignment)
		{
			if (assignment == null || assignment.Booking == null)
				return false;
			Partner partner = Partner.Cache.GetById (assignment.Booking.PartnerId);
			// Falls back to the booking code when the locker resource is not attached to the
			// assignment.
			string lockerName = assignment.Locker != null ? assignment.Locker.Name : assignment.Booking.Code;
			using (MessageOkCancel dialog = new MessageOkCancel (Translator.GetString (StringTable.GetString339 ()), string.Empty, string.Format (Translator.GetString (StringTable.GetString340 ()), lockerName, partner != null ? partner.Name : StringTable.GetString20 ()), StringTable.GetString6 ())) {
				// Anything but OK, including closing the dialog, leaves the booking untouched.
				if (dialog.Run () != Gtk.ResponseType.Ok)
					return false;
			}
			try {
				GymService.ReleaseLocker (assignment.Booking);
				return true;
			} catch (Exception ex) {
				// Any release failure is shown to the cashier and reported as false, so callers do
				// not refresh.
				MessageError.ShowDialog (ex.Message, Warehouse.Business.ErrorSeverity.Error, ex, Warehouse.Business.MessageButtons.OK);
				return false;
			}
		}

		/// <summary>
		/// The locker name (or the booking code) and, when the booking has an end,
		/// the date it runs until.
		/// </summary>
		public static string DescribeAssignment (LockerAssignment assignment)
		{
			if (assignment == null)
				return null;
			// Assumes a non-null Booking whenever Locker is null; only the assignment itself is
			// null-checked.
			string text = string.Format (Translator.GetString (StringTable.GetString341 ()), assignment.Locker != null ? assignment.Locker.Name : assignment.Booking.Code);
			if (assignment.HasEnd)
				text += StringTable.GetString29 () + string.Format (Translator.GetString (StringTable.GetString342 ()), MemberDisplay.FormatDate (assignment.Until));
			return text;
		}

		// ------------------------------------------------------------ row widget

		/// <summary>
		/// The member row showing the held locker with a button releasing it in place,
		/// or `null` when the member holds none. `changed` is called after a release.
		/// </summary>
		public static Widget BuildAssignmentWidget (Partner partner, System.Action changed)
		{
			if (partner == null)
				return null;
			LockerAssignment assignment;
			try {
				// A lookup failure is logged and treated like "no locker held", so the member view
				// still builds.
				assignment = GymService.LockerOf (partner.Id);
			} catch (Exception ex) {
				ErrorHandling.LogException (ex, Warehouse.Business.ErrorSeverity.Error);
				return null;
			}
			if (assignment == null)
				return null;
			Box row = new Box (Orientation.Horizontal, 10);
			row.AddCssClass (StringTable.GetString36 ());
			row.Append (Icons.CreateIcon (StringTable.GetString164 (), Styles.Accent, 22));
			Label label = Styles.CreateLabel (StringTable.GetString38 (), DescribeAssignment (assignment));
			label.Hexpand = true;
			row.Append (label);
			Button release = Styles.CreateButton (Translator.GetString (StringTable.GetString343 ()), false, StringTable.GetString344 (), StringTable.GetString297 ());
			release.Hexpand = false;
			// The captured assignment is the one read when the row was built; `changed` is
			// expected to rebuild the row afterwards.
			release.Clicked += delegate {
				if (ReleaseAssignment (assignment))
					changed?.Invoke ();
			};
			row.Append (release);
			return row;
		}
	}
}
