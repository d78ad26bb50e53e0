/*
 * Drives the restaurant page's order entry by invoking its non-public event handlers through
 * reflection, with the kitchen printer emulated on the network. The constructor starts a raw-mode
 * DeviceEmulatorHost and registers an Ethernet printer on its port, so whatever the driver sends
 * for a saved order lands in kitchen.Received. A typical test selects the table with
 * SelectOrderGroup, adds items, edits a line in its dialog and saves with OnSaveOrderClicked. It
 * then checks the waiterorders table, the kitchen display's KdsService view and the emulator's
 * bytes. Every page built through Page is recorded so Dispose can close it before the devices
 * disconnect and the emulator stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DeviceEmulator;
using Gtk;
using Restaurant;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Component;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Restaurant
{
	/// <summary>018's page: items tapped for a table, a line's dialog (modifier and note), then Save to the kitchen; an item long-pressed; a table paid; a row tapped in the split dialog.</summary>
	public class OrderLineDialogTests : DatabaseTest
	{
		/// <summary>
		/// Started in the constructor and disposed in Dispose only after DisconnectAll; its
		/// Received bytes are the printer driver's output.
		/// </summary>
		private readonly DeviceEmulatorHost kitchen = new DeviceEmulatorHost (EmulatorMode.Raw, 0, "1234", "4321");
		private readonly Location table;
		private readonly ItemsGroup mains;

		/// <summary>
		/// Cast to the concrete DeviceManager for Devices, SaveDevices and DisconnectAll.
		/// </summary>
		private static DeviceManager Manager => (DeviceManager) BusinessDomain.DeviceManager;

		public OrderLineDialogTests ()
		{
			// Logged in before any page is built in the tests.
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			// As the new order button leaves the page: no item picked before the table
			App.ItemImages.ShellState.CurrentItem = null;
			table = new Location { Code = "1~T1", Name = "Table 1" }.CommitChanges ();
			mains = new ItemsGroup { Code = "001", Name = "Mains" }.CommitChanges ();
			kitchen.Start ();
			DeviceSettings printer = new DeviceSettings { Name = "Kitchen", Driver = "DeviceDrivers.EthernetDriver" };
			// Loopback address plus the emulator's port: the printer's output goes only to the
			// emulator started just above.
			printer.Parameters [ConnectParameters.NetworkAddress.ToString ()] = "127.0.0.1";
			printer.Parameters [ConnectParameters.NetworkPort.ToString ()] = kitchen.Port.ToString ();
			Manager.Devices.Add (printer);
			// Saved after being added, so the printer is part of the stored device list before any
			// order is sent.
			Manager.SaveDevices ();
		}

		/// <summary>
		/// Every page a test built; Dispose closes each one so its timers and scanner handling
		/// stop.
		/// </summary>
		private readonly List<EntityPicker> pages = new List<EntityPicker> ();

		private EntityPicker Page ()
		{
			EntityPicker page = Gui.Get (() => new EntityPicker ());
			pages.Add (page);
			return page;
		}

		/// <summary>
		/// Looks up a non-public instance handler by name and passes the sender with
		/// EventArgs.Empty, so it only fits two-parameter handlers; a renamed handler gives a null
		/// MethodInfo and the call throws.
		/// </summary>
		private static void Call (EntityPicker page, string handler, object sender) =>
			typeof (EntityPicker).GetMethod (handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke (page, new [] { sender, EventArgs.Empty });

		/// <summary>
		/// Searches the OrderDetailRow children of the Box inside the current order group; Single
		/// fails if two lines share the item name.
		/// </summary>
		private static OrderDetailRow Row (EntityPicker page, string itemName) =>
			((Box) page.OrdersWidget.Current ().Child).ChildWidgets ().OfType<OrderDetailRow> ().Single (r => r.Detail.ItemName == itemName);

		/// <summary>
		/// Counts the rows of waiterorders, where saved order lines are stored.
		/// </summary>
		private static long Stored () => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM waiterorders");

		[Fact]
		public void LinesTappedWaitForSaveWhichSendsThemWithTheModifierAndNoteOfTheLinesDialog ()
		{
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 8, GroupId = mains.Id }.CommitChanges ();
			Item soup = new Item { Code = "S1", Name = "Soup", PriceOut = 4, GroupId = mains.Id }.CommitChanges ();
			EntityPicker page = Page ();
			Gui.Run (() => {
				// The table is selected first so the scanned items go to its order.
				Call (page, "SelectOrderGroup", table);
				Call (page, "AddScannedItem", pizza);
				Call (page, "AddScannedItem", soup);
			});
			// Tapped lines stay on the card, unsent, until Save
			Assert.Equal (0, Stored ());

			// Started without waiting because tapping a row opens the line's dialog, which is
			// found by its heading, the item's name.
			Gui.Start (() => Call (page, "OnOrdersSelectionGuarded", Row (page, "Pizza")));
			AxisWindow dialog = null;
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault (w => w.Heading == "Pizza")) != null);
			Gui.Run (() => {
				Entry [] entries = Gui.Descendants (dialog).OfType<Entry> ().ToArray ();
				// The modifier editor's entry, then the line's note
				entries [0].Text = "No onion";
				entries [1].Text = "cut in 4";
				dialog.OptionsButton.Click ();
			});
			// With the dialog closed the count is still 0: the dialog only edits the unsaved line.
			Gui.WaitFor (() => !dialog.Visible);
			Assert.Equal (0, Stored ());

			// Save stores both tapped lines, hence the count of 2 below.
			Gui.Run (() => Call (page, "OnSaveOrderClicked", null));

			RestaurantOrderDetail line = Assert.Single (RestaurantOrder.Get (table.Id)).Details.Single (d => d.ItemId == pizza.Id);
			// The modifier and the free note both end up in the line's Note.
			Assert.Contains ("No onion", line.Note);
			Assert.Contains ("cut in 4", line.Note);
			Assert.Equal (2, Stored ());
			// KdsService.Load reads the same stored lines the kitchen display shows, so the note
			// has to be there too.
			KdsLine ticket = Assert.Single (KdsService.Load (new KdsSettings ())).Courses.SelectMany (c => c.Lines).Single (l => l.ItemName == "Pizza");
			Assert.Contains ("cut in 4", ticket.Note);
			// The printer is written to asynchronously, so SpinUntil polls Received for up to 5000
			// ms before the text is checked.
			Assert.True (SpinWait.SpinUntil (() => Encoding.UTF8.GetString (kitchen.Received).Contains ("cut in 4"), 5000));
			Assert.Contains ("1 x Soup", Encoding.UTF8.GetString (kitchen.Received));
		}

		[Fact]
		public void AnItemLongPressedGoesToTheTableInTheQuantityTypedInItsDialog ()
		{
			Item soup = new Item { Code = "S1", Name = "Soup", PriceOut = 4, GroupId = mains.Id }.CommitChanges ();
			EntityPicker page = Page ();
			Gui.Run (() => Call (page, "SelectOrderGroup", table));

			// Started without waiting because the long press opens the item's quantity dialog.
			Gui.Start (() => Call (page, "AddItemWithDialog", soup));
			AxisWindow dialog = null;
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault (w => w.Heading == "Soup")) != null);
			Gui.Run (() => {
				AxisNumPad pad = Gui.Descendants (dialog).OfType<AxisNumPad> ().Single ();
				// The numpad button whose CustomData reads "2" is pressed, so the dialog's
				// quantity becomes 2.
				Gui.Descendants (pad).OfType<AxisButton> ().First (b => "2".Equals (b.CustomData?.ToString ())).Click ();
				dialog.OptionsButton.Click ();
			});
			Gui.WaitFor (() => !dialog.Visible);
			Gui.Run (() => Call (page, "OnSaveOrderClicked", null));

			Assert.Equal (2, Assert.Single (Assert.Single (RestaurantOrder.Get (table.Id)).Details).Quantity);
		}

		[Fact]
		public void ALineOfAnItemOfTheDefaultGroupTakesItsNoteInTheLinesDialog ()
		{
			// The default group's items have no modifiers; their line's dialog still opens with the note
			Item beer = new Item { Code = "B1", Name = "Beer", PriceOut = 3, GroupId = 1 }.CommitChanges ();
			EntityPicker page = Page ();
			Gui.Run (() => {
				Call (page, "SelectOrderGroup", table);
				Call (page, "AddScannedItem", beer);
			});

			Gui.Start (() => Call (page, "OnOrdersSelectionGuarded", Row (page, "Beer")));
			AxisWindow dialog = null;
			Gui.WaitFor (() => (dialog = Gui.Toplevels ().OfType<AxisWindow> ().FirstOrDefault (w => w.Heading == "Beer")) != null);
			Gui.Run (() => {
				// With no modifier editor, the first entry is the note itself.
				Gui.Descendants (dialog).OfType<Entry> ().First ().Text = "cold glass";
				dialog.OptionsButton.Click ();
			});
			Gui.WaitFor (() => !dialog.Visible);
			Gui.Run (() => Call (page, "OnSaveOrderClicked", null));

			Assert.Contains ("cold glass", Assert.Single (Assert.Single (RestaurantOrder.Get (table.Id)).Details).Note);
		}

		[Fact]
		public void ATablePaidInCashLeavesTheBoardAndAnotherTablesOrderStaysOnIt ()
		{
			Item soup = new Item { Code = "S1", Name = "Soup", PriceOut = 4, GroupId = mains.Id }.CommitChanges ();
			Location table2 = new Location { Code = "1~T2", Name = "Table 2" }.CommitChanges ();
			foreach (Location at in new [] { table, table2 }) {
				RestaurantOrder order = new RestaurantOrder { LocationId = at.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
				RestaurantOrderDetail line = order.AddNewDetail ();
				line.SetItem (soup);
				line.Quantity = 1;
				line.LocationId = at.Id;
				order.Commit ();
			}
			// The shift opens one minute before BusinessDomain.Now, so it is already open when the
			// payment is made.
			new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 }.CommitChanges ();
			EntityPicker page = Page ();
			Gui.Run (() => Call (page, "SelectOrderGroup", table));

			// A stand-alone button plays the pressed cash button; its CustomData is the first
			// payment type's id, and it is passed to HandleFinishOrder as the sender.
			AxisButton cash = Gui.Get (() => new AxisButton ("Cash") { CustomData = PaymentType.GetAll ().First ().Id });
			Gui.Start (() => Call (page, "HandleFinishOrder", cash));
			// The payment dialog is found by its name, then its OK button is pressed.
			Gui.WaitFor (() => Warehouse.Presentation.Dialogs.DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			Gui.Run (() => ((Button) Gui.Descendants (Warehouse.Presentation.Dialogs.DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			// The wait is on the stored orders because the payment completes after the dialog
			// closes.
			Gui.WaitFor (() => RestaurantOrder.Get (table.Id).Count == 0);

			Assert.Single (RestaurantOrder.Get (table2.Id));
			// The board keeps exactly one group, the one holding table 2's order.
			Assert.Equal (new [] { table2.Id }, Gui.Get (() => page.OrdersWidget.Children.Select (g => ((RestaurantOrder) g.CustomData).LocationId).ToArray ()));
		}

		/// <summary>018's split dialog, shown with a table's order on its left.</summary>
		private class SplitDialog : OrderSplitDialog
		{
			public SplitDialog () : base (null) { }

			/// <summary>
			/// The left grid sits two levels under the ScrolledWindow whose vertical adjustment the
			/// test reads.
			/// </summary>
			public ScrolledWindow LeftScroll => (ScrolledWindow) leftGrid.Parent.Parent;

			public void Show (RestaurantOrder left)
			{
				LeftOrder = left;
				RightOrder = new RestaurantOrder ();
				// LoadRows is non-public, so it is invoked through reflection to fill the rows
				// from LeftOrder before the window is shown.
				typeof (OrderSplitDialog).GetMethod ("LoadRows", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (this, null);
				ShowWindow ();
			}

			/// <summary>A row tapped: the list takes the focus.</summary>
			public void Tap () => Gui.Descendants (leftGrid).OfType<TreeView> ().First ().GrabFocus ();
		}

		[Fact]
		public void ARowTappedInTheSplitDialogStaysInSight ()
		{
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 8, GroupId = mains.Id }.CommitChanges ();
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = 1, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			RestaurantOrderDetail line = order.AddNewDetail ();
			line.SetItem (pizza);
			line.Quantity = 2;
			order.Commit ();
			// AppConfig is set before the dialog is constructed.
			App.ItemImages.ShellState.AppConfig = BusinessDomain.AppConfiguration;
			SplitDialog dialog = Gui.Get (() => new SplitDialog ());
			Gui.Run (() => dialog.Show (Assert.Single (RestaurantOrder.Get (table.Id))));
			// The wait lasts until the scroll area has a real page size, because a Value of 0
			// before layout would prove nothing.
			Gui.WaitFor (() => dialog.LeftScroll.Vadjustment.PageSize > 1);
			Gui.Run (dialog.Tap);
			// One second passes so any scrolling caused by the focus has already happened before
			// Value is read.
			Thread.Sleep (1000);

			// The list (its header first) is not scrolled away from its rows
			Assert.Equal (0, Gui.Get (() => dialog.LeftScroll.Vadjustment.Value));
			// The dialog is closed so it does not stay among the toplevels.
			Gui.Run (dialog.CloseWindow);
		}

		public override void Dispose ()
		{
			// The pages no longer take scanned codes nor reload orders (their timers end), as once closed
			pages.ForEach (RestaurantPages.Close);
			// Both holders of the restaurant page are cleared, so a later test does not reach this
			// test's page.
			AppState.WbpRestaurant = null;
			App.ItemImages.ShellState.WbpRestaurant = null;
			// The printer connections end before the emulator they point at is disposed.
			Manager.DisconnectAll ();
			kitchen.Dispose ();
			base.Dispose ();
		}
	}
}
