/*
 * Runs the restaurant page (EntityPicker) in a GTK window on the shared interface thread and works
 * it the way its buttons do. Private handlers are invoked and private fields are read through
 * reflection. Each test then asserts on what was stored: reservations, restaurant orders per
 * table, or a hotel booking's lines. The constructor logs the administrator in and commits two
 * tables before any page exists. OpenPage must run before any step that uses page, and Dispose
 * closes the page before the base class tears the database down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gtk;
using Restaurant;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Presentation;
using Xunit;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>018's restaurant page as its buttons run it: a reservation added through the chooser and editor, an order moved to a free table, an order charged to a hotel room.</summary>
	public class RestaurantPageTests : DatabaseTest
	{
		/// <summary>
		/// Two tables stored for each test; table2 is the one every test picks or orders on, and
		/// table1 is the source of the moved order.
		/// </summary>
		private readonly Location table1;
		private readonly Location table2;
		private Window window;
		private EntityPicker page;

		public RestaurantPageTests ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			table1 = new Location { Code = "1~T1", Name = "Table 1" }.CommitChanges ();
			table2 = new Location { Code = "1~T2", Name = "Table 2" }.CommitChanges ();
		}

		/// <summary>
		/// Reads a non-public instance field by name; a wrong name makes GetField return null, and
		/// the call fails with a NullReferenceException.
		/// </summary>
		private static T Field<T> (object target, string name) =>
			(T) target.GetType ().GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (target);

		/// <summary>
		/// Invokes a private event handler with a null sender and EventArgs.Empty, so it only fits
		/// methods taking those two parameters.
		/// </summary>
		private static void Call (object target, string method) =>
			target.GetType ().GetMethod (method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke (target, new object [] { null, EventArgs.Empty });

		private void OpenPage ()
		{
			// The page is built on the interface thread, then shown in a 1280 × 800 window kept
			// for Dispose.
			page = Gui.Get (() => new EntityPicker ());
			Gui.Run (() => {
				window = new Window { Child = page, DefaultWidth = 1280, DefaultHeight = 800 };
				window.Present ();
			});
		}

		[Fact]
		public void AReservationAddedKeepsItsEditorShownOnceItsTableIsPickedAndSavedHoldsTheTablePersonsAndGuest ()
		{
			OpenPage ();
			// The new-order button's menu: Reservations, then the chooser's Add
			Gui.Start (() => Call (page, "OpenEditReservations"));
			Gui.WaitFor (() => page.ChooseEditReservationsWindow?.DialogControl.Visible == true);
			Gui.Start (() => Call (page.ChooseEditReservationsWindow, "btnNew_Clicked"));
			// The editor the chooser's Add opened is read from AppState.
			ReservationEditor editor = AppState.ReservationsWidget;
			Gui.WaitFor (() => editor.Window.Visible);
			Gui.Run (() => editor.Persons = 3);

			// The location button hides the editor while the page's picker asks for the table
			Gui.Start (() => Field<AxisButton> (editor, "btnLocation").Click (true));
			Gui.WaitFor (() => page.StLocations.LocationsWidget.Visible);
			// A table's button carries an object array in CustomData whose first element is its
			// Location, which is matched by Id.
			AxisButton table = Gui.Get (() => Gui.Descendants (page.StLocations.LocationsWidget).OfType<AxisButton> ()
				.First (b => (b.CustomData as object [])? [0] is Location l && l.Id == table2.Id));
			Gui.Start (() => table.Click (true));
			Gui.WaitFor (() => editor.ChosenLocation?.Id == table2.Id);
			// An empty round trip, so the interface thread has handled one more call before
			// visibility is read.
			Gui.Run (() => { });
			Assert.True (Gui.Get (() => editor.Window.Visible), "The editor stays shown once the table is picked.");

			Gui.Start (() => editor.OkButton.Click (true));
			// Waits until the saved reservation is in the database; the three null arguments to
			// Load leave its filters unset.
			Gui.WaitFor (() => Reservation.Load<Reservation> (null, null, null).Count == 1);
			Gui.Run (() => page.ChooseEditReservationsWindow.DialogControl.Respond (ResponseType.Cancel));

			Reservation saved = Assert.Single (Reservation.Load<Reservation> (null, null, null));
			// Persons compares as 3.0, and with no guest chosen the reservation carries partner
			// 1's name.
			Assert.Equal ((table2.Id, 3.0, Partner.Cache.GetById (1).Name), (saved.LocationId, saved.Persons, saved.PartnerName));
		}

		[Fact]
		public void AReservationAlreadyStartedCannotBeStartedAgainFromTheChooser ()
		{
			new Reservation { LocationId = table2.Id, PartnerId = 1, UserId = 1, DateTime = DateTime.Today.AddHours (12), Persons = 2 }.CommitChanges ();
			// A second reservation on the same table, at 13:00, carrying a LotId.
			new Reservation { LocationId = table2.Id, PartnerId = 1, UserId = 1, DateTime = DateTime.Today.AddHours (13), LotId = -1 }.CommitChanges ();
			OpenPage ();
			Gui.Start (() => Call (page, "OpenEditReservations"));
			Gui.WaitFor (() => page.ChooseEditReservationsWindow?.DialogControl.Visible == true);
			ReservationChooser chooser = page.ChooseEditReservationsWindow;
			Button start = Field<Button> (chooser, "btnStart");

			// Rows are picked by index, so which one leaves Start insensitive depends on the
			// grid's order.
			Gui.Run (() => Field<Warehouse.Component.ListView.ListView> (chooser, "grid").Selection.Select (1));
			Assert.False (Gui.Get (() => start.Sensitive));
			Gui.Run (() => Field<Warehouse.Component.ListView.ListView> (chooser, "grid").Selection.Select (0));
			Assert.True (Gui.Get (() => start.Sensitive));
			Gui.Run (() => chooser.DialogControl.Respond (ResponseType.Cancel));
		}

		[Fact]
		public void EditingAGuestsReservationShowsTheGuestsNameAndLeavesThePartnerAlone ()
		{
			string partnerName = Partner.Cache.GetById (1).Name;
			// The guest's name is stored on the reservation itself while it points at partner 1;
			// the asserts check that the editor shows that name and that partner 1's own name is
			// unchanged.
			new Reservation { LocationId = table2.Id, PartnerId = 1, PartnerName = "Ann Guest", UserId = 1, DateTime = DateTime.Today.AddHours (12), Persons = 2 }.CommitChanges ();
			OpenPage ();
			Gui.Start (() => Call (page, "OpenEditReservations"));
			Gui.WaitFor (() => page.ChooseEditReservationsWindow?.DialogControl.Visible == true);
			ReservationChooser chooser = page.ChooseEditReservationsWindow;
			Gui.Run (() => Field<Warehouse.Component.ListView.ListView> (chooser, "grid").Selection.Select (0));
			Gui.Start (() => Call (chooser, "btnEdit_Clicked"));
			ReservationEditor editor = AppState.ReservationsWidget;
			Gui.WaitFor (() => editor.Window.Visible);

			Assert.Equal ("Ann Guest", Gui.Get (() => editor.ChosenPartner.Name));
			Assert.Equal (partnerName, Partner.Cache.GetById (1).Name);
			// Hiding the editor asks a question first; it is answered Yes before the editor is
			// expected to be hidden.
			Gui.Start (() => editor.HideButton.Click (true));
			Gui.WaitFor (() => Warehouse.Presentation.Dialogs.DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) Warehouse.Presentation.Dialogs.DialogBase.TopWindow).Respond (ResponseType.Yes));
			Gui.WaitFor (() => !editor.Window.Visible);
			Gui.Run (() => chooser.DialogControl.Respond (ResponseType.Cancel));
		}

		/// <summary>
		/// Commits an order for the table with one line of the item, the line placed at that table
		/// too.
		/// </summary>
		private RestaurantOrder Stored (Location table, Item item, double quantity)
		{
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			RestaurantOrderDetail line = order.AddNewDetail ();
			line.SetItem (item);
			line.Quantity = quantity;
			line.LocationId = table.Id;
			order.Commit ();
			return order;
		}

		/// <summary>
		/// Selects the group whose CustomData is that table's order; First throws if the page shows
		/// none.
		/// </summary>
		private void SelectOrderOf (Location table) =>
			Gui.Run (() => page.OrdersWidget.SelectGroup (page.OrdersWidget.Children.First (g => (g.CustomData as RestaurantOrder)?.LocationId == table.Id), false));

		[Fact]
		public void AnOrderMovedToAFreeTableIsThatTablesOrderAndItsOwnTableIsFree ()
		{
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 8 }.CommitChanges ();
			Stored (table1, pizza, 2);
			OpenPage ();
			SelectOrderOf (table1);

			// The save button's menu: Merge/Move; the target table picked in the page's picker, everything moved, confirmed
			Gui.Start (() => Field<AxisButton> (page, "btnMergeMoveOrder").Click (true));
			// The split dialog and its window are private fields of the page and of the dialog.
			OrderSplitDialog dialog = Field<OrderSplitDialog> (page, "stSplitWidget");
			AxisWindow split = Field<AxisWindow> (dialog, "window");
			Gui.WaitFor (() => split.Visible);
			Gui.Start (() => Field<AxisButton> (dialog, "btnLocation").Click (true));
			Gui.WaitFor (() => page.StLocations.LocationsWidget.Visible);
			AxisButton table = Gui.Get (() => Gui.Descendants (page.StLocations.LocationsWidget).OfType<AxisButton> ()
				.First (b => (b.CustomData as object [])? [0] is Location l && l.Id == table2.Id));
			Gui.Start (() => table.Click (true));
			// The move target counts as picked once the dialog's RightLocation is table2.
			Gui.WaitFor (() => dialog.RightLocation?.Id == table2.Id);
			Gui.Run (() => Field<AxisButton> (dialog, "btnMerge").Click (true));
			// Started rather than run, since confirming may show further interface before it
			// returns.
			Gui.Start (() => split.OptionsButton.Click (true));
			// The move is done once table1 has no order left.
			Gui.WaitFor (() => RestaurantOrder.Get (table1.Id).Count == 0);

			// Exactly one order on table2, holding exactly one line: the two pizzas moved over.
			RestaurantOrderDetail moved = Assert.Single (Assert.Single (RestaurantOrder.Get (table2.Id)).Details);
			Assert.Equal ((pizza.Id, 2.0), (moved.ItemId, moved.Quantity));
		}

		[Fact]
		public void AnOrderChargedToAGuestsRoomIsOnTheStaysFolioAndItsTableIsFree ()
		{
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 8 }.CommitChanges ();
			Partner guest = new Partner { Name = "Ann Guest" }.CommitChanges ();
			Resource room = new Resource { Code = "101", Name = "Room 101", Kind = ResourceKind.Room, Capacity = 2 }.CommitChanges ();
			// Books the room for today through tomorrow for the guest, and the booking is then
			// checked in so the order can be charged to it.
			Booking booking = HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { room }, DateTime.Today, DateTime.Today.AddDays (1), 1, 0, 0, null, 1);
			ResvBookingService.SetStatus (booking, BookingStatus.CheckedIn);
			Stored (table2, pizza, 2);

			OpenPage ();
			SelectOrderOf (table2);
			// The finish button's menu: Charge to room, the stay chosen, OK
			Gui.Start (() => Field<AxisButton> (page, "btnChargeToRoom").Click (true));
			AxisWindow dialog = null;
			// The charge dialog is found among the shown toplevel windows by its widget name,
			// assigned inside the polled lambda.
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault (w => w.Name == "hotelChargeDialog")) != null);
			Gui.Run (() => dialog.OptionsButton.Click (true));
			Gui.WaitFor (() => RestaurantOrder.Get (table2.Id).Count == 0);

			BookingLine charge = Assert.Single (HotelService.Load (booking.Id).Lines, l => l.ItemId == pizza.Id);
			// The folio line carries the order's quantity of 2 and the item's price of 8.
			Assert.Equal ((2.0, 8.0), (charge.Qty, charge.Price));
		}

		public override void Dispose ()
		{
			// The page's timers and its scanner handler stop with it, before the next test's database
			RestaurantPages.Close (page);
			// The window is null-checked because it is only set once OpenPage has run.
			Gui.Run (() => window?.Destroy ());
			base.Dispose ();
		}
	}
}
