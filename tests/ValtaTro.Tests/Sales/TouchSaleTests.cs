/*
 * Drives the touch sales page through a subclass that reaches its protected handlers and widgets.
 * The tests check the sale, price rules, the customer screen, combo items, partner choice, and
 * what a receipt printer emulator receives. A tap or click that opens a modal window is started on
 * the GUI thread without waiting, and the test polls for that window by name, title or heading
 * before acting in it. Tests that pay clear the payment validators first. The printer emulator is
 * a field of each test instance, and Dispose disconnects the devices before stopping it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DeviceEmulator;
using Warehouse.Business.Devices;
using App.ItemImages;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>A sale on 013's touch sales page, paid in cash through the payment window, saved in the open shift.</summary>
	public class TouchSaleTests : DatabaseTest
	{
		/// <summary>
		/// Started only by the cash sale test; its Port is passed into the printer settings, and
		/// Received holds the bytes it got.
		/// </summary>
		private readonly DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Raw, 0, "1234", "4321");

		/// <summary>
		/// Cast so the tests can add devices, save them and disconnect them.
		/// </summary>
		private static DeviceManager Manager => (DeviceManager) BusinessDomain.DeviceManager;
		/// <summary>The page as a tap on an item and on Pay reach it.</summary>
		private class TouchPage : SalesPage
		{
			public void Tap (Item item) => OnItemQuickSelect (item, System.EventArgs.Empty);

			public void Pay () => OnPaymentClick (btnFinishOperation, System.EventArgs.Empty);

			public Sale Sale => saleOperation;

			public Warehouse.Component.ListView.ListView Lines => grdLines;

			/// <summary>
			/// The plus button is found by name among the page's widgets and clicked the same way
			/// as the partner button.
			/// </summary>
			public void Plus () => Gui.Descendants (this).OfType<AxisButton> ().First (b => b.Name == "btnQttyPlus").Click (true);

			public void ChoosePartner () => btnPartner.Click (true);
		}

		[Fact]
		public void SaleOfTwoItemsIsPaidInCashAndSavedInTheOpenShift ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			// The e-payment checks the payment tests switched on (the program makes them once) are not this sale's.
			Warehouse.Presentation.PresentationDomain.PaymentValidators.Clear ();
			Item coffee = new Item { Name = "Coffee", PriceOut = 2.5, MUnit = "pcs", GroupId = 1 }.CommitChanges ();
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1, TotalOpen = 10 };
			shift.CommitChanges ();

			// The emulator must be listening before the printer settings point at its address and
			// port.
			printer.Start ();
			DeviceSettings receiptPrinter = new DeviceSettings { Name = "Receipts", Driver = "DeviceDrivers2.NetworkReceiptPrinter" };
			receiptPrinter.Parameters [ConnectParameters.NetworkAddress.ToString ()] = "127.0.0.1";
			receiptPrinter.Parameters [ConnectParameters.NetworkPort.ToString ()] = printer.Port.ToString ();
			Manager.Devices.Add (receiptPrinter);
			Manager.SaveDevices ();

			// Gui.Get creates the page on the GUI thread and hands it back to the test.
			TouchPage page = Gui.Get (() => new TouchPage ());
			Gui.Run (() => {
				page.Tap (coffee);
				page.Tap (coffee);
			});
			// Started, not run, because Pay opens the payment window and waits on it.
			Gui.Start (page.Pay);
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			// OK accepts the amount the window offers; the test then waits for the payment row to
			// be written before checking the database.
			Gui.Run (() => ((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			Gui.WaitFor (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM payments WHERE OperType = 2") > 0);

			// 2 coffees in the shift's operations and 5 in its cash payments, which is 2 × 2.50.
			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM operations WHERE OperType = 2 AND ShiftID = @shift", new DbParam ("shift", shift.Id)));
			Assert.Equal (5, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM payments WHERE OperType = 2 AND Mode = 1 AND ShiftID = @shift", new DbParam ("shift", shift.Id)));
			// The receipt reached the receipt printer: its line of two coffees
			Assert.True (SpinWait.SpinUntil (() => Encoding.ASCII.GetString (printer.Received).Contains ("2 x Coffee"), 5000));
		}

		[Fact]
		public void TheSelectedLineStaysSelectedForTheNextPlus ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			// Three items at 2 each, committed and kept in the order they are tapped.
			Item [] items = new [] { "Coffee", "Tea", "Water" }.Select (n => new Item { Name = n, PriceOut = 2, MUnit = "pcs", GroupId = 1 }.CommitChanges ()).ToArray ();

			TouchPage page = Gui.Get (() => new TouchPage ());
			Gui.Run (() => {
				foreach (Item item in items)
					page.Tap (item);
				page.Lines.Selection.Select (0);
				page.Plus ();
				page.Plus ();
				// An item tapped takes the selection to its line.
				page.Tap (items [1]);
				page.Plus ();
			});

			// Coffee is 1 plus two pluses = 3. Tea is 1, plus 1 from the second tap, plus the last
			// plus = 3, because that tap raised its line and took the selection. Water stays at 1.
			Assert.Equal (new double [] { 3, 3, 1 }, page.Sale.Details.Select (d => d.Quantity));
		}

		[Fact]
		public void PriceRuleAgreedToBeforePaymentDiscountsTheSale ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Warehouse.Presentation.PresentationDomain.PaymentValidators.Clear ();
			Item tea = new Item { Name = "Tea", PriceOut = 3, MUnit = "pcs", GroupId = 1 }.CommitChanges ();
			// The condition is the tea's Id and the action is a discount of 33.34 per cent.
			new PriceRule { Name = "Tea a third off", ConditionsData = "[{\"Type\":\"Item\",\"Values\":[" + tea.Id + "]}]", ActionsData = "[{\"Type\":\"Discount\",\"Values\":[33.34]}]" }.CommitChanges ();
			new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 }.CommitChanges ();

			TouchPage page = Gui.Get (() => new TouchPage ());
			Gui.Run (() => page.Tap (tea));
			Gui.Start (page.Pay);
			// The rule is asked about (the confirmation is on by default), ticked, and agreed to
			Gui.WaitFor (() => DialogBase.TopWindow?.Title == "Price rules");
			// The rule's check box is already ticked when the window opens.
			Gui.Run (() => Assert.Contains (Gui.Descendants (DialogBase.TopWindow).OfType<CheckButton> (), c => c.Label == "Tea a third off" && c.Active));
			Gui.Run (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().First (b => b.Label == "OK").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			Gui.Run (() => ((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			Gui.WaitFor (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM payments WHERE OperType = 2") > 0);

			// 3 less 33.34% is 1.9998; both the saved price and the paid amount are expected to be
			// 2.
			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT PriceOut FROM operations WHERE OperType = 2 AND GoodID = @tea", new DbParam ("tea", tea.Id)));
			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM payments WHERE OperType = 2"));
		}

		[Fact]
		public void PaymentCancelledTakesThePriceRulesDiscountBack ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Warehouse.Presentation.PresentationDomain.PaymentValidators.Clear ();
			// With confirmation off, Pay applies the rule without showing the Price rules window.
			BusinessDomain.AppConfiguration.ConfirmPriceRules = false;
			Item tea = new Item { Name = "Tea", PriceOut = 3, MUnit = "pcs", GroupId = 1 }.CommitChanges ();
			// The condition is location 1, so the rule holds for any sale there; the action is 50
			// per cent off.
			new PriceRule { Name = "Half price", ConditionsData = "[{\"Type\":\"Location\",\"Values\":[1]}]", ActionsData = "[{\"Type\":\"Discount\",\"Values\":[50]}]" }.CommitChanges ();
			new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 }.CommitChanges ();

			TouchPage page = Gui.Get (() => new TouchPage ());
			Gui.Run (() => page.Tap (tea));
			Gui.Start (page.Pay);
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			// The rule applied without asking: the payment window asks for half
			Assert.Equal (1.5, page.Sale.Details [0].PriceOut);
			// Cancel closes the payment window without recording a payment.
			Gui.Run (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().First (b => b.Label == "Cancel").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow?.Name != "dlgEditNewPayment");

			// After the cancel, the line is back at its price of 3 and has no applied rules.
			Assert.Equal (3, page.Sale.Details [0].PriceOut);
			Assert.Equal (PriceRule.AppliedActions.None, page.Sale.Details [0].AppliedPriceRules);
		}

		[Fact]
		public void CustomerScreenFollowsTheTouchSaleAndGivesTheChangeOfItsPayment ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Warehouse.Presentation.PresentationDomain.PaymentValidators.Clear ();
			Item tea = new Item { Name = "Tea", PriceOut = 3, MUnit = "pcs", GroupId = 1 }.CommitChanges ();
			new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 }.CommitChanges ();
			List<CustomerScreenState> shown = new List<CustomerScreenState> ();
			// Collects every state the screen is given, in order.
			EventHandler<CustomerScreenState> follow = (o, state) => shown.Add (state);
			// The handler is attached on the type, so it is removed in finally; otherwise it would
			// go on collecting during later tests.
			CustomerScreen.Changed += follow;
			try {
				TouchPage page = Gui.Get (() => new TouchPage ());
				Gui.Run (() => page.Tap (tea));
				// The tap alone updates the screen, and its latest state is the bill.
				CustomerScreenState bill = shown.Last ();
				Assert.Equal (CustomerScreenMode.Bill, bill.Mode);
				Assert.Equal ("Tea", Assert.Single (bill.Lines).Name);
				Assert.Equal (3, bill.Total);

				// Paid with 10: the change of 7 is shown, though the sale's payment is saved by then
				Gui.Start (page.Pay);
				Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
				Gui.Run (() => {
					((Entry) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "txtReceived")).Text = "10";
					((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ();
				});
				Gui.WaitFor (() => shown.Any (s => s.Mode == CustomerScreenMode.Message));
				// The first message state carries 10 received less 3, formatted as a sale price.
				Assert.Equal (Currency.ToString (7, PriceType.Sale), shown.First (s => s.Mode == CustomerScreenMode.Message).Message.Subtitle);
			} finally {
				CustomerScreen.Changed -= follow;
			}
		}

		[Fact]
		public void ComboItemTappedIsSoldWithTheOptionPickedInTheComboDialog ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Item menu = new Item { Name = "Burger menu", PriceOut = 8, GroupId = 1 }.CommitChanges ();
			// Exactly one side must be chosen: at least one and at most one.
			ComboGroup sides = new ComboGroup { Name = "Sides", MinSelect = 1, MaxSelect = 1 };
			foreach (string name in new [] { "Fries", "Onion rings" })
				sides.Options.Add (new ComboOption { Id = sides.Options.Count + 1, ItemId = new Item { Name = name, PriceOut = 2 }.CommitChanges ().Id, Extra = name == "Onion rings" ? 1.5 : 0 });
			ComboDefinition combo = new ComboDefinition { ItemId = menu.Id };
			combo.Groups.Add (sides);
			ComboDefinition.Cache.Set (combo);

			TouchPage page = Gui.Get (() => new TouchPage ());
			// Started, because the tap opens the combo window.
			Gui.Start (() => page.Tap (menu));
			AxisWindow dialog = null;
			// The window is found among the top-levels by its heading, the item's name; the
			// assignment inside the lambda keeps it for the next steps.
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault (w => w.Heading == "Burger menu")) != null);
			Gui.Run (() => {
				AxisToggleButton [] chips = Gui.Descendants (dialog).OfType<AxisToggleButton> ().ToArray ();
				// With MinSelect 1, the options button stays off until a chip is picked.
				Assert.False (dialog.OptionsButton.Sensitive);
				// chips[1] is Onion rings, the second option.
				chips [1].Click ();
				Assert.True (dialog.OptionsButton.Sensitive);
				dialog.OptionsButton.Click ();
			});
			Gui.WaitFor (() => page.Sale.Details.Count == 1);

			// 8 for the menu plus 1.5 extra makes 9.5, and the chosen option is written into the
			// line's note.
			Assert.Equal (9.5, page.Sale.Details [0].PriceOut);
			Assert.Contains ("Onion rings", page.Sale.Details [0].Note);
		}

		[Fact]
		public void PartnerLeftAloneByTheSearchIsTakenWithItsOwnDetails ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			new Partner { Name = "Alpha", Telephone = "111" }.CommitChanges ();
			Partner beta = new Partner { Name = "Beta", Telephone = "222" }.CommitChanges ();

			TouchPage page = Gui.Get (() => new TouchPage ());
			Gui.Start (page.ChoosePartner);
			AxisWindow picker = null;
			// The picker is the top-level window holding a button whose label starts with Alpha.
			Gui.WaitFor (() => (picker = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault (w => Gui.Descendants (w).OfType<AxisButton> ().Any (b => b.Label.StartsWith ("Alpha")))) != null);
			// Alpha tapped; then "Beta" typed in the search box (under the list, before the fields), which leaves only Beta, and Enter
			Gui.Run (() => {
				Gui.Descendants (picker).OfType<AxisButton> ().First (b => b.Label.StartsWith ("Alpha")).Click (true);
				Entry search = Gui.Descendants (picker).OfType<Entry> ().First ();
				search.Text = "Beta";
				// Setting Text raises no key release, so the entry's private key_release handler
				// is read through reflection and called with a made-up key event, which runs the
				// search as typing would.
				KeyReleaseEventHandler released = (KeyReleaseEventHandler) typeof (Widget).GetField ("key_release", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (search);
				released (search, new KeyReleaseEventArgs { Args = new object [] { new Gdk.EventKey ('a', 0, 0) } });
				// Activate does what Enter would.
				search.Activate ();
			});
			// Waits until the page's sale has taken Beta's Id.
			Gui.WaitFor (() => page.Sale.PartnerId == beta.Id);

			Assert.Equal ("Beta", page.Sale.PartnerName);
			// Picking Beta leaves its stored row with its own name and telephone.
			Assert.Equal ("Beta", Partner.GetById (beta.Id).Name);
			Assert.Equal ("222", Partner.GetById (beta.Id).Telephone);
		}

		/// <summary>
		/// Devices are disconnected before the emulator stops, and then the database test's own
		/// cleanup runs.
		/// </summary>
		public override void Dispose ()
		{
			Manager.DisconnectAll ();
			printer.Dispose ();
			base.Dispose ();
		}
	}
}
