/*
 * Checks restaurant orders as they are stored, sent and paid, mostly through business calls rather
 * than the page. NewOrder builds an uncommitted order at the test table, and each test then
 * commits it directly or through DeviceManager.FinalizeOperation with the action flags the page
 * uses. Results are read back through RestaurantOrder.Get, Sale and KdsService, which reads the
 * same stored lines. The cases cover sending then paying, removing a line while another waiter's
 * line exists, notes on a paid sale, merging another user's order through the page's
 * MergeIntoGroup, starting a reservation, and guest requests pending per table group.
 */
using System;
using System.Linq;
using System.Reflection;
using Gtk;
using Restaurant;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Guest;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>The restaurant's orders as its page saves, sends and pays them, in the store the kitchen display reads.</summary>
	public class RestaurantOrderTests : DatabaseTest
	{
		private readonly Location table;
		private readonly Item pizza;
		private readonly Item soup;

		public RestaurantOrderTests ()
		{
			table = new Location { Code = "1~T1", Name = "Table 1" }.CommitChanges ();
			pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 8 }.CommitChanges ();
			soup = new Item { Code = "S1", Name = "Soup", PriceOut = 4 }.CommitChanges ();
		}

		/// <summary>
		/// The order comes back uncommitted, so each test chooses how it is saved.
		/// </summary>
		private RestaurantOrder NewOrder (params (Item item, double quantity) [] lines)
		{
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			foreach ((Item item, double quantity) in lines) {
				RestaurantOrderDetail detail = order.AddNewDetail ();
				detail.SetItem (item);
				detail.Quantity = quantity;
				detail.LocationId = table.Id;
			}
			return order;
		}

		[Fact]
		public void AnOrderSentToTheKitchenIsATicketThereAndPaidItIsASaleAndTheTableIsFree ()
		{
			RestaurantOrder order = NewOrder ((pizza, 2), (soup, 1));
			// The page's save: the order to the kitchen
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
				Sale = order.CreateSale (true), KitchenDeltaSale = order.CreateDeltaSale (false), RestaurantOrder = order, Action = FinalizeAction.Kitchen | FinalizeAction.FiscalPrint
			});

			KdsTicket ticket = Assert.Single (KdsService.Load (new KdsSettings ()));
			Assert.Equal ("Table 1", ticket.LocationName);
			Assert.Equal (new [] { ("Pizza", 2.0), ("Soup", 1.0) }, ticket.Courses.SelectMany (c => c.Lines).Select (l => (l.ItemName, l.Quantity)).OrderBy (l => l.ItemName));
			Assert.Empty (Sale.GetAll (new Warehouse.Data.DataQuery (), Warehouse.Data.OperationType.Sale));

			// Read back as the board reads it, then paid
			RestaurantOrder stored = Assert.Single (RestaurantOrder.Get (table.Id));
			// 2 × 8 + 1 × 4 = 20.
			Assert.Equal (20, stored.Total);
			Sale sale = stored.CreateSale (false);
			// The payment covers the total exactly.
			sale.Payments.Add (new Payment { Quantity = 20, TypeId = 1 });
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
				Sale = sale, RestaurantOrder = stored, Action = FinalizeAction.Sale | FinalizeAction.SavePayment | FinalizeAction.Print | FinalizeAction.PrintBill
			});

			Assert.Equal (20, Sale.GetById (sale.Id).Total);
			// Once paid, the table has no order and the kitchen display holds no ticket.
			Assert.Empty (RestaurantOrder.Get (table.Id));
			Assert.Empty (KdsService.Load (new KdsSettings ()));
		}

		[Fact]
		public void ALineRemovedFromASavedOrderLeavesTheStoreAndALineAnotherWaiterAddedStays ()
		{
			RestaurantOrder order = NewOrder ((pizza, 1), (soup, 1));
			order.Commit ();
			RestaurantOrder stored = Assert.Single (RestaurantOrder.Get (table.Id));
			// The waiters' app adds a line to the same order meanwhile
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("INSERT INTO waiterorders (TableID, PartnerID, UserID, GoodID, Qtty, Price, Note, Date) VALUES (@t, 1, 1, @i, 3, 2, '', '2026-01-01 10:00:00')",
				new Warehouse.Data.DbParam ("t", table.Id), new Warehouse.Data.DbParam ("i", pizza.Id));

			// The soup is removed by its index in the stored order's Details.
			stored.RemoveDetail (stored.Details.FindIndex (d => d.ItemId == soup.Id));
			stored.Commit ();

			RestaurantOrder again = Assert.Single (RestaurantOrder.Get (table.Id));
			// Both the test's own pizza (1) and the inserted pizza (3) survive the Commit; only
			// the removed soup goes.
			Assert.Equal (new [] { 1.0, 3.0 }, again.Details.Where (d => d.ItemId == pizza.Id).Select (d => d.Quantity).OrderBy (q => q));
			Assert.DoesNotContain (again.Details, d => d.ItemId == soup.Id);
		}

		[Fact]
		public void AnOrderPaidIsASaleWhoseLinesKeepTheirNotesBesideTheSalesNote ()
		{
			RestaurantOrder order = NewOrder ((pizza, 1), (soup, 1));
			// Compose puts the modifiers in brackets ahead of the free note, which gives "[No
			// olives] well done" in the check at the end.
			order.Details [0].Note = RestaurantNote.Compose (new [] { "No olives" }, "well done");
			order.Commit ();
			RestaurantOrder stored = Assert.Single (RestaurantOrder.Get (table.Id));
			Sale sale = stored.CreateSale (false);
			sale.Note = "Table 1";
			// Pizza 8 + soup 4 = 12.
			sale.Payments.Add (new Payment { Quantity = 12, TypeId = 1 });
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Sale = sale, RestaurantOrder = stored, Action = FinalizeAction.Sale | FinalizeAction.SavePayment });

			Sale paid = Sale.GetById (sale.Id);
			Assert.Equal ("Table 1", paid.Note);
			// The soup had no note and reads back as an empty string.
			Assert.Equal (new [] { ("Pizza", "[No olives] well done"), ("Soup", string.Empty) }, paid.Details.Select (d => (d.ItemName, d.Note)).OrderBy (l => l.ItemName));
		}

		[Fact]
		public void AnotherWaitersSentOrderMergedOnPayingIsSavedIntoTheTablesOrderWithItsPrices ()
		{
			RestaurantOrder other = NewOrder ((soup, 1));
			// The other order belongs to a second user, so the board shows two groups for the same
			// table.
			other.UserId = new User { Code = "2", Name = "Bob" }.CommitChanges ().Id;
			other.Commit ();
			NewOrder ((pizza, 2)).Commit ();
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			EntityPicker page = null;
			Window window = null;
			Gui.Run (() => {
				page = new EntityPicker ();
				window = new Window { Child = page, DefaultWidth = 1280, DefaultHeight = 800 };
				window.Present ();
			});
			try {
				// The finish button's merge, answered Yes
				AxisGroup mine = Gui.Get (() => page.OrdersWidget.Children.First (g => (g.CustomData as RestaurantOrder)?.UserId == 1));
				RestaurantOrder order = (RestaurantOrder) mine.CustomData;
				bool merged = false;
				// Started without waiting because MergeIntoGroup asks its question in a dialog;
				// its bool result is captured for the wait below.
				Gui.Start (() => merged = (bool) typeof (EntityPicker).GetMethod ("MergeIntoGroup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (page, new object [] { mine, order }));
				Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
				Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Yes));
				Gui.WaitFor (() => merged);

				// Its caller saves the order only when it is dirty
				Assert.True (order.IsDirty);
				order.Commit ();
				RestaurantOrder stored = Assert.Single (RestaurantOrder.Get (table.Id));
				// Each line keeps its own item's price, 8 for the pizza and 4 for the soup.
				Assert.Equal (new [] { ("Pizza", 2.0, 8.0), ("Soup", 1.0, 4.0) }, stored.Details.Select (d => (d.ItemName, d.Quantity, d.PriceOut)).OrderBy (l => l.ItemName));
			} finally {
				// In finally, so a failing assertion still closes the page and destroys its
				// window.
				RestaurantPages.Close (page);
				Gui.Run (() => window?.Destroy ());
			}
		}

		[Fact]
		public void AReservationStartedIsTheTablesOrderWithItsPreOrderedLines ()
		{
			// Two hours ahead, which falls inside the window from now to now plus three hours that
			// Load uses below.
			Reservation reservation = new Reservation { LocationId = table.Id, PartnerId = 1, UserId = 1, DateTime = DateTime.Now.AddHours (2), Persons = 4, Description = "Birthday" };
			RestaurantOrderDetail line = reservation.AddNewDetail ();
			line.SetItem (soup);
			line.Quantity = 4;
			reservation.CommitChanges ();

			Reservation found = Assert.Single (Reservation.Load<Reservation> (new [] { table.Id }, DateTime.Now, DateTime.Now.AddHours (3)));
			Assert.Equal ((4.0, "Birthday"), (found.Persons, found.Description));
			found.LoadDetails ();
			// GetRestaurantOrder turns the reservation's pre-ordered lines into the table's order.
			RestaurantOrder order = found.GetRestaurantOrder ();
			order.Commit ();

			RestaurantOrderDetail ordered = Assert.Single (Assert.Single (RestaurantOrder.Get (table.Id)).Details);
			Assert.Equal ((soup.Id, 4.0), (ordered.ItemId, ordered.Quantity));
		}

		[Fact]
		public void AGuestsRequestOfAGroupsTableIsPendingUntilTheTablesOrderIsClosed ()
		{
			GuestRequestStore store = new GuestRequestStore ();
			// The same table gets two requests: an order with a note, then a call for the waiter.
			store.Create (table.Id, GuestRequestKind.Order, "phone-1", "No onions", new GuestOrderPayload { Lines = { new GuestOrderLine { ItemId = pizza.Id, ItemName = "Pizza", Quantity = 2 } } }.ToJson (), "Ana", DateTime.Now);
			store.Create (table.Id, GuestRequestKind.CallWaiter, "phone-1", string.Empty, string.Empty, "Ana", DateTime.Now);

			GuestRequestRow order = Assert.Single (store.Pending (new [] { table.GroupId }, GuestRequestKind.Order));
			Assert.Equal ("No onions", order.Note);
			Assert.Equal (2, GuestOrderPayload.FromJson (order.Payload).Lines.Single ().Quantity);
			// Without a kind filter, Pending counts both requests.
			Assert.Equal (2, store.Pending (new [] { table.GroupId }).Count);

			// The table still has its order: only the call is closed
			store.CloseForTable (table.Id, 1, string.Empty, true, DateTime.Now);
			Assert.Equal (GuestRequestKind.Order, Assert.Single (store.Pending (new [] { table.GroupId })).Kind);
			// Handle returns true for the pending order it updates; after that nothing is pending.
			Assert.True (store.Handle (order.Id, GuestRequestState.Handled, 1, string.Empty, DateTime.Now));
			Assert.Empty (store.Pending (new [] { table.GroupId }));
		}
	}
}
