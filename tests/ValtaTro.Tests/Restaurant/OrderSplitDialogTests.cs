/*
 * Exercises OrderSplitDialog's moving of lines between tables without the page around it. The
 * nested Dialog sets the left order, an empty right order, the stored target order and the target
 * table the way LoadOrder does, then fills its rows through the non-public LoadRows. Stored
 * commits an order and reads it back with its details, so the dialog works on stored lines. Lines
 * returns a table's stored (item, quantity) pairs sorted by item id, so comparisons do not depend
 * on row order. The tests split one unit, merge everything into an occupied table, and move
 * everything to a free table while keeping the kitchen's state.
 */
using System;
using System.Linq;
using System.Reflection;
using Restaurant;
using ValtaTro.Tests.Presentation;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Xunit;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>018's split/merge dialog: lines moved with its arrows and confirmed land in the target table's order.</summary>
	public class OrderSplitDialogTests : DatabaseTest
	{
		private readonly Location table1;
		private readonly Location table2;
		private readonly Item pizza;
		private readonly Item soup;

		public OrderSplitDialogTests ()
		{
			table1 = new Location { Code = "1~T1", Name = "Table 1" }.CommitChanges ();
			table2 = new Location { Code = "1~T2", Name = "Table 2" }.CommitChanges ();
			pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 8 }.CommitChanges ();
			soup = new Item { Code = "S1", Name = "Soup", PriceOut = 4 }.CommitChanges ();
		}

		/// <summary>The dialog as LoadOrder leaves it (the board's current order and the target chosen), its buttons at hand.</summary>
		private class Dialog : OrderSplitDialog
		{
			/// <summary>
			/// Configured runs as the base constructor's argument, so AppConfig is set before the
			/// dialog builds; it also passes null as the validator list.
			/// </summary>
			public Dialog () : base (Configured ()) { }

			/// <summary>What the page sets before it builds the dialog.</summary>
			private static System.Collections.Generic.List<App.ItemImages.ISplitOrderValidator> Configured ()
			{
				App.ItemImages.ShellState.AppConfig = Warehouse.Business.BusinessDomain.AppConfiguration;
				return null;
			}

			public void Open (RestaurantOrder left, Location to, RestaurantOrder storedTarget)
			{
				LeftOrder = left;
				RightOrder = new RestaurantOrder ();
				// A null storedTarget stands for a free target table; a stored order makes the
				// move a merge into that order.
				OriginalRightOrder = storedTarget;
				RightLocation = to;
				// The target's partner and user are taken from the left order.
				RightPartner = Partner.Cache.GetById (left.PartnerId);
				RightUser = User.Cache.GetById (left.UserId);
				typeof (OrderSplitDialog).GetMethod ("LoadRows", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (this, null);
			}

			public void MoveOne (int row)
			{
				// The row is selected before btnAddOneQtty is pressed, so a single unit of that
				// line moves.
				leftGrid.Selection.Select (row);
				btnAddOneQtty.Click (true);
			}

			/// <summary>
			/// btnMerge moves every line of the left order.
			/// </summary>
			public void MoveAll () => btnMerge.Click (true);

			public void Confirm () => window.OptionsButton.Click (true);
		}

		private RestaurantOrder Stored (Location table, params (Item item, double quantity) [] lines)
		{
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			foreach ((Item item, double quantity) in lines) {
				RestaurantOrderDetail detail = order.AddNewDetail ();
				detail.SetItem (item);
				detail.Quantity = quantity;
				detail.LocationId = table.Id;
			}
			order.Commit ();
			// The order is read back after Commit, so the returned lines are the stored ones.
			RestaurantOrder read = Assert.Single (RestaurantOrder.Get (table.Id));
			read.LoadDetails ();
			return read;
		}

		private static (long, double) [] Lines (Location table) =>
			RestaurantOrder.Get (table.Id).SelectMany (o => o.Details).Select (d => (d.ItemId, d.Quantity)).OrderBy (l => l.ItemId).ToArray ();

		[Fact]
		public void OnePizzaSplitToAnotherTableLeavesTheRestWhereItWas ()
		{
			RestaurantOrder order = Stored (table1, (pizza, 2), (soup, 1));
			// The index within Details serves as the grid row, because LoadRows lists the lines in
			// that order.
			int pizzaRow = order.Details.FindIndex (d => d.ItemId == pizza.Id);
			Gui.Run (() => {
				Dialog dialog = new Dialog ();
				dialog.Open (order, table2, null);
				dialog.MoveOne (pizzaRow);
				dialog.Confirm ();
			});

			// Pizza 2 − 1 moved = 1 stays on table 1 with its soup, and table 2 gets the single
			// pizza moved.
			Assert.Equal (new [] { ((long) pizza.Id, 1.0), ((long) soup.Id, 1.0) }, Lines (table1));
			Assert.Equal (new [] { ((long) pizza.Id, 1.0) }, Lines (table2));
		}

		[Fact]
		public void AnOrderMergedIntoAnotherTablesOrderJoinsItAndItsTableFrees ()
		{
			RestaurantOrder order = Stored (table1, (pizza, 2));
			RestaurantOrder other = Stored (table2, (soup, 1));
			Gui.Run (() => {
				Dialog dialog = new Dialog ();
				dialog.Open (order, table2, other);
				dialog.MoveAll ();
				dialog.Confirm ();
			});

			// Merged in full, table 1 keeps no order.
			Assert.Empty (RestaurantOrder.Get (table1.Id));
			Assert.Equal (new [] { ((long) pizza.Id, 2.0), ((long) soup.Id, 1.0) }, Lines (table2));
		}

		[Fact]
		public void AnOrderMovedToAFreeTableKeepsWhatTheKitchenPreparedAndWhenItWasSent ()
		{
			Stored (table1, (pizza, 2), (soup, 1));
			// Every stored line gets the fixed time that the last assertions expect as the
			// course's StartedAt.
			Warehouse.Business.BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE waiterorders SET Date = '2026-01-01 10:00:00'");
			KdsLine sent = KdsService.Load (new KdsSettings ()).Single ().Courses.Single ().Lines.Single (l => l.ItemName == "Pizza");
			// The pizza is marked prepared on the kitchen display before the move.
			KdsService.Mark (KdsService.TableOrder, new System.Collections.Generic.List<long> { sent.DetailId }, true);
			RestaurantOrder order = Assert.Single (RestaurantOrder.Get (table1.Id));
			Gui.Run (() => {
				Dialog dialog = new Dialog ();
				dialog.Open (order, table2, null);
				dialog.MoveAll ();
				dialog.Confirm ();
			});

			// ShowPrepared is set, so the prepared pizza is still listed.
			KdsTicket ticket = Assert.Single (KdsService.Load (new KdsSettings { ShowPrepared = true }));
			Assert.Equal ("Table 2", ticket.LocationName);
			KdsCourse course = Assert.Single (ticket.Courses);
			Assert.Equal (new DateTime (2026, 1, 1, 10, 0, 0), course.StartedAt);
			// Each line keeps its own prepared flag after the move: pizza true, soup false.
			Assert.Equal (new [] { ("Pizza", true), ("Soup", false) }, course.Lines.Select (l => (l.ItemName, l.Prepared)).OrderBy (l => l.ItemName));
		}
	}
}
