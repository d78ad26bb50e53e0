/*
 * Drives the hotel page's panels and dialogs on the GUI thread and checks the outcome through
 * HotelService and the stored bookings, sales and payments. A panel button that opens a modal
 * dialog blocks until the dialog closes, so each such click is preceded by OnDialog. OnDialog
 * polls from the GTK idle loop for the visible modal AxisWindow, fills it in, and confirms or
 * cancels it. Dialog finds that window by walking the toplevel list of GTK 4 through native calls.
 * Tests that send mail or sync a channel first start a local SMTP server or feed server and point
 * the configuration at it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using App.Hotel;
using Gtk;
using HotelChannelFeeds;
using Microsoft.AspNetCore.Builder;
using SmtpServer;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Resv
{
	/// <summary>The hotel page's jobs through its panels and dialogs: the rack, the clean states, the confirmation mail, the settings.</summary>
	public class HotelDeskTests : DatabaseTest
	{
		/// <summary>
		/// Native access to the GTK 4 toplevel list, which is read item by item through the
		/// GListModel calls below.
		/// </summary>
		[DllImport ("libgtk-4.so.1")]
		private static extern IntPtr gtk_window_get_toplevels ();

		[DllImport ("libgio-2.0.so.0")]
		private static extern uint g_list_model_get_n_items (IntPtr list);

		[DllImport ("libgio-2.0.so.0")]
		private static extern IntPtr g_list_model_get_item (IntPtr list, uint position);

		[DllImport ("libgobject-2.0.so.0")]
		private static extern void g_object_unref (IntPtr o);

		private readonly Item night;

		public HotelDeskTests ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			night = new Item { Code = "RN", Name = "Room night", PriceOut = 80 }.CommitChanges ();
		}

		/// <summary>
		/// Returns the first descendant of the type with the given widget name; First throws when
		/// there is none, which fails the test.
		/// </summary>
		private static T Find<T> (Widget root, string name) where T : Widget
		{
			return Gui.Descendants (root).OfType<T> ().First (w => w.Name == name);
		}

		/// <summary>Once the dialog the next action opens is shown, does this with it (the dialog is closed after 5 s at the latest).</summary>
		private static void OnDialog (Action<AxisWindow> answer)
		{
			// The timeout kills the dialog after 5000 ms so that a missed answer cannot leave the
			// test stuck in the modal loop; it is assigned before the idle callback that removes
			// it.
			uint timeout = 0;
			timeout = GLib.Timeout.Add (5000, () => { Dialog ()?.KillWindow (false); return false; });
			// Runs on every idle pass: returning true keeps polling until a dialog is shown, and
			// returning false ends the polling once the dialog is answered.
			GLib.Idle.Add (() => {
				AxisWindow dialog = Dialog ();
				if (dialog == null)
					return true;
				answer (dialog);
				GLib.Timeout.Remove (timeout);
				return false;
			});
		}

		private static AxisWindow Dialog ()
		{
			// The list itself belongs to GTK and is not released here; each item taken from it is
			// a new reference, released once its managed wrapper has been looked up.
			IntPtr list = gtk_window_get_toplevels ();
			for (uint i = 0; i < g_list_model_get_n_items (list); i++) {
				IntPtr item = g_list_model_get_item (list, i);
				AxisWindow window = GLib.Object.TryGetObject (item) as AxisWindow;
				g_object_unref (item);
				// Only a visible modal AxisWindow counts, so the main window and hidden dialogs
				// are skipped.
				if (window != null && window.Visible && window.Modal)
					return window;
			}
			return null;
		}

		[Fact]
		public void HotelPageOpensOnTheDeskAndItsRackButtonShowsTheRack ()
		{
			Gui.Run (() => {
				HotelPage page = new HotelPage ();
				// The page opens on its desk section.
				Gtk.Stack sections = Gui.Descendants (page).OfType<Gtk.Stack> ().First (s => s.VisibleChildName == "desk");
				// Four navigation toggles are visible, found by the nav prefix of their names.
				Assert.Equal (4, Gui.Descendants (page).OfType<ToggleButton> ().Count (b => b.Name.StartsWith ("nav") && b.Visible));
				// Activating the rack toggle switches the stack to the rack and clears the desk
				// toggle.
				Find<ToggleButton> (page, "navrack").Active = true;
				Assert.Equal ("rack", sections.VisibleChildName);
				Assert.False (Find<ToggleButton> (page, "navdesk").Active);
				// The board is stopped before the page goes out of scope.
				Gui.Descendants (page).OfType<RoomBoard> ().Single ().Stop ();
			});
		}

		[Fact]
		public void RackSetsUpThreeRoomsAndAnEmptyCellBooksTwoNightsOfTheGuest ()
		{
			// Pins the room-night item to the board so that bookings made from the rack have a
			// lodging item.
			ChannelConfig.Current.BoardItemIds = night.Id.ToString ();
			Gui.Run (() => {
				HotelRackPanel rack = new HotelRackPanel ();
				// Confirms the setup question that the next click opens; setup creates three
				// rooms, each with RackDays cells.
				OnDialog (dialog => dialog.OptionsButton.Click ());
				Find<Button> (rack, "btnSetupRooms").Click ();
				Assert.Equal (3, Gui.Descendants (rack).OfType<Button> ().Count (b => b.Name == "btnRoom"));
				Assert.Equal (3 * ChannelConfig.Current.RackDays, Gui.Descendants (rack).OfType<Button> ().Count (b => b.Name == "btnCell"));

				// The first cell opens a booking dialog, which is filled with a guest and 2
				// nights.
				OnDialog (dialog => {
					Find<Entry> (dialog, "txtGuest").Text = "Ann Guest";
					Find<SpinButton> (dialog, "spnNights").Value = 2;
					dialog.OptionsButton.Click ();
				});
				Find<Button> (rack, "btnCell").Click ();
				Assert.Contains (Gui.Descendants (rack).OfType<Label> (), l => l.Text == "Ann Guest");
			});

			// Today's only arrival is in Room 101 for 2 nights at 80 each, so its lodging total is
			// 160.
			StayInfo stay = Assert.Single (HotelService.Arrivals (DateTime.Today));
			Assert.Equal ("Ann Guest", stay.GuestName);
			Assert.Equal ("Room 101", stay.RoomsText);
			Assert.Equal (2, stay.Nights);
			Assert.Equal (160, stay.LodgingTotal);
		}

		[Fact]
		public void TheGymsLockersAreNeitherTheRacksRoomsNorClassRoomsAndTheRoomsAreNoLockers ()
		{
			Gui.Run (() => {
				OnDialog (dialog => dialog.OptionsButton.Click ());
				// After confirming, 10 gym resources are created; setting up the rack afterwards
				// still yields exactly three rooms.
				Assert.Equal (10, App.Gym.BookingDialogs.CreateResources ());
				HotelRackPanel rack = new HotelRackPanel ();
				OnDialog (dialog => dialog.OptionsButton.Click ());
				Find<Button> (rack, "btnSetupRooms").Click ();
				Assert.Equal (3, Gui.Descendants (rack).OfType<Button> ().Count (b => b.Name == "btnRoom"));
			});

			// All ten resources are lockers, and nothing created here is offered as a schedulable
			// resource.
			Assert.Equal (10, GymService.GetLockers (false).Count);
			Assert.Empty (App.Gym.BookingDialogs.LoadSchedulableResources ());
		}

		[Fact]
		public void ABookingPricedWithoutALodgingItemIsRefusedAndAskedAgainNotLeftOffTheBill ()
		{
			// No board item is pinned in this test, so the booking gets a price but no lodging
			// item.
			new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Booking booking = null;
			// Started without waiting, because NewBooking blocks in its dialog and then in the
			// refusal message.
			Gui.Start (() => {
				OnDialog (dialog => {
					Find<Entry> (dialog, "txtGuest").Text = "Ann Guest";
					Find<SpinButton> (dialog, "spnPrice").Value = 80;
					dialog.OptionsButton.Click ();
				});
				booking = HotelDialogs.NewBooking (null, DateTime.Today);
			});
			// The refusal comes as a plain Dialog, not an AxisWindow.
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			// Asked again, the booking shows its fields (the guest typed) until cancelled.
			string guestAgain = null;
			Gui.Run (() => {
				// Armed before Ok is given, because answering the refusal reopens the booking
				// dialog; there the guest text is read and the dialog is cancelled with
				// HideButton.
				OnDialog (dialog => {
					guestAgain = Gui.Descendants (dialog).OfType<Entry> ().FirstOrDefault (e => e.Name == "txtGuest")?.Text;
					dialog.HideButton.Click ();
				});
				((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok);
			});
			Gui.WaitFor (() => Dialog () == null);
			Assert.Equal ("Ann Guest", guestAgain);
			// Once cancelled, NewBooking returns null and no stay is stored.
			Assert.Null (booking);
			Assert.Empty (HotelService.Arrivals (DateTime.Today));
		}

		[Fact]
		public void RackShownFromNextWeekStillCountsTodaysGuests ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Partner guest = new Partner { Name = "Ann Guest" }.CommitChanges ();
			// A checked-in stay of two nights from today.
			ResvBookingService.SetStatus (HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { room }, DateTime.Today, DateTime.Today.AddDays (2), 1, night.Id, 80, null, 1), BookingStatus.CheckedIn);
			string count = Gui.Get (() => {
				HotelRackPanel rack = new HotelRackPanel ();
				Find<Button> (rack, "btnNextWeek").Click ();
				return Gui.Descendants (rack).OfType<Label> ().First (l => l.Text.Contains ("occupied today")).Text;
			});
			// Moving the rack a week ahead still counts today's one occupied room.
			Assert.StartsWith ("1 rooms · 1 occupied today", count);
		}

		[Fact]
		public void ARoomClickedInTheRackTurnsCleanStateAndHousekeepingMarksAllClean ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			// The room is Dirty before the click, and one click on it in the rack turns it to
			// Inspected.
			HotelService.SetCleanState (room, RoomCleanState.Dirty);
			Gui.Run (() => {
				Find<Button> (new HotelRackPanel (), "btnRoom").Click ();
				Assert.Equal ((int) RoomCleanState.Inspected, HotelService.GetRooms ().Single ().CleanState);

				RoomBoard board = new RoomBoard ();
				board.Reload ();
				// Housekeeping's clean-all then sets the room to Clean.
				Find<Button> (board, "btnCleanAll").Click ();
				board.Stop ();
			});
			Assert.Equal ((int) RoomCleanState.Clean, HotelService.GetRooms ().Single ().CleanState);
		}

		[Fact]
		public void RoomsBoardChargesAnItemToTheGuestInHouseAndTakesItBack ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Partner guest = new Partner { Name = "Ann Guest" }.CommitChanges ();
			Booking booking = HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { room }, DateTime.Today, DateTime.Today.AddDays (2), 1, night.Id, 80, null, 1);
			ResvBookingService.SetStatus (booking, BookingStatus.CheckedIn);
			Item minibar = new Item { Code = "MB", Name = "Minibar", PriceOut = 6 }.CommitChanges ();
			Gui.Run (() => {
				HotelBoardPanel board = new HotelBoardPanel ();
				OnDialog (dialog => {
					// Two minibar items at 6 charged to the room add 12 to the 2 × 80 of lodging,
					// so the board shows 172.
					Find<ComboBoxText> (dialog, "cmbItem").ActiveId = minibar.Id.ToString ();
					Find<SpinButton> (dialog, "spnQuantity").Value = 2;
					dialog.OptionsButton.Click ();
				});
				Find<Button> (board, "btnChargeToRoom").Click ();
				Assert.Contains (Gui.Descendants (board).OfType<Label> (), l => l.Text == Currency.ToString (172, PriceType.Unknown));

				// Removing the charge asks for confirmation; afterwards only the lodging line
				// remains.
				OnDialog (dialog => dialog.OptionsButton.Click ());
				Find<Button> (board, "btnRemoveCharge").Click ();
			});
			Assert.Empty (HotelService.Load (booking.Id).Charges);
			Assert.Single (HotelService.Load (booking.Id).Lines);
		}

		[Fact]
		public void CheckOutBillsTheStayOnceAsASalePaidInTheTypeChosenAndLeavesTheRoomDirty ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Partner guest = new Partner { Name = "Ann Guest" }.CommitChanges ();
			Booking booking = HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { room }, DateTime.Today, DateTime.Today.AddDays (2), 1, night.Id, 80, null, 1);
			ResvBookingService.SetStatus (booking, BookingStatus.CheckedIn);
			// The last payment type is the one picked in the settle dialog, and it must be the
			// type on the payment.
			PaymentType type = PaymentType.GetAll ().Last ();

			Assert.True (Gui.Get (() => {
				OnDialog (dialog => {
					Find<ComboBoxText> (dialog, "cmbPaymentType").ActiveId = type.Id.ToString ();
					dialog.OptionsButton.Click ();
				});
				// Settle returns true once the stay is billed.
				return HotelDialogs.Settle (HotelService.Load (booking.Id));
			}));

			booking = Booking.GetById (booking.Id);
			Assert.Equal (BookingStatus.CheckedOut, booking.Status);
			Warehouse.Business.Operations.Sale sale = Warehouse.Business.Operations.Sale.GetById (booking.SaleId.Value);
			// Two nights at 80 give 160, billed once as one sale with a single payment of that
			// amount.
			Assert.Equal (160, sale.Total);
			Payment payment = Assert.Single (Payment.GetForOperation (Warehouse.Data.OperationType.Sale, sale.Id));
			Assert.Equal (160, payment.Quantity);
			Assert.Equal (type.Id, payment.TypeId);
			// Paid, as the shift's cash and the debts count it
			Assert.Equal ((PaymentMode.Cash, 1), (payment.Mode, payment.Sign));
			// Check-out leaves the room Dirty.
			Assert.Equal ((int) RoomCleanState.Dirty, HotelService.GetRooms ().Single ().CleanState);
			// Billed, the stay's card offers no second bill.
			Assert.DoesNotContain (Gui.Get (() => Gui.Descendants (HotelRackPanel.BuildDetail (HotelService.Load (booking.Id), _ => { }, true))
				.Select (w => w.Name).ToArray ()), name => name == "btnBill" || name == "btnSettle");
		}

		[Fact]
		public void ARoomBlockedFromTodayAndReleasedIsFreeAgain ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			// A block of 2 nights from today, made through the block dialog.
			Booking block = Gui.Get (() => {
				OnDialog (dialog => {
					Find<SpinButton> (dialog, "spnNights").Value = 2;
					dialog.OptionsButton.Click ();
				});
				return HotelDialogs.NewBlock (room, DateTime.Today);
			});
			// Tomorrow lies inside the block, which the rack reports as a block with the new
			// booking's id.
			StayInfo held = HotelService.LoadRack (DateTime.Today, 7).StayAt (room.Id, DateTime.Today.AddDays (1));
			Assert.Equal (block.Id, held.Id);
			Assert.True (held.IsBlock);

			Assert.True (StayActions.ReleaseBlock (held));
			// After the release, nothing holds the room today.
			Assert.Null (HotelService.LoadRack (DateTime.Today, 7).StayAt (room.Id, DateTime.Today));
		}

		[Fact]
		public void OccupancyByDayReportMarksTheNightsAStayHolds ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Partner guest = new Partner { Name = "Ann Guest" }.CommitChanges ();
			// Arrives tomorrow and leaves in three days, so the stay holds the nights of day 1 and
			// day 2 but not the departure day.
			HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { room }, DateTime.Today.AddDays (1), DateTime.Today.AddDays (3), 1, night.Id, 80, null, 1);

			Warehouse.Data.DataQueryResult result = new OccupancyByDayReport ().ExecuteReport (new Warehouse.Data.DataQuery ());
			// Columns are found by name; the report's default query yields 91 rows.
			int day = Array.IndexOf (result.Columns, "ResvDay"), value = Array.IndexOf (result.Columns, "Value");
			Assert.Equal (91, result.Result.Count ());
			// Rows with the value 1 are the held nights, compared as yyyy-MM-dd strings.
			string [] held = result.Result.Where (r => Convert.ToInt32 (r [value]) == 1).Select (r => Convert.ToString (r [day])).ToArray ();
			Assert.Equal (new [] { DateTime.Today.AddDays (1), DateTime.Today.AddDays (2) }.Select (d => d.ToString ("yyyy-MM-dd")), held);
		}

		[Fact]
		public async Task AnImportLinkTypedInTheChannelEditorIsSyncedIntoABlockOfTheNights ()
		{
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			DateTime start = DateTime.Today.AddDays (4);
			string feeds = Path.Combine (folder, "feeds");
			Directory.CreateDirectory (feeds);
			// One all-day event from start to start + 2; the end date of an all-day event is
			// exclusive, so the nights held are start and start + 1.
			File.WriteAllText (Path.Combine (feeds, "room101.ics"), "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:a-1@channel\r\n" +
				$"DTSTART;VALUE=DATE:{start:yyyyMMdd}\r\nDTEND;VALUE=DATE:{start.AddDays (2):yyyyMMdd}\r\nSUMMARY:Reserved\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			// Port 0 lets the system pick a free port, and Urls gives the address used in the
			// channel link.
			await using WebApplication server = HotelChannelFeedsHost.Create (["--Port", "0", "--Folder", feeds, "--Logging:LogLevel:Default", "Warning"]);
			await server.StartAsync ();

			Gui.Run (() => {
				// The channel editor takes the channel's name in the sm entry and the room's
				// import link in the entry named sm plus the room id.
				OnDialog (dialog => {
					Find<Entry> (dialog, "sm").Text = "Booking site";
					Find<Entry> (dialog, "sm" + room.Id).Text = server.Urls.First () + "/room101.ics";
					dialog.OptionsButton.Click ();
				});
				ChannelDialogs.EditChannels ();
			});
			ChannelSyncResult result = null;
			// The sync reports through its callback, so the test waits until the result has been
			// set.
			Gui.Run (() => ChannelSyncLauncher.RunSync (null, r => result = r));
			Gui.WaitFor (() => result != null);

			Assert.Empty (result.Errors);
			Assert.Equal (1, result.Created);
			// The block covers start + 1 but not start + 2, which matches the feed's exclusive
			// end.
			StayInfo block = HotelService.LoadRack (start, 3).StayAt (room.Id, start.AddDays (1));
			Assert.True (block.IsBlock);
			Assert.Null (HotelService.LoadRack (start, 3).StayAt (room.Id, start.AddDays (2)));
		}

		[Fact]
		public void ConfirmationMailReachesTheSmtpStandInAndAnInvalidAddressIsRefused ()
		{
			using SmtpServerHost smtp = SmtpServerHost.Start (0, Path.Combine (folder, "mails"));
			var settings = (EmailServerSettings) BusinessDomain.AppConfiguration.Addins [typeof (EmailServerSettings)];
			settings.SmtpServer = "127.0.0.1";
			settings.SmtpPort = smtp.Port;
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.HotelRoom }.CommitChanges ();
			Partner guest = new Partner { Name = "Ann Guest", Email = "ann@example.com" }.CommitChanges ();
			Booking booking = HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { room }, DateTime.Today, DateTime.Today.AddDays (2), 1, night.Id, 80, null, 1);

			// With a well-formed address the mail is sent and stored once, addressed to the guest
			// and naming the room.
			Assert.True (Gui.Get (() => StayActions.SendConfirmationEmail (HotelService.Load (booking.Id), false)));
			string mail = File.ReadAllText (Assert.Single (Directory.GetFiles (smtp.Store)));
			Assert.Contains ("X-Envelope-To: ann@example.com", mail);
			Assert.Contains ("Room 101", mail);

			// An address with no dot in its domain is refused: an error dialog is shown and closed
			// here, and the send returns false with no new file stored.
			guest.Email = "ann@example";
			guest.CommitChanges ();
			bool? sent = null;
			Gui.Start (() => sent = StayActions.SendConfirmationEmail (HotelService.Load (booking.Id), false));
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Close));
			Gui.WaitFor (() => sent != null);
			Assert.False (sent);
			Assert.Single (Directory.GetFiles (smtp.Store));
		}

		[Fact]
		public void SettingsPageSavesTheRackDaysAndThePinnedItems ()
		{
			Gui.Run (() => {
				RackSettingsPage page = new RackSettingsPage ();
				// Sets 21 rack days and pins the room-night item.
				Find<SpinButton> (page, "spbRackDays").Value = 21;
				Find<CheckButton> (page, "chbBoardItem" + night.Id).Active = true;
				Assert.True (page.SaveSettings ());
			});
			// Saves the configuration and loads a fresh holder, so the checks read the stored
			// values and not the page's own.
			BusinessDomain.AppConfiguration.Save ();
			BusinessDomain.AppConfiguration = new ExeConfigurationHolder ();

			Assert.Equal (21, ChannelConfig.Current.RackDays);
			Assert.Equal (new [] { night.Id }, ChannelConfig.Current.GetBoardItemIdList ());
		}
	}
}
