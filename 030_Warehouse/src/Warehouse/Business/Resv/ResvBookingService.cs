using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// The sales and bookings of the gym desk: renewals, passes and items are the core's sales
	/// (built here, committed by the caller with their payments, then applied here); appointments,
	/// class places, deposits and tips. A refusal is an <see cref="InvalidOperationException"/>.
	/// </summary>
	public static class ResvBookingService
	{
		/// <summary>The default length of an appointment without a service.</summary>
		private const int DefaultAppointmentMinutes = 30;

		#region Sales

		/// <summary>A new sale to the partner of quantity of the item at its price for the partner.</summary>
		public static Sale BuildItemSale (long partnerId, long itemId, double quantity, long locationId, long userId)
		{
			Item item = Item.GetById (itemId);
			if (item == null)
				throw new InvalidOperationException (Translator.GetString ("The item to sell was not found."));
			if (quantity <= 0)
				throw new InvalidOperationException (Translator.GetString ("The quantity must be above zero."));
			Sale sale = new Sale { PartnerId = partnerId, LocationId = locationId, UserId = userId, Date = BusinessDomain.Today };
			sale.Details.Add (NewLine (item, quantity, GymAccounts.PriceFor (item, Partner.GetById (partnerId))));
			return sale;
		}

		private static SaleDetail NewLine (Item item, double quantity, double price)
		{
			SaleDetail line = new SaleDetail ();
			line.SetItem (item);
			line.Quantity = quantity;
			line.OriginalPriceOutEvaluate (price);
			return line;
		}

		/// <summary>The sale of one more period of the membership; a cancelled one is refused.</summary>
		public static Sale BuildRenewalSale (Membership membership, long locationId, long userId)
		{
			if (membership == null || membership.Status == MembershipStatus.Cancelled)
				throw new InvalidOperationException (Translator.GetString ("A cancelled membership cannot be renewed."));
			return BuildItemSale (membership.PartnerId, membership.ItemId, 1, locationId, userId);
		}

		/// <summary>After the renewal sale is saved: the membership is paid one period further and active.</summary>
		public static void ApplyRenewal (Membership membership)
		{
			if (membership.Status == MembershipStatus.Frozen)
				UnfreezeMembership (membership);
			membership.PaidThrough = membership.NextPaidThrough ();
			membership.Status = MembershipStatus.Active;
			membership.FrozenAt = null;
			membership.CommitChanges ();
		}

		public static Sale BuildPassSale (long partnerId, long itemId, long locationId, long userId)
		{
			return BuildItemSale (partnerId, itemId, 1, locationId, userId);
		}

		/// <summary>A new pass of the sessions, expiring at the end of the day given (never when null).</summary>
		public static SessionPass CreatePass (long partnerId, long itemId, int sessions, DateTime? expiresAt, long? saleId, long userId)
		{
			if (sessions <= 0)
				throw new InvalidOperationException (Translator.GetString ("A pass needs at least one session."));
			return new SessionPass {
				PartnerId = partnerId, ItemId = itemId, TotalSessions = sessions, Remaining = sessions,
				ExpiresAt = expiresAt?.Date, PurchasedAt = DateTime.Now, SaleId = saleId, UserId = userId
			}.CommitChanges ();
		}

		/// <summary>Uses one session of the pass; a pass used up or expired is refused.</summary>
		public static void UsePassSession (SessionPass pass)
		{
			if (pass == null || pass.Remaining <= 0)
				throw new InvalidOperationException (Translator.GetString ("The pass has no sessions left."));
			if (!pass.IsValidOn (DateTime.Today))
				throw new InvalidOperationException (Translator.GetString ("The pass has expired."));
			pass.Remaining--;
			pass.CommitChanges ();
		}

		#endregion

		#region Freeze

		/// <summary>Freezes the membership from today; the days it stays frozen are added to its end on unfreezing.</summary>
		public static void FreezeMembership (Membership membership)
		{
			if (membership.Status != MembershipStatus.Active)
				throw new InvalidOperationException (Translator.GetString ("Only an active membership can be frozen."));
			membership.Status = MembershipStatus.Frozen;
			membership.FrozenAt = DateTime.Today;
			membership.CommitChanges ();
		}

		public static void UnfreezeMembership (Membership membership)
		{
			if (membership.Status != MembershipStatus.Frozen)
				throw new InvalidOperationException (Translator.GetString ("The membership is not frozen."));
			int days = membership.FrozenAt == null ? 0 : Math.Max (0, (DateTime.Today - membership.FrozenAt.Value.Date).Days);
			membership.PaidThrough = membership.PaidThrough.AddDays (days);
			membership.Status = MembershipStatus.Active;
			membership.FrozenAt = null;
			membership.CommitChanges ();
		}

		#endregion

		#region Bookings

		/// <summary>Sets the booking's state; a booking that is over (checked out, cancelled, no-show) is refused.</summary>
		public static void SetStatus (Booking booking, BookingStatus status)
		{
			if (booking == null)
				throw new InvalidOperationException (Translator.GetString ("The booking was not found."));
			if (!booking.IsEditable)
				throw new InvalidOperationException (Translator.GetString ("The booking is closed and cannot be changed."));
			if (status == BookingStatus.CheckedOut && booking.SaleId == null)
				throw new InvalidOperationException (Translator.GetString ("Check the booking out through its sale."));
			booking.Status = status;
			booking.CommitChanges ();
		}

		/// <summary>
		/// Saves the appointment (a new one when existing is null) of the member with each resource
		/// from start for the service's length; a resource booked at that time is refused.
		/// </summary>
		public static Booking SaveAppointment (Booking existing, long partnerId, BookableService service, IList<Resource> resources,
			DateTime start, string note, long userId)
		{
			if (partnerId <= 0)
				throw new InvalidOperationException (Translator.GetString ("Choose the member of the appointment."));
			if (resources == null || resources.Count == 0)
				throw new InvalidOperationException (Translator.GetString ("Choose who or where the appointment is with."));
			if (existing != null && !existing.IsEditable)
				throw new InvalidOperationException (Translator.GetString ("The booking is closed and cannot be changed."));

			DateTime end = start.AddMinutes (service?.DurationMinutes > 0 ? service.DurationMinutes : DefaultAppointmentMinutes);
			DateTime busyUntil = end.AddMinutes (Math.Max (0, service?.BufferMinutes ?? 0));
			foreach (Resource resource in resources)
				if (BusinessDomain.DataAccessProvider.CountResvOverlaps (resource.Id, start, busyUntil, existing?.Id ?? -1) > 0)
					throw new InvalidOperationException (string.Format (Translator.GetString ("{0} is already booked at that time."), resource.Name));

			Item item = service == null ? null : Item.GetById (service.ItemId);
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			Booking booking = existing ?? new Booking { Kind = BookingKind.Appointment, Status = BookingStatus.Confirmed, UserId = userId };
			booking.PartnerId = partnerId;
			booking.StartDate = start;
			booking.EndDate = end;
			booking.Note = note ?? string.Empty;
			booking.CommitChanges ();
			foreach (BookingLine old in BookingLine.GetForBooking (booking.Id))
				old.Delete ();
			foreach (Resource resource in resources)
				new BookingLine {
					BookingId = booking.Id, ResourceId = resource.Id, ItemId = item?.Id ?? 0,
					Price = item == null ? 0 : GymAccounts.PriceFor (item, Partner.GetById (partnerId)),
					Qty = 1, StartDate = start, EndDate = end
				}.CommitChanges ();
			transaction.Complete ();
			return booking;
		}

		/// <summary>Books the member a place in the class's session at start; a full class is refused.</summary>
		public static Booking EnrollInClass (ClassSchedule schedule, DateTime start, long partnerId, long userId)
		{
			Resource room = Resource.GetById (schedule.ResourceId);
			if (room == null || !schedule.IsActive)
				throw new InvalidOperationException (Translator.GetString ("The class is not held."));
			DateTime end = start.AddMinutes (schedule.DurationMinutes);
			List<Booking> places = BookingLine.GetInRange (start, end).Where (l => l.ResourceId == room.Id)
				.Select (l => l.BookingId).Distinct ().Select (Booking.GetById)
				.Where (b => b != null && b.Kind == BookingKind.Event && (b.Status == BookingStatus.Tentative || b.Status == BookingStatus.CheckedIn)).ToList ();
			if (places.Any (b => b.PartnerId == partnerId))
				throw new InvalidOperationException (Translator.GetString ("The member already has a place in this class."));
			if (room.Capacity > 0 && places.Count >= room.Capacity)
				throw new InvalidOperationException (string.Format (Translator.GetString ("The class is full ({0} places)."), room.Capacity));

			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			Booking booking = new Booking {
				Kind = BookingKind.Event, Status = BookingStatus.Tentative, PartnerId = partnerId,
				StartDate = start, EndDate = end, UserId = userId
			}.CommitChanges ();
			new BookingLine { BookingId = booking.Id, ResourceId = room.Id, ItemId = schedule.ItemId, Qty = 1, StartDate = start, EndDate = end }.CommitChanges ();
			transaction.Complete ();
			return booking;
		}

		/// <summary>Takes a deposit on the booking: an advance payment of the member, written to the booking.</summary>
		public static Payment RegisterAdvance (Booking booking, double amount, long paymentTypeId, long locationId, long userId)
		{
			if (booking == null || !booking.IsEditable)
				throw new InvalidOperationException (Translator.GetString ("The booking is closed and cannot take a deposit."));
			if (amount <= 0)
				throw new InvalidOperationException (Translator.GetString ("The amount must be above zero."));
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			Payment payment = SavePayment (OperationType.AdvancePayment, booking, amount, paymentTypeId, locationId, userId);
			booking.AdvanceAmount += amount;
			booking.CommitChanges ();
			transaction.Complete ();
			return payment;
		}

		/// <summary>Records a tip on the booking, paid in cash.</summary>
		public static Payment RegisterTip (Booking booking, double amount, long locationId, long userId)
		{
			if (booking == null)
				throw new InvalidOperationException (Translator.GetString ("The booking was not found."));
			if (amount <= 0)
				throw new InvalidOperationException (Translator.GetString ("The amount must be above zero."));
			long cash = PaymentType.GetAll ().FirstOrDefault (p => p.BaseType == BasePaymentType.Cash)?.Id ?? 1;
			return SavePayment (OperationType.IncomingPayment, booking, amount, cash, locationId, userId);
		}

		private static Payment SavePayment (OperationType type, Booking booking, double amount, long paymentTypeId, long locationId, long userId)
		{
			Payment payment = new Payment {
				OperationType = type, OperationId = booking.Id, PartnerId = booking.PartnerId, Quantity = amount,
				Sign = 1, Mode = 1, TypeId = paymentTypeId, LocationId = locationId, UserId = userId, Date = BusinessDomain.Today
			};
			BusinessDomain.DataAccessProvider.AddUpdateObject ("payments", payment);
			return payment;
		}

		/// <summary>
		/// The sale of the booking's lines to its member, with the deposits taken on the booking as its payments made
		/// before (the payment window asks the rest); a booking sold already or closed is refused.
		/// </summary>
		public static Sale BuildCheckoutSale (Booking booking, IList<BookingLine> lines, long locationId, long userId)
		{
			if (booking == null || booking.SaleId != null)
				throw new InvalidOperationException (Translator.GetString ("The booking is already checked out."));
			if (booking.Status == BookingStatus.Cancelled || booking.Status == BookingStatus.NoShow)
				throw new InvalidOperationException (Translator.GetString ("The booking is closed and cannot be charged."));
			Sale sale = new Sale { PartnerId = booking.PartnerId, LocationId = locationId, UserId = userId, Date = BusinessDomain.Today, Note = booking.Code };
			foreach (BookingLine line in lines.Where (l => l.ItemId > 0)) {
				Item item = Item.GetById (line.ItemId);
				if (item != null)
					sale.Details.Add (NewLine (item, line.Qty, line.Price));
			}
			if (sale.Details.Count == 0)
				throw new InvalidOperationException (Translator.GetString ("The booking has nothing to charge."));
			sale.Payments.AddRange (BusinessDomain.DataAccessProvider.ExecuteList<Payment> (
				"SELECT * FROM payments WHERE OperType = @advance AND Acct = @booking AND PartnerID = @partner AND Qtty > 0",
				new DbParam ("advance", (int) OperationType.AdvancePayment), new DbParam ("booking", booking.Id), new DbParam ("partner", booking.PartnerId)));
			return sale;
		}

		/// <summary>After the checkout sale is saved: the booking is checked out with it.</summary>
		public static void ApplyCheckout (Booking booking, IList<BookingLine> lines, long saleId)
		{
			booking.SaleId = saleId > 0 ? saleId : null;
			booking.Status = BookingStatus.CheckedOut;
			booking.CommitChanges ();
		}

		#endregion
	}
}
