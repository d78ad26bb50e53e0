/*
 * Drives a whole kiosk screen on the GUI thread. Items go into its cart, its buttons are tapped by
 * widget name, and results are read from its visible labels, the database, a device emulator
 * standing in for the kitchen printer, or a local marketplace host. Each test builds its own
 * screen into the screen field. Dispose closes that screen, disconnects all devices and stops the
 * emulator.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using DeviceEmulator;
using Gtk;
using Kiosk;
using Microsoft.AspNetCore.Builder;
using ValtaTro.ePayment;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.KioskScreens
{
	/// <summary>The kiosk screen as a customer uses it: tiles into the cart, a customer card, pay at the counter or by a link.</summary>
	public class KioskScreenTests : DatabaseTest
	{
		/// <summary>
		/// A raw-mode emulator created on port 0; the port it actually listens on is read from Port
		/// when the kitchen device is set up. Only the first test starts it.
		/// </summary>
		private readonly DeviceEmulatorHost kitchen = new DeviceEmulatorHost (EmulatorMode.Raw, 0);
		private Screen screen;

		/// <summary>The screen, closed at the end as the work book closes it (its timers stop).</summary>
		private class Screen : KioskScreen
		{
			/// <summary>
			/// Exposes the protected page-close step so that Dispose can stop the screen's timers.
			/// </summary>
			public void Closing () => OnPageClose ();
		}

		public KioskScreenTests ()
		{
			// The kiosk needs a logged-in user; the user with id 1 is taken from the cache.
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
		}

		private T Find<T> (string name) where T : Widget
		{
			// Looks the widget up on the GUI thread; First throws if no descendant has that name.
			return Gui.Get (() => Gui.Descendants (screen).OfType<T> ().First (w => w.Name == name));
		}

		private void Tap (string button)
		{
			Button found = Find<Button> (button);
			Gui.Run (() => found.Click ());
		}

		private bool Shows (string text)
		{
			// Only visible labels count, so text on hidden pages does not match.
			return Gui.Get (() => Gui.Descendants (screen).OfType<Label> ().Any (l => l.Text == text && l.Visible));
		}

		private static double Scalar (string sql)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> (sql);
		}

		[Fact]
		public void ACartWithAComboIsSentToTheKitchenAsAnOrderPaidAtTheCounter ()
		{
			kitchen.Start ();
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			// The kitchen printer points at the emulator's port and is saved, so the order the
			// screen sends can reach it.
			devices.Devices.Add (new DeviceSettings { Name = "Kitchen", Driver = "DeviceDrivers.EthernetDriver, 022_DeviceDrivers",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = kitchen.Port.ToString () } });
			devices.SaveDevices ();
			Item menu = new Item { Name = "Burger menu", PriceOut = 8, GroupId = 1 }.CommitChanges ();
			Item coffee = new Item { Name = "Coffee", PriceOut = 2.5, GroupId = 1 }.CommitChanges ();
			ComboGroup sides = new ComboGroup { Name = "Sides", MinSelect = 1, MaxSelect = 1 };
			sides.Options.Add (new ComboOption { Id = 1, ItemId = new Item { Name = "Fries", PriceOut = 3 }.CommitChanges ().Id });
			sides.Options.Add (new ComboOption { Id = 2, ItemId = new Item { Name = "Onion rings", PriceOut = 3 }.CommitChanges ().Id, Extra = 1.5 });
			ComboDefinition combo = new ComboDefinition { ItemId = menu.Id };
			combo.Groups.Add (sides);
			ComboDefinition.Cache.Set (combo);
			ComboSelection rings = new ComboSelection { ItemId = menu.Id };
			rings.Add (2, 1);

			screen = Gui.Get (() => new Screen ());
			Gui.Run (() => {
				// Two combos with Onion rings as their side, then one coffee.
				screen.AddItemToCart (menu, 2, null, rings);
				screen.AddItemToCart (coffee, 1, null);
			});
			// 2 × (8 + 1.5) + 2.5 = 21.50.
			Assert.True (Shows ("21.50"));
			Tap ("btnGoCart");
			Tap ("btnCartNext");
			// Cart, then next, then pay at the counter: this places the order.
			Tap ("btnPayAtCounter");

			// One order of the combo (its line and its side, at the side's extra) and the coffee, for 2 × 9.50 + 2.50, in the
			// orders the kitchen display reads
			Assert.Equal (21.5, Scalar ("SELECT SUM(Qtty * Price) FROM waiterorders"));
			// The side's line carries the combo's quantity, 2, on the Onion rings item.
			Assert.Equal (2, Scalar ("SELECT Qtty FROM waiterorders WHERE GoodID = " + sides.Options [1].ItemId));
			Assert.True (Shows ("1"));
			string printed () => Encoding.UTF8.GetString (kitchen.Received);
			// The kitchen ticket arrives asynchronously, so this waits up to 5 s for the coffee
			// line and then checks the rest of the same bytes.
			Assert.True (SpinWait.SpinUntil (() => printed ().Contains ("1 x Coffee"), 5000));
			Assert.Contains ("2 x Burger menu", printed ());
			Assert.Contains ("2 x Onion rings", printed ());
		}

		[Fact]
		public void AnItemAddedThatIsAlsoAComboSideGetsALineOfItsOwn ()
		{
			Item menu = new Item { Name = "Burger menu", PriceOut = 8, GroupId = 1 }.CommitChanges ();
			Item fries = new Item { Name = "Fries", PriceOut = 3, GroupId = 1 }.CommitChanges ();
			ComboGroup sides = new ComboGroup { Name = "Sides", MinSelect = 1, MaxSelect = 1 };
			sides.Options.Add (new ComboOption { Id = 1, ItemId = fries.Id });
			ComboDefinition combo = new ComboDefinition { ItemId = menu.Id };
			combo.Groups.Add (sides);
			ComboDefinition.Cache.Set (combo);
			ComboSelection withFries = new ComboSelection { ItemId = menu.Id };
			withFries.Add (1, 1);

			screen = Gui.Get (() => new Screen ());
			Gui.Run (() => {
				screen.AddItemToCart (menu, 1, null, withFries);
				// Fries here are both the combo's side and an item added on its own.
				screen.AddItemToCart (fries, 1, null);
			});

			// The menu with its side at no extra, and the fries at their own price (not merged into the menu's side)
			Assert.True (Shows ("11.00"));
		}

		[Fact]
		public void ACustomerCardRepricesTheCartForThePartnersPriceGroup ()
		{
			// A saved profile with AskCustomerCard set, which then becomes the default profile the
			// screen uses.
			new KioskConfig { Name = "Club", AskCustomerCard = true }.SaveProfile ();
			Item coffee = new Item { Name = "Coffee", PriceOut = 2.5, WholesalePrice = 2, GroupId = 1 }.CommitChanges ();
			Partner member = new Partner { Code = "M1", Name = "Club member", PriceGroup = PriceGroup.Wholesale, CardNumber = "CARD7" }.CommitChanges ();

			screen = Gui.Get (() => new Screen ());
			Gui.Run (() => screen.AddItemToCart (coffee, 2, null));
			// 2 × 2.5 at the public price.
			Assert.True (Shows ("5.00"));
			Button identify = Find<Button> ("btnIdentify");
			// Started without waiting, because the click opens a modal card dialog.
			Gui.Start (() => identify.Click ());
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => {
				Gui.Descendants (DialogBase.TopWindow).OfType<Entry> ().First ().Text = "CARD7";
				((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok);
			});
			// The card's partner buys at the wholesale price: 2 × 2 = 4.00.
			Gui.WaitFor (() => Shows ("4.00"));
			Assert.True (Shows (member.Name));
		}

		[Fact]
		public void PayByPhoneShowsTheLinkAndSavesTheSaleWithItsPaymentOnceTheMarketplaceConfirmsIt ()
		{
			// The marketplace host runs on a free port with its API key; its real address is read
			// from Urls below.
			WebApplication market = SelveTorMarket.SelveTorHost.Create (new [] { "--Port", "0", "--ApiKey", "key-1" });
			market.StartAsync ().GetAwaiter ().GetResult ();
			SelveTorXmlConfig config = null;
			try {
				new Currency { Name = "USD", ExchangeRate = 1 }.CommitChanges ();
				// The registry makes the manager once: its settings are set on it, as its settings dialog does.
				config = (SelveTorXmlConfig) typeof (SelveTorManager).GetField ("config", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.GetValue (PresentationDomain.ePaymentsManagers.OfType<SelveTorManager> ().Single ());
				config.Enable = true;
				config.BaseUrl = market.Urls.First ();
				config.ApiKey = "key-1";
				config.Catalog = "cat-1";
				config.PaymentTypeId = 3;
				Item coffee = new Item { Name = "Coffee", PriceOut = 2.5, GroupId = 1 }.CommitChanges ();

				screen = Gui.Get (() => new Screen ());
				Gui.Run (() => screen.AddItemToCart (coffee, 2, null));
				Tap ("btnGoCart");
				Tap ("btnCartNext");
				Tap ("btnPayByPhone");
				// The link is the QR URL the device manager holds. Until the marketplace confirms
				// it, no sale (OperType 2) is saved.
				Gui.WaitFor (() => !string.IsNullOrEmpty (BusinessDomain.DeviceManager.QrUrl) && Shows ("Waiting for the payment..."));
				Assert.Equal (0, Scalar ("SELECT COUNT(*) FROM operations WHERE OperType = 2"));

				// The order id is the link's last path segment.
				string order = BusinessDomain.DeviceManager.QrUrl.Split ('/').Last ();
				using (HttpClient http = new HttpClient ())
					http.PostAsync (market.Urls.First () + "/admin/external-orders/" + order + "/status",
						new StringContent ("{\"Status\":\"Confirmed\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode ();
				Gui.WaitFor (() => Shows ("Your payment was received."));
				Assert.Equal (2, Scalar ("SELECT SUM(Qtty) FROM operations WHERE OperType = 2"));
				// The payment of 2 × 2.5 = 5 is stored under type 3, the PaymentTypeId set on the
				// config.
				Assert.Equal (5, Scalar ("SELECT SUM(Qtty) FROM payments WHERE OperType = 2 AND Mode = 1 AND Type = 3"));
			} finally {
				// The manager is one shared instance, so it is switched off again even when the
				// test fails.
				if (config != null)
					config.Enable = false;
				market.StopAsync ().GetAwaiter ().GetResult ();
			}
		}

		public override void Dispose ()
		{
			// Only tests that built a screen close it, and closing runs on the GUI thread.
			if (screen != null)
				Gui.Run (() => screen.Closing ());
			((DeviceManager) BusinessDomain.DeviceManager).DisconnectAll ();
			kitchen.Dispose ();
			base.Dispose ();
		}
	}
}
