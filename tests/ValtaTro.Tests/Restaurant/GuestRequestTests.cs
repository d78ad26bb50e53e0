/*
 * Checks how a guest's online order request moves through the restaurant page's guest desk, from
 * the database to the screen and back. FileOrder writes a pending request for the table, and
 * OpenPage logs in user 1 and refreshes the desk so its banner shows that request. FileOrder must
 * therefore run before OpenPage. OpenSheet clicks the banner and waits for the "online-orders"
 * window, where the tests dispatch or reject the request. State and PairCode read the database
 * directly, so each outcome is checked apart from the UI. Dispose closes the page before it
 * destroys the window.
 */
using System;
using System.Linq;
using System.Reflection;
using Gtk;
using Restaurant;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant.Guest;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>018's guests' requests: a guest's order in the page's banner, dispatched from its sheet or rejected with a reason.</summary>
	public class GuestRequestTests : DatabaseTest
	{
		/// <summary>
		/// Created for each test in the constructor: its Id keys the requests, orders and pair-code
		/// lookups, and its GroupId scopes Pending.
		/// </summary>
		private readonly Location table;
		private readonly Item soup;
		/// <summary>
		/// Set only by OpenPage, which is why Dispose reaches window through ?. for a test that
		/// never showed the page.
		/// </summary>
		private Window window;
		private EntityPicker page;

		public GuestRequestTests ()
		{
			table = new Location { Code = "1~T1", Name = "Table 1" }.CommitChanges ();
			soup = new Item { Code = "S1", Name = "Soup", PriceOut = 4 }.CommitChanges ();
		}

		/// <summary>The touch dialog shown under the name (the sheet, the reason's dialog), or null.</summary>
		private static Window Shown (string name) => Gui.Toplevels ().FirstOrDefault (w => w.Name == name);

		/// <summary>
		/// First throws when no descendant of type T has the name, so a renamed widget fails the
		/// test here instead of clicking nothing.
		/// </summary>
		private static T Find<T> (Window dialog, string name) where T : Widget =>
			Gui.Descendants (dialog).OfType<T> ().First (w => w.Name == name);

		/// <summary>A guest's order of the table, filed as the guests' requests are.</summary>
		private long FileOrder (double quantity)
		{
			GuestOrderPayload payload = new GuestOrderPayload { Lines = { new GuestOrderLine { ItemId = soup.Id, ItemName = soup.Name, Quantity = quantity } } };
			// Create returns the new request's id, which State reads back; the payload travels as
			// the JSON text that ToJson produces.
			return new GuestRequestStore ().Create (table.Id, GuestRequestKind.Order, "phone-1", string.Empty, payload.ToJson (), "Ana", BusinessDomain.Now);
		}

		/// <summary>The restaurant page on the screen with its banner read.</summary>
		private void OpenPage ()
		{
			// User 1 is logged in before the page is built.
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			page = Gui.Get (() => new EntityPicker ());
			Gui.Run (() => {
				window = new Window { Child = page, DefaultWidth = 1280, DefaultHeight = 800 };
				window.Present ();
				// Refresh runs right after the window is presented, so the banner reflects the
				// request filed before the page opened; the assert proves a pending request makes
				// it visible.
				page.GuestDesk.Refresh ();
				Assert.True (page.GuestDesk.Banner.Visible);
			});
		}

		/// <summary>The page, and the sheet its banner opens.</summary>
		private Window OpenSheet ()
		{
			OpenPage ();
			// Started without waiting for completion because the click opens the sheet; WaitFor
			// then polls until the "online-orders" toplevel exists.
			Gui.Start (() => ((Button) page.GuestDesk.Banner).Click ());
			Gui.WaitFor (() => Shown ("online-orders") != null);
			return Gui.Get (() => Shown ("online-orders"));
		}

		/// <summary>The table's pair code and when it was made.</summary>
		private string PairCode () =>
			BusinessDomain.DataAccessProvider.ExecuteScalar<string> ("SELECT PairCode || ' ' || ChangedAt FROM guesttables WHERE LocationID = @table", new DbParam ("table", table.Id));

		/// <summary>
		/// The stored State column is read as a long and cast to the enum, so the enum's values
		/// must match the stored integers.
		/// </summary>
		private static GuestRequestState State (long id) =>
			(GuestRequestState) BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT State FROM guestrequests WHERE ID = @id", new DbParam ("id", id));

		public override void Dispose ()
		{
			// The page is closed first, then its window is destroyed, and the base teardown runs
			// last.
			RestaurantPages.Close (page);
			Gui.Run (() => window?.Destroy ());
			base.Dispose ();
		}

		[Fact]
		public void AGuestsOrderDispatchedToTheKitchenIsTheTablesOrderAndNoLongerPending ()
		{
			// Quantity 2, so the dispatched line cannot be mistaken for a default quantity of 1.
			long request = FileOrder (2);
			Window sheet = OpenSheet ();

			Gui.Run (() => Find<Button> (sheet, "request-dispatch").Click ());
			// Dispatching closes the sheet, so its disappearance marks the end of the handler's
			// work.
			Gui.WaitFor (() => Shown ("online-orders") == null);

			Assert.Equal (GuestRequestState.Handled, State (request));
			// Pending without a kind filter returns every open request of the group, so an empty
			// result means nothing of any kind is left.
			Assert.Empty (new GuestRequestStore ().Pending (new [] { table.GroupId }));
			RestaurantOrder order = Assert.Single (RestaurantOrder.Get (table.Id));
			order.LoadDetails ();
			RestaurantOrderDetail line = Assert.Single (order.Details);
			Assert.Equal ((soup.Id, 2.0), (line.ItemId, line.Quantity));
			// The banner hides once the table's only request has been handled.
			Gui.Run (() => Assert.False (page.GuestDesk.Banner.Visible));
		}

		[Fact]
		public void AGuestsOrderRejectedKeepsItsReasonAndEntersNothing ()
		{
			long request = FileOrder (1);
			Window sheet = OpenSheet ();

			// Started without waiting because Reject opens the reason dialog, also named
			// "request-reject", which the test fills in next.
			Gui.Start (() => Find<Button> (sheet, "request-reject").Click ());
			Gui.WaitFor (() => Shown ("request-reject") != null);
			Gui.Run (() => {
				Window reason = Shown ("request-reject");
				// Single asserts that the reason dialog has exactly one text entry.
				Gui.Descendants (reason).OfType<Entry> ().Single ().Text = "Out of soup";
				((Warehouse.AxisWidgets.AxisWindow) reason).OptionsButton.Click (true);
			});
			// The wait is on the stored state because the sheet stays open after a rejection.
			Gui.WaitFor (() => State (request) != GuestRequestState.Pending);

			Assert.Equal (GuestRequestState.Rejected, State (request));
			Assert.Equal ("Out of soup", BusinessDomain.DataAccessProvider.ExecuteScalar<string> ("SELECT Reason FROM guestrequests WHERE ID = @id", new DbParam ("id", request)));
			// A rejected order enters nothing into the table's orders.
			Assert.Empty (RestaurantOrder.Get (table.Id));
			// The still-open sheet is hidden here so no toplevel is left behind for the next test.
			Gui.Run (() => ((Warehouse.AxisWidgets.AxisWindow) Shown ("online-orders")).HideButton.Click (true));
			Gui.WaitFor (() => Shown ("online-orders") == null);
		}

		[Fact]
		public void AGuestsOrderStillPendingClosesWhenTheTablesOrderIsPaidAndTheTableGetsANewPairCode ()
		{
			// The table's order is stored first, so there is something to pay.
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			RestaurantOrderDetail detail = order.AddNewDetail ();
			detail.SetItem (soup);
			detail.Quantity = 1;
			order.Commit ();
			long request = FileOrder (1);
			GuestTables.EnsurePairCode (table.Id, BusinessDomain.Now);
			// PairCode joins the code with ChangedAt, so the comparison at the end catches a
			// renewal even if the new code's text happened to repeat.
			string code = PairCode ();
			OpenPage ();

			// Paid as the page pays it: once the sale is saved, the table's requests are closed (OnSaleCompleted).
			RestaurantOrder stored = Assert.Single (RestaurantOrder.Get (table.Id));
			// OnSaleCommitted is given CloseTable as the page wires it, so both the closing of the
			// request and the renewal of the pair code run through that callback.
			Gui.Run (() => BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
				Sale = stored.CreateSale (false), RestaurantOrder = stored, Action = FinalizeAction.Sale | FinalizeAction.SavePayment,
				OnSaleCommitted = () => page.GuestDesk.CloseTable (table.Id)
			}));

			Assert.Equal (GuestRequestState.Handled, State (request));
			Assert.NotEqual (code, PairCode ());
		}
	}
}
