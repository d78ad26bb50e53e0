/*
 * Drives the restaurant order page through its private handlers, which are reached by reflection.
 * The database is seeded with one table and six priced items. Each test stores an order with
 * Stored and opens the page with OpenPage, which logs in user 1, opens a shift and selects the
 * table's order. It then calls one handler on the GUI thread and checks the saved lines through
 * Lines or through the operations table. A handler that opens a modal dialog is started with
 * Gui.Start; the test waits for the dialog, answers it inside Gui.Run, and only then asserts.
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
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>018's page on a table's order: the trial's line limit, a percent discount, a new partner or waiter, VAT exemption, the table locked, the order cancelled, and paying with no order.</summary>
	public class RestaurantTrialAndActionsTests : DatabaseTest
	{
		private readonly Location table;
		private readonly Item [] items;
		/// <summary>
		/// Set inside Gui.Run by OpenPage, so a test that never opens the page leaves page and
		/// window null; hence the null-conditional on window in Dispose.
		/// </summary>
		private EntityPicker page;
		private Window window;

		public RestaurantTrialAndActionsTests ()
		{
			table = new Location { Code = "1~T1", Name = "Table 1" }.CommitChanges ();
			// Item indexes used by Stored and the tests: 0 is pizza at 8.0, 1 is soup at 4.0, and
			// so on down to 5, tea at 1.5, which is the item left out of the five-line order.
			items = new [] { ("P1", "Pizza", 8.0), ("S1", "Soup", 4.0), ("B1", "Beer", 3.0), ("C1", "Cola", 2.0), ("W1", "Water", 1.0), ("T1", "Tea", 1.5) }
				.Select (i => new Item { Code = i.Item1, Name = i.Item2, PriceOut = i.Item3 }.CommitChanges ()).ToArray ();
		}

		/// <summary>
		/// Commits one order at the table for partner 1 and user 1, with one unit of each item
		/// index given; Stored (0, 1) gives a pizza and a soup, 12 in all.
		/// </summary>
		private void Stored (params int [] lines)
		{
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			foreach (int i in lines) {
				RestaurantOrderDetail detail = order.AddNewDetail ();
				detail.SetItem (items [i]);
				detail.Quantity = 1;
				detail.LocationId = table.Id;
			}
			order.Commit ();
		}

		/// <summary>
		/// Flattens every order at the location into one tuple per line, sorted by item id so the
		/// expected arrays do not depend on the order the rows come back in.
		/// </summary>
		private static (long partner, long item, double price, double discount) [] Lines (long locationId) =>
			RestaurantOrder.Get (locationId).SelectMany (o => o.Details.Select (d => (o.PartnerId, d.ItemId, d.PriceOut, d.Discount))).OrderBy (l => l.ItemId).ToArray ();

		/// <summary>
		/// Finds the private instance handler whose parameter types match the runtime types of the
		/// arguments and invokes it on the page; every caller does this from inside Gui.Run or
		/// Gui.Start.
		/// </summary>
		private object Call (string method, params object [] args) =>
			typeof (EntityPicker).GetMethod (method, BindingFlags.NonPublic | BindingFlags.Instance, args.Select (a => a.GetType ()).ToArray ()).Invoke (page, args);

		/// <summary>The page in a window, as the main menu opens it, with the table's order chosen on the board.</summary>
		private void OpenPage ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			// Opened a minute in the past so it counts as open now; its DiscountLocationId of 1 is
			// the location the locking test expects to receive the moved items.
			new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 }.CommitChanges ();
			Gui.Run (() => {
				page = new EntityPicker ();
				window = new Window { Child = page, DefaultWidth = 1280, DefaultHeight = 800 };
				window.Present ();
				App.ItemImages.ShellState.CurrentItem = null;
				// Selects the table's order as a click on the board would, so that
				// OrdersWidget.Current holds it for the tests.
				Call ("SelectOrderGroup", table, EventArgs.Empty);
			});
		}

		public override void Dispose ()
		{
			// The page is closed through RestaurantPages before its window is destroyed on the GUI
			// thread and the database is released.
			RestaurantPages.Close (page);
			Gui.Run (() => window?.Destroy ());
			base.Dispose ();
		}

		[Fact]
		public void TheTrialRefusesASixthLineAndTheOrderKeepsFive ()
		{
			Stored (0, 1, 2, 3, 4);
			OpenPage ();

			// Started without waiting, because the refusal is shown as a message; one of the
			// answered messages must name the five-line limit.
			Gui.Start (() => Call ("AddScannedItem", items [5], EventArgs.Empty));
			Assert.Contains (Gui.AnswerMessages (3), m => m.Contains ("5 lines"));

			// Both the stored rows and the order the page holds still have five lines, so the
			// sixth line was dropped and not only hidden.
			Assert.Equal (5, Lines (table.Id).Length);
			Gui.Run (() => Assert.Equal (5, ((RestaurantOrder) page.OrdersWidget.Current ().CustomData).Details.Count));
		}

		[Fact]
		public void APercentDiscountLandsOnTheOrdersLinesAsSaved ()
		{
			Stored (0, 1);
			OpenPage ();
			bool done = false;
			Gui.Start (() => {
				// The discount dialog keeps this call waiting, so done turns true only after the
				// dialog has been confirmed.
				Call ("ApplyOrderDiscount", page, EventArgs.Empty);
				done = true;
			});
			AxisWindow dialog = null;
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault ()) != null);
			Gui.Run (() => {
				// Ticking the dialog's first check box and entering 10 gives the ten percent
				// discount that this test expects.
				Gui.Descendants (dialog).OfType<CheckButton> ().First ().Active = true;
				Gui.Descendants (dialog).OfType<Entry> ().First ().Text = "10";
				dialog.OptionsButton.Click (true);
			});
			Gui.WaitFor (() => done);
			// The order is saved before checking, since Lines reads the stored rows.
			Gui.Run (() => Call ("OnSaveOrderClicked", page, EventArgs.Empty));

			// Ten percent off turns 8.0 into 7.2 and 4.0 into 3.6, and each line keeps a discount
			// of 10.
			Assert.Equal (new [] { (1L, items [0].Id, 7.2, 10.0), (1L, items [1].Id, 3.6, 10.0) }, Lines (table.Id));
		}

		[Fact]
		public void AnOrderGivenToAnotherPartnerLeavesNoLinesUnderTheFirst ()
		{
			Stored (0, 1);
			Partner maria = new Partner { Name = "Maria" }.CommitChanges ();
			OpenPage ();
			// Runs synchronously with the current order object and the new partner; no dialog is
			// involved.
			Gui.Run (() => Call ("ChangeOrderPartner", page.OrdersWidget.Current ().CustomData, maria));

			// Every line now carries the new partner's id at full price, so no line is left under
			// partner 1.
			Assert.Equal (new [] { (maria.Id, items [0].Id, 8.0, 0.0), (maria.Id, items [1].Id, 4.0, 0.0) }, Lines (table.Id));
		}

		[Fact]
		public void TheWaiterChosenFromThePartnerButtonsMenuTakesTheOrder ()
		{
			Stored (0, 1);
			User ana = new User { Code = "2", Name = "Ana" }.CommitChanges ();
			OpenPage ();
			// Opens the waiter picker; the button clicked is the one whose data is the new user,
			// matched by reference or by id.
			Gui.Start (() => Call ("OnGuestDeskRefresh", page, EventArgs.Empty));
			AxisWindow picker = null;
			Gui.WaitFor (() => (picker = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault ()) != null);
			Gui.Run (() => Gui.Descendants (picker).OfType<AxisButton> ().First (b => b.CustomData == (object) ana || (b.CustomData as User)?.Id == ana.Id).Click (true));
			// Waits until a stored order carries the new user, then checks that every order does
			// and that both lines remain.
			Gui.WaitFor (() => RestaurantOrder.Get (table.Id).Any (o => o.UserId == ana.Id));

			Assert.All (RestaurantOrder.Get (table.Id), o => Assert.Equal (ana.Id, o.UserId));
			Assert.Equal (2, Lines (table.Id).Length);
		}

		[Fact]
		public void VatExemptionAskedAndAnsweredYesExemptsTheOrder ()
		{
			Stored (0, 1);
			OpenPage ();
			Gui.Start (() => Call ("ToggleVatExempt", page, EventArgs.Empty));
			// The exemption question is a plain Dialog, answered by clicking its Yes button.
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().First (b => b.Label == "Yes").Click ());

			Gui.WaitFor (() => ((RestaurantOrder) page.OrdersWidget.Current ().CustomData).IsVATExempt);
		}

		[Fact]
		public void LockingTheTableMovesItsItemsToTheDiscountLocation ()
		{
			Stored (0, 1);
			OpenPage ();
			Gui.Start (() => Call ("OnDiscountClicked", page, EventArgs.Empty));
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			// Each of the two lines should give one location-move operation, so the count of 2 is
			// awaited before the sum is taken.
			Gui.WaitFor (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM operations WHERE OperType = @type", new DbParam ("type", (int) OperationType.InvLocMov)) == 2);

			// Quantity times price over the moves is 8 + 4 = 12: the two lines at one unit each.
			Assert.Equal (12, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty * PriceOut) FROM operations WHERE OperType = @type", new DbParam ("type", (int) OperationType.InvLocMov)));
		}

		[Fact]
		public void ACancelledOrderLeavesTheTable ()
		{
			Stored (0, 1);
			OpenPage ();
			Gui.Start (() => Call ("OnCancelOrderClicked", page, EventArgs.Empty));
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			// Yes confirms the cancellation; the test then waits until no order remains at the
			// table.
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Yes));
			Gui.WaitFor (() => !RestaurantOrder.Get (table.Id).Any ());

			Assert.Empty (Lines (table.Id));
		}

		[Fact]
		public void PayingWithNoOrderOnTheBoardMakesNoSale ()
		{
			// Stored is not called, so the board holds no order when payment is tried.
			OpenPage ();
			// A cash button like the payment buttons, carrying the first payment type's id as its
			// data.
			AxisButton cash = Gui.Get (() => new AxisButton ("Cash") { CustomData = PaymentType.GetAll ().First ().Id });
			// Looked up by name alone, with no parameter list, and invoked with the button as
			// sender.
			Gui.Run (() => typeof (EntityPicker).GetMethod ("HandleFinishOrder", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (page, new object [] { cash, EventArgs.Empty }));

			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM operations WHERE OperType = @type", new DbParam ("type", (int) OperationType.Sale)));
		}
	}
}
