/*
 * Runs the member desk's selling and checkout actions with their real windows. PayInCash starts an
 * action, confirms the payment window that appears and returns the action's answer. Each test then
 * checks the saved payments through Paid, the effect of the sale on memberships, passes, bookings
 * and the balance, and, when a receipt printer is set up, the commands the fiscal emulator
 * received. The constructor logs in the admin, empties the payment validators and saves a Monthly
 * item at 40 and a member with card C-1. Dispose disconnects the devices before the emulator goes
 * away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Gym;
using DeviceEmulator;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Gym
{
	/// <summary>
	/// The member desk's sales and checkouts as its buttons run them (014's CheckInFlows, AppointmentService,
	/// GymBilling): the payment window, the sale saved with its payment, the receipt, what the sale gives.
	/// </summary>
	public class MemberDeskTests : DatabaseTest
	{
		/// <summary>
		/// Fiscal emulator on a free port; it is started only by tests that call UseReceiptPrinter.
		/// </summary>
		private readonly DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Fiscal, 0);
		private readonly Item monthly;
		private readonly Partner member;

		private static DeviceManager Manager => (DeviceManager) BusinessDomain.DeviceManager;

		public MemberDeskTests ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			// The validator list is emptied so nothing left from other code checks the payment
			// windows these tests confirm.
			Warehouse.Presentation.PresentationDomain.PaymentValidators.Clear ();
			monthly = new Item { Code = "GM", Name = "Monthly", PriceOut = 40 }.CommitChanges ();
			member = new Partner { Name = "Ann Member", CardNumber = "C-1" }.CommitChanges ();
		}

		private void UseReceiptPrinter ()
		{
			printer.Start ();
			// The device points at the emulator's port with 42 characters per text line, and is
			// saved so the desk's actions find it.
			DeviceSettings receiptPrinter = new DeviceSettings { Name = "Receipts", Driver = "DeviceDrivers.EthernetFiscalDriver2, 024_DeviceDrivers" };
			receiptPrinter.Parameters [ConnectParameters.NetworkAddress.ToString ()] = "127.0.0.1";
			receiptPrinter.Parameters [ConnectParameters.NetworkPort.ToString ()] = printer.Port.ToString ();
			receiptPrinter.Parameters [ConnectParameters.TextCharsPerLine.ToString ()] = "42";
			Manager.Devices.Add (receiptPrinter);
			Manager.SaveDevices ();
		}

		/// <summary>Runs the desk's action, pays in cash in its payment window and gives what it answered.</summary>
		private static T PayInCash<T> (Func<T> action)
		{
			T result = default;
			bool done = false;
			// The action blocks while its payment window is open, so it is started without
			// waiting. done shows when it has returned.
			Gui.Start (() => {
				result = action ();
				done = true;
			});
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			// Pressing OK accepts the window as filled in, after which the action finishes.
			Gui.Run (() => ((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			Gui.WaitFor (() => done);
			return result;
		}

		/// <summary>
		/// Sums the quantity of mode 1 payments of the given operation type. IFNULL gives 0 when
		/// there are no such rows.
		/// </summary>
		private static double Paid (OperationType type) => BusinessDomain.DataAccessProvider.ExecuteScalar<double> (
			"SELECT IFNULL(SUM(Qtty), 0) FROM payments WHERE OperType = @type AND Mode = 1", new DbParam ("type", (int) type));

		[Fact]
		public void RenewalAtTheDeskIsPaidPrintedAndLetsTheMemberIn ()
		{
			UseReceiptPrinter ();
			Membership membership = new Membership {
				PartnerId = member.Id, ItemId = monthly.Id, Periodicity = MembershipPeriodicity.Monthly,
				StartDate = DateTime.Today.AddMonths (-1), PaidThrough = DateTime.Today.AddDays (-3), CreatedAt = DateTime.Now
			}.CommitChanges ();
			// The membership lapsed three days ago, so a check-in is refused with
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException> (() => CheckInFlows.CheckInMember (GymService.GetStatus (member, DateTime.Today)));

			Assert.True (PayInCash (() => CheckInFlows.RenewMembership (GymService.GetStatus (member, DateTime.Today))));

			Assert.Equal (40, Paid (OperationType.Sale));
			// The renewal extends from the old paid-through date by one month (today minus 3 days,
			// plus a month), not from today.
			Assert.Equal (DateTime.Today.AddDays (-3).AddMonths (1), Membership.GetById (membership.Id).PaidThrough);
			// The fiscal receipt of the renewal: its line, then its cash payment
			Assert.Contains (printer.Commands, c => c.StartsWith ("31: Monthly"));
			Assert.Contains (printer.Commands, c => c.StartsWith ("35: ") && c.Contains ("40.00"));
			// After the renewal the same check-in succeeds and belongs to the member.
			CheckIn entry = CheckInFlows.CheckInMember (GymService.GetStatus (member, DateTime.Today));
			Assert.Equal (member.Id, entry.PartnerId);
		}

		[Fact]
		public void DayPassIsSoldAndTheMemberEntersOnIt ()
		{
			Item dayPass = new Item { Code = "DP", Name = "Day pass", PriceOut = 10 }.CommitChanges ();
			// The configured day-pass item is what CheckInWithPass sells, at 10.
			SchedulingConfiguration.Current.DayPassItemId = dayPass.Id;

			CheckIn entry = PayInCash (() => CheckInFlows.CheckInWithPass (member));

			Assert.NotNull (entry);
			Assert.Equal (10, Paid (OperationType.Sale));
			SessionPass pass = Assert.Single (SessionPass.GetByPartner (member.Id));
			// The pass is tied to its sale, and none of it remains once the member has entered on
			// it.
			Assert.Equal (0, pass.Remaining);
			Assert.NotNull (pass.SaleId);
			Assert.Single (CheckIn.GetByPartner (member.Id, DateTime.Today));
		}

		[Fact]
		public void AppointmentCheckedOutAtTheDeskIsASaleLinkedToIt ()
		{
			Resource trainer = new Resource { Code = "S1", Name = "Eve", Kind = ResourceKind.Staff }.CommitChanges ();
			BookableService session = new BookableService { ItemId = monthly.Id, DurationMinutes = 60 }.CommitChanges ();
			// DateTime.Today.AddHours(30) places the appointment at 06:00 the next day.
			Booking booking = ResvBookingService.SaveAppointment (null, member.Id, session, new List<Resource> { trainer }, DateTime.Today.AddHours (30), null, 1);

			Assert.True (PayInCash (() => AppointmentService.CheckoutBooking (new BookingView { Booking = booking, Resource = trainer })));

			Booking done = Booking.GetById (booking.Id);
			Assert.Equal (BookingStatus.CheckedOut, done.Status);
			Assert.NotNull (done.SaleId);
			Assert.Equal (40, Warehouse.Business.Operations.Sale.GetById (done.SaleId.Value).Total);
			Assert.Equal (40, Paid (OperationType.Sale));
		}

		[Fact]
		public void AppointmentCheckoutAfterADepositAsksTheRestAndTheReceiptCarriesBoth ()
		{
			UseReceiptPrinter ();
			Resource trainer = new Resource { Code = "S1", Name = "Eve", Kind = ResourceKind.Staff }.CommitChanges ();
			BookableService session = new BookableService { ItemId = monthly.Id, DurationMinutes = 60 }.CommitChanges ();
			Booking booking = ResvBookingService.SaveAppointment (null, member.Id, session, new List<Resource> { trainer }, DateTime.Today.AddHours (30), null, 1);
			// A deposit of 10 is registered on the booking before checkout.
			ResvBookingService.RegisterAdvance (booking, 10, 1, 1, 1);

			Assert.True (PayInCash (() => AppointmentService.CheckoutBooking (new BookingView { Booking = booking, Resource = trainer })));

			// 30 received on top of the deposit: the member owes nothing and has nothing left over
			Assert.Equal (40, Paid (OperationType.Sale));
			// A payment of 30 on top of the deposit of 10 covers the price of 40, so the debt is
			// 0.
			Assert.Equal (0, GymBilling.GetDebt (member.Id));
			// The receipt carries one payment line for 30 and one for 10.
			Assert.Contains (printer.Commands, c => c.StartsWith ("35: ") && c.Contains ("30.00"));
			Assert.Contains (printer.Commands, c => c.StartsWith ("35: ") && c.Contains ("10.00"));
		}

		[Fact]
		public void ChargeToAccountIsSettledFromTheMembersAdvance ()
		{
			// This sale records no payment: 40 becomes due and nothing is paid yet.
			Assert.True (GymBilling.RecordSale (member, new List<SaleLine> { new SaleLine { Item = monthly, Quantity = 1, Price = 40 } }, null, false));
			Assert.Equal (40, GymBilling.GetDueAmount (member.Id));
			Assert.Equal (0, Paid (OperationType.Sale));
			// An advance of 50 is committed for the member before settling.
			new Payment { PartnerId = member.Id, Quantity = 50, Mode = PaymentMode.Cash, Sign = 1, TypeId = 1, LocationId = 1 }.CommitAdvance ();

			bool settled = false;
			// Settling asks for confirmation in a dialog, so it is started without waiting and
			// answered with Ok.
			Gui.Start (() => settled = GymBilling.SettlePartnerDue (member));
			Gui.WaitFor (() => DialogBase.TopWindow != null);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => settled);

			Assert.Equal (40, Paid (OperationType.Sale));
			Assert.Equal (0, GymBilling.GetDueAmount (member.Id));
			// The 50 advance less the 40 settled leaves 10 in the member's favour, which shows as
			// a debt of -10.
			Assert.Equal (-10, GymBilling.GetDebt (member.Id));
		}

		[Fact]
		public void ACardScannedAtTheDeskLetsAPaidMemberInAndOnlyShowsOneWithout ()
		{
			new Membership {
				PartnerId = member.Id, ItemId = monthly.Id, Periodicity = MembershipPeriodicity.Monthly,
				StartDate = DateTime.Today, PaidThrough = DateTime.Today.AddDays (20), CreatedAt = DateTime.Now
			}.CommitChanges ();
			Partner unpaid = new Partner { Name = "Bob Unpaid", CardNumber = "C-2" }.CommitChanges ();

			// Both searches run on the GUI thread against the desk's one CheckInPanel.
			Gui.Run (() => {
				MemberDeskPage page = new MemberDeskPage ();
				CheckInPanel desk = Gui.Descendants (page).OfType<CheckInPanel> ().Single ();
				// The lower-case "c-1" still finds card C-1 and checks the paid member in. C-2
				// finds the member without a membership, who gets no check-in.
				desk.SearchMember ("c-1");
				desk.SearchMember ("C-2");
				desk.StopListening ();
			});

			Assert.Single (CheckIn.GetByPartner (member.Id, DateTime.Today));
			Assert.Empty (CheckIn.GetByPartner (unpaid.Id, DateTime.Today));
		}

		[Fact]
		public void SendRemindersNowOnTheSettingsPageMailsTheMembersWhoseMembershipEnds ()
		{
			using SmtpServer.SmtpServerHost smtp = SmtpServer.SmtpServerHost.Start (0, System.IO.Path.Combine (folder, "mails"));
			var mail = (EmailServerSettings) BusinessDomain.AppConfiguration.Addins [typeof (EmailServerSettings)];
			mail.SmtpServer = "127.0.0.1";
			mail.SmtpPort = smtp.Port;
			member.Email = "ann@example.com";
			member.CommitChanges ();
			// With reminders 3 days before and a membership paid through today plus 3, this member
			// is due a reminder today.
			SchedulingConfiguration.Current.ReminderDaysBefore = 3;
			new Membership {
				PartnerId = member.Id, ItemId = monthly.Id, Periodicity = MembershipPeriodicity.Monthly,
				StartDate = DateTime.Today.AddDays (-27), PaidThrough = DateTime.Today.AddDays (3), CreatedAt = DateTime.Now
			}.CommitChanges ();

			GymSettingsPage page = Gui.Get (() => new GymSettingsPage ());
			// The click opens a dialog, so it is started without waiting and then answered with
			// Ok.
			Gui.Start (() => ((Button) Gui.Descendants (page).First (w => w.Name == "btnSendReminders")).Click ());
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));

			// Exactly one mail is written, and its X-Envelope-To header names the member's
			// address.
			Assert.Contains ("X-Envelope-To: ann@example.com", System.IO.File.ReadAllText (Assert.Single (smtp.Mails)));
		}

		[Fact]
		public void InactiveMembersReportOpensAtFifteenDaysWithoutACheckIn ()
		{
			Partner away = new Partner { Name = "Bob Away" }.CommitChanges ();
			// The member last checked in 3 days ago and the other partner 20 days ago. Only the
			// 20-day gap reaches the 15 days the report uses.
			new CheckIn { PartnerId = member.Id, At = DateTime.Now.AddDays (-3), UserId = 1 }.CommitChanges ();
			new CheckIn { PartnerId = away.Id, At = DateTime.Now.AddDays (-20), UserId = 1 }.CommitChanges ();

			InactiveMembersReport report = new InactiveMembersReport ();
			DataQueryResult rows = report.ExecuteReport (report.GetDataQuery ());

			// The partner id is looked up by column name, so the check does not depend on column
			// order.
			int partner = Array.IndexOf (rows.Columns, "PartnerId");
			Assert.Equal (new [] { away.Id }, rows.Result.Select (r => Convert.ToInt64 (r [partner])));
		}

		public override void Dispose ()
		{
			// Devices are disconnected before the emulator is disposed, and the base cleanup runs
			// last.
			Manager.DisconnectAll ();
			printer.Dispose ();
			base.Dispose ();
		}
	}
}
