/*
 * Tests the e-payment managers and payment validators through their settings dialogs, a device
 * emulator standing in for the receipt printer, and HTTP hosts for the payment gateway and the
 * SelveTor market. It also tests the SelveTor marketplace sync: products and stock pushed per
 * store, orders imported once, and status changes sent back. Each test starts with the
 * presentation domain's cached managers and validators cleared by reflection and a new market host
 * on a free port. It ends by stopping that host and disposing any emulators it started. GUI steps
 * go through the Gui helper: Start runs a call without waiting for it, Run and Get wait for it,
 * and WaitFor polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.PaymentGateway;
using DeviceEmulator;
using Gtk;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using ValtaTro.ePayment;
using ValtaTro.ePayment.Bitcoin;
using ValtaTro.ePayment.ExchangeRate;
using ValtaTro.ePayment.SelveTor;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant.Guest;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Payments
{
	/// <summary>
	/// The e-payment managers and validators (004, 005) against the SelveTor and PaymentGateway stand-ins, and
	/// the SelveTor marketplace sync.
	/// </summary>
	public class PaymentsTests : DatabaseTest
	{
		/// <summary>
		/// The gateway the cloud manager reaches (on a free port; the tests of the cloud manager make it anew, as it
		/// reads the gateway's address once, when made), one for the process.
		/// </summary>
		private static readonly Lazy<string> gateway = new Lazy<string> (() => {
			// Port 0 lets the operating system pick a free port. The client id and secret given
			// here are the pair the cloud manager tests type in, and a different secret is
			// refused.
			WebApplication app = PaymentGatewayService.PaymentGatewayHost.Create (new [] { "--Port", "0", "--ClientId", "shop", "--ClientSecret", "s3cret" });
			app.StartAsync ().GetAwaiter ().GetResult ();
			// The trailing slash matters because tests build gateway paths by appending
			// "admin/..." directly to this value.
			return app.Urls.First () + "/";
		});

		/// <summary>
		/// A market host per test, so every test starts with empty catalogs and orders.
		/// </summary>
		private readonly WebApplication market;
		private readonly string marketUrl;
		/// <summary>
		/// Used by Post and by the tests to read the market's admin endpoints.
		/// </summary>
		private readonly HttpClient http = new HttpClient ();
		/// <summary>
		/// Emulators started by ReceiptPrinter, disposed in Dispose.
		/// </summary>
		private readonly List<IDisposable> disposables = new List<IDisposable> ();

		/// <summary>The program makes its managers once; each test here gets them new (their settings read again).</summary>
		private static void ForgetManagers ()
		{
			// The names must match the private static fields of PresentationDomain. If a field is
			// renamed, GetField returns null and the SetValue call fails.
			foreach (string field in new [] { "ePayments", "paymentValidators" })
				typeof (PresentationDomain).GetField (field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue (null, null);
		}

		public PaymentsTests ()
		{
			// Clears the cached managers before the gateway URL is written into the
			// PaymentGatewaySettings addin, so managers created in this test read the new value.
			ForgetManagers ();
			((PaymentGatewaySettings) BusinessDomain.AppConfiguration.Addins [typeof (PaymentGatewaySettings)]).CloudEPaymentUrl = gateway.Value;
			// The users listed here each get a store on the market; the second user's catalog is
			// cat-2 in the sync-now test.
			market = SelveTorMarket.SelveTorHost.Create (new [] { "--Port", "0", "--ApiKey", "key-1", "--Users", "ana@shop.example:pw:Ana's shop,bo@cafe.example:pw:Bo's cafe" });
			market.StartAsync ().GetAwaiter ().GetResult ();
			marketUrl = market.Urls.First ();
		}

		/// <summary>
		/// The market host is stopped before the HTTP client and emulators are disposed, and the
		/// managers are cleared again so the next test does not inherit this test's settings.
		/// </summary>
		public override void Dispose ()
		{
			market.StopAsync ().GetAwaiter ().GetResult ();
			http.Dispose ();
			disposables.ForEach (d => d.Dispose ());
			ForgetManagers ();
			base.Dispose ();
		}

		private sealed class PaymentWindow : EditNewPaymentBase
		{
			/// <summary>
			/// A payment window with no GTK dialog behind it, used only to hand an operation to the
			/// validators.
			/// </summary>
			public override Dialog DialogControl => null;
		}

		/// <summary>
		/// One line of 2 pizzas at 73, for a total of 146, the amount every validator call below
		/// uses.
		/// </summary>
		private static Sale NewSale ()
		{
			Item item = new Item { Code = "7", Name = "Pizza", PriceOut = 73 }.CommitChanges ();
			Sale sale = new Sale { PartnerId = 1, LocationId = 1 };
			SaleDetail line = new SaleDetail ();
			line.SetItem (item);
			line.Quantity = 2;
			line.PriceOut = 73;
			sale.Details.Add (line);
			return sale;
		}

		private JObject Post (string url, string json)
		{
			// Blocks on the call. EnsureSuccessStatusCode throws on a non-2xx answer, so a failing
			// admin call fails the test at once.
			HttpResponseMessage response = http.PostAsync (url, new StringContent (json, Encoding.UTF8, "application/json")).Result;
			response.EnsureSuccessStatusCode ();
			return JObject.Parse (response.Content.ReadAsStringAsync ().Result);
		}

		[Fact]
		public void TheManagersAndValidatorsOfTheTwoPartsAreLoadedFromTheirPaths ()
		{
			Assert.Equal (new [] { typeof (BitcoinManager), typeof (CloudEPaymentManager), typeof (ExchangeRateManager), typeof (SelveTorManager) },
				PresentationDomain.ePaymentsManagers.Select (m => m.GetType ()).OrderBy (t => t.Name));
			Assert.Equal (new [] { typeof (BitcoinPaymentValidator), typeof (ExchangeRatePaymentValidator), typeof (PaymentValidator3), typeof (SelveTorPaymentValidator) },
				PresentationDomain.PaymentValidators.Select (v => v.GetType ()).OrderBy (t => t.Name));
		}

		/// <summary>A receipt printer at the device emulator, set up as the program's device; what it received.</summary>
		private Func<string> ReceiptPrinter ()
		{
			// EmulatorMode.Raw on port 0 keeps the bytes the printer receives, on a free port.
			DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Raw, 0);
			printer.Start ();
			disposables.Add (printer);
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			// The device points the Ethernet driver at the emulator's address and port.
			// SaveDevices stores it so the device manager prints customer receipts there.
			devices.Devices.Add (new DeviceSettings { Name = "Receipts", Driver = "DeviceDrivers.EthernetDriver, 022_DeviceDrivers",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = printer.Port.ToString () } });
			devices.SaveDevices ();
			// Each call decodes everything received so far, so callers can poll it until the text
			// they expect shows up.
			return () => Encoding.UTF8.GetString (printer.Received);
		}

		/// <summary>
		/// A sale of 146 paid with the SelveTor manager's payment type through its validator, the customer receipt
		/// going to a printer at the emulator: what the validator answers (null while it waits) and the receipt.
		/// </summary>
		private (Func<bool?> paid, Func<string> receipt) PayWithSelveTor (Sale sale)
		{
			// At a USD rate of 36.5 the receipt shows 146 / 36.5 = 4, the "4" line expected by the
			// test below.
			new Currency { Name = "USD", ExchangeRate = 36.5 }.CommitChanges ();
			Func<string> receipt = ReceiptPrinter ();
			SelveTorManager manager = PresentationDomain.ePaymentsManagers.OfType<SelveTorManager> ().Single ();
			// The manager is given row 2 in the payment type chooser, and the validator below is
			// called with PaymentType.GetAll()[2].Id, the same payment type.
			EditInSettingsDialog (manager, 2, ("txtUrl", marketUrl), ("txtApiKey", "key-1"), ("txtCatalog", "cat-1"));

			IPaymentValidator validator = PresentationDomain.PaymentValidators.OfType<SelveTorPaymentValidator> ().Single ();
			bool? paid = null;
			// Started without waiting, because Validate does not return until the market confirms
			// the order or its progress window is closed; paid stays null until then.
			Gui.Start (() => paid = validator.Validate (new PaymentWindow { Operation = sale }, new BindList<Payment> { new Payment () }, 0, 146,
				PaymentType.GetAll () [2].Id));
			// The "/o/" link on the receipt means the order was created and printed; the tests
			// read its id from the link.
			Assert.True (SpinWait.SpinUntil (() => receipt ().Contains ("/o/"), 10000));
			return (() => paid, receipt);
		}

		[Fact]
		public void ASelveTorPaymentPrintsItsLinkAndPassesOnceTheMarketplaceConfirmsIt ()
		{
			Sale sale = NewSale ();
			(Func<bool?> paid, Func<string> receipt) = PayWithSelveTor (sale);
			// The receipt lists the line, the total, the total at the USD rate (4), and the
			// market's order link.
			Assert.Contains ("CUSTOMER RECEIPT\nPizza\n2 x 73.00 = 146.00\nTotal: 146.00\n4\n" + marketUrl + "/o/", receipt ());
			Assert.Null (paid ());

			// The order id is the last path segment of the printed link. Marking that order
			// Confirmed through the admin endpoint is what lets the waiting validator pass.
			Post ($"{marketUrl}/admin/external-orders/{receipt ().Trim ().Split ('/').Last ()}/status", "{\"Status\":\"Confirmed\"}");
			Gui.WaitFor (() => paid () != null);
			Assert.True (paid ());
			// The test expects the validator to write a 36-character lot on the sale line.
			Assert.Equal (36, sale.Details [0].Lot.Length);
		}

		[Fact]
		public void ASelveTorPaymentWhoseProgressIsClosedUnpaidDoesNotPass ()
		{
			(Func<bool?> paid, Func<string> receipt) = PayWithSelveTor (NewSale ());
			// Closing the progress window before the market confirms makes Validate return false.
			Gui.Run (() => DialogBase.TopWindow.Close ());
			Gui.WaitFor (() => paid () != null);
			Assert.False (paid ());
		}

		[Fact]
		public async Task TheSyncFilesAnOnlineOrderOnceAndPushesItsStatusOnceAccepted ()
		{
			// The store's orders table is the location where an imported online order is filed.
			Location table = new Location { Code = "T9", Name = "Online orders" }.CommitChanges ();
			SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig ();
			config.BaseUrl = marketUrl;
			config.CommitChanges ();
			SelveTorStore.SaveAll (new [] { new SelveTorStore { Name = "Ana's shop", User = "ana@shop.example", Password = "pw", LocationId = 1,
				RestaurantMode = true, OrdersTableId = table.Id } });
			new Item { Code = "P1", Name = "Pizza", PriceOut = 10 }.CommitChanges ();
			JObject placed = Post ($"{marketUrl}/admin/catalogs/cat-1/orders",
				"{\"Products\":[{\"ProductCode\":\"P1\",\"ProductName\":\"Pizza\",\"Quantity\":2,\"Price\":10}],\"TotalPrice\":20," +
				"\"Payment\":\"Cash\",\"Customer\":{\"Name\":\"Luis\",\"DeliveryZoneId\":\"z-1\",\"DeliveryType\":\"Delivery\"}}");

			SelveTorStoreResult first = (await SelveTorSync.SyncAllAsync (null)).Single ();
			Assert.True (first.Ok, first.Error);
			// The first sync sends one product and one stock row and imports the placed order. The
			// second imports nothing, so an order is filed only once.
			Assert.Equal ((1, 1, 1), (first.ItemsSent, first.StockSent, first.OrdersImported));
			Assert.Equal (0, (await SelveTorSync.SyncAllAsync (null)).Single ().OrdersImported);

			GuestRequestStore requests = new GuestRequestStore ();
			GuestRequestRow request = requests.ForKind (GuestRequestKind.OnlineOrder, DateTime.MinValue).Single ();
			OnlineOrderPayload payload = OnlineOrderPayload.FromJson (request.Payload);
			// The test expects the request at the orders table and the payload to carry the
			// customer's name, the zone name as the sync files it, and the total of 20.
			Assert.Equal ((table.Id, "Luis", "Zona 1", 20.0), (request.LocationId, payload.Customer.Name, payload.Customer.Zone, payload.Total));

			// The restaurant screen (018) takes it: the site hears Confirmed, then Processing.
			Assert.True (requests.Handle (request.Id, GuestRequestState.Handled, 1, "", BusinessDomain.Now));
			// Handling the request makes the next sync send one status change. The market then
			// records Confirmed followed by Processing on the same order id that was placed.
			Assert.Equal (1, (await SelveTorSync.SyncAllAsync (null)).Single ().StatusesSent);
			JObject catalog = JObject.Parse (await http.GetStringAsync ($"{marketUrl}/admin/catalogs/cat-1"));
			Assert.Equal (new [] { "Confirmed", "Processing" }, catalog ["Orders"] [0] ["StatusHistory"].Select (s => (string) s));
			Assert.Equal ((string) placed ["Id"], (string) catalog ["Orders"] [0] ["Id"]);
		}

		[Fact]
		public async Task AnOnlineOrderAcceptedAtTheTableGoesDeliveredOncePaidThere ()
		{
			Location table = new Location { Code = "T9", Name = "Online orders" }.CommitChanges ();
			SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig ();
			config.BaseUrl = marketUrl;
			config.CommitChanges ();
			SelveTorStore.SaveAll (new [] { new SelveTorStore { Name = "Ana's shop", User = "ana@shop.example", Password = "pw", LocationId = 1,
				RestaurantMode = true, OrdersTableId = table.Id } });
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 10 }.CommitChanges ();
			Post ($"{marketUrl}/admin/catalogs/cat-1/orders", "{\"Products\":[{\"ProductCode\":\"P1\",\"Quantity\":2,\"Price\":10}],\"TotalPrice\":20,\"Customer\":{\"Name\":\"Luis\"}}");
			await SelveTorSync.SyncAllAsync (null);

			// Accepted as the restaurant's panel does: handled, the customer and time in the payload, the lines at the table (waiterorders)
			GuestRequestStore requests = new GuestRequestStore ();
			GuestRequestRow request = requests.ForKind (GuestRequestKind.OnlineOrder, DateTime.MinValue).Single ();
			OnlineOrderPayload payload = OnlineOrderPayload.FromJson (request.Payload);
			// FindOrCreate gives the partner the table order and sale are made for. The payload is
			// then updated with that partner and the accept time, in the same steps the test's
			// comment describes.
			Partner luis = OnlineCustomers.FindOrCreate (payload.Customer, false);
			Assert.True (requests.Handle (request.Id, GuestRequestState.Handled, 1, "", BusinessDomain.Now));
			payload.PartnerId = luis.Id;
			payload.AcceptedAt = BusinessDomain.Now;
			requests.UpdatePayload (request.Id, payload.ToJson ());
			RestaurantOrder order = new RestaurantOrder { LocationId = table.Id, PartnerId = luis.Id, UserId = 1, Date = DateTime.Today, TimeStamp = DateTime.Now };
			RestaurantOrderDetail line = order.AddNewDetail ();
			line.SetItem (pizza);
			line.Quantity = 2;
			order.Commit ();
			await SelveTorSync.SyncAllAsync (null);

			// Paid at the table: a sale, the table's lines gone
			Sale sale = order.CreateSale (false);
			// The sale is booked at location 1 rather than at the orders table the order was taken
			// at.
			sale.LocationId = 1;
			sale.Payments.Add (new Payment { Quantity = 20, TypeId = 1 });
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Sale = sale, RestaurantOrder = order, Action = FinalizeAction.Sale | FinalizeAction.SavePayment });
			// Finalizing the sale with its payment closes the table's order, and the next sync
			// sends one more status, Delivered, after Confirmed and Processing.
			Assert.Equal (1, (await SelveTorSync.SyncAllAsync (null)).Single ().StatusesSent);
			JObject catalog = JObject.Parse (await http.GetStringAsync ($"{marketUrl}/admin/catalogs/cat-1"));
			Assert.Equal (new [] { "Confirmed", "Processing", "Delivered" }, catalog ["Orders"] [0] ["StatusHistory"].Select (s => (string) s));
		}

		[Fact]
		public void ClearingTheOnlineOrdersTableLeavesAWaitingOnlineOrderPending ()
		{
			Location table = new Location { Code = "T9", Name = "Online orders" }.CommitChanges ();
			GuestRequestStore requests = new GuestRequestStore ();
			requests.Create (table.Id, GuestRequestKind.OnlineOrder, "o-1", "", "{}", "Luis", BusinessDomain.Now);
			requests.Create (table.Id, GuestRequestKind.CallWaiter, "c-1", "", "", "", BusinessDomain.Now);

			// The restaurant page's order of the table cancelled (018 closes the table's requests)
			requests.CloseForTable (table.Id, 1, "", false, BusinessDomain.Now);

			// CloseForTable handles the table's call-waiter request but leaves the online order
			// pending, so an order not yet accepted is not lost when the table is cleared.
			Assert.Equal (GuestRequestState.Pending, requests.ForKind (GuestRequestKind.OnlineOrder, DateTime.MinValue).Single ().State);
			Assert.Equal (GuestRequestState.Handled, requests.ForKind (GuestRequestKind.CallWaiter, DateTime.MinValue).Single ().State);
		}

		[Fact]
		public async Task AShopStoresPaidOrderEntersAsASaleOnce ()
		{
			SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig ();
			config.BaseUrl = marketUrl;
			config.CommitChanges ();
			SelveTorStore.SaveAll (new [] { new SelveTorStore { Name = "Ana's shop", User = "ana@shop.example", Password = "pw", LocationId = 1, PaymentTypeId = 3 } });
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 10 }.CommitChanges ();
			// An order placed already Confirmed counts as paid on the site. The store's
			// PaymentTypeId 3 becomes the payment's type below.
			Post ($"{marketUrl}/admin/catalogs/cat-1/orders", "{\"Status\":\"Confirmed\",\"Products\":[{\"ProductCode\":\"P1\",\"Quantity\":3,\"Price\":9}],\"TotalPrice\":27}");
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 };
			shift.CommitChanges ();
			// The shift must be open and ready before the sync, because the imported sale's
			// payment is booked in the open shift.
			Assert.True (Shift.IsShiftReadyForWork (1));

			Assert.Equal ((1, 0), (await SelveTorSync.SyncAllAsync (null)).Select (r => (r.OrdersImported, r.OrdersSkipped)).Single ());
			// The second sync skips the order it already imported instead of making a second sale.
			Assert.Equal ((0, 1), (await SelveTorSync.SyncAllAsync (null)).Select (r => (r.OrdersImported, r.OrdersSkipped)).Single ());

			Sale sale = Sale.GetById (1);
			// The sale keeps the site's price: 3 at 9 gives 27, not the item's PriceOut of 10.
			Assert.Equal ((pizza.Id, 3.0, 27.0), (sale.Details.Single ().ItemId, sale.Details [0].Quantity, sale.Total));
			// Paid on the site: a paid payment, in the open shift
			Assert.Equal ((3L, 27.0, PaymentMode.Cash, 1), Payment.GetForOperation (Warehouse.Data.OperationType.Sale, 1).Select (p => (p.TypeId, p.Quantity, p.Mode, p.Sign)).Single ());
			// The test reads the shift straight from the payments table to check that the payment
			// row is tied to the open shift.
			Assert.Equal (shift.Id, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT ShiftID FROM payments WHERE OperType = 2"));
		}

		[Fact]
		public void TheSyncDialogRefusesTwoStoresOfOneNameAndSavesNothing ()
		{
			// The dialog is made on the GUI thread and run without waiting, so the test can fill
			// it in while Run blocks there.
			SelveTorSyncDialog dialog = Gui.Get (() => new SelveTorSyncDialog ());
			ResponseType? response = null;
			Gui.Start (() => response = dialog.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			Gui.Run (() => Find<Entry> ("txtMarketUrl").Text = marketUrl);
			// "Shop" and " shop " differ only in case and spaces, and the dialog refuses them as
			// two stores of one name.
			foreach (string name in new [] { "Shop", " shop " }) {
				Gui.Run (() => {
					Find<Button> ("btnMarketAddStore").Click ();
					Find<Entry> ("txtMarketStoreName").Text = name;
					Find<Entry> ("txtMarketUser").Text = "ana@shop.example";
					Find<Entry> ("txtMarketPassword").Text = "pw";
				});
				// Each store also needs a location and a payment type, taken from the first row of
				// each chooser.
				foreach (string chooser in new [] { "btnMarketLocation", "btnMarketPaymentType" })
					Choose (chooser, 0);
			}

			Gui.Start (() => Find<Button> ("btnOK").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != dialog.DialogControl);
			// OK opens an error whose labels include "two stores named". Answering it returns to
			// the sync dialog, and Cancel then leaves no stores saved.
			Assert.Contains (Gui.Get (() => Gui.Descendants (DialogBase.TopWindow).OfType<Label> ().Select (l => l.Text).ToList ()),
				t => t.Contains ("two stores named"));
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			Gui.Run (() => Find<Button> ("btnCancel").Click ());
			Gui.WaitFor (() => response != null);
			Assert.Empty (SelveTorStore.GetAll ());
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void SynchronizeNowSendsEachStoresProductsAndStockAndShowsTheLog ()
		{
			Location cafe = new Location { Code = "2", Name = "Cafe" }.CommitChanges ();
			SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig ();
			config.BaseUrl = marketUrl;
			config.CommitChanges ();
			// Two stores, one per market user and location; the second store's catalog is read
			// below as cat-2.
			SelveTorStore.SaveAll (new [] {
				new SelveTorStore { Name = "Ana's shop", User = "ana@shop.example", Password = "pw", LocationId = 1, PaymentTypeId = 1 },
				new SelveTorStore { Name = "Bo's cafe", User = "bo@cafe.example", Password = "pw", LocationId = cafe.Id, PaymentTypeId = 1 } });
			new Item { Code = "P1", Name = "Pizza", PriceOut = 10 }.CommitChanges ();
			SelveTorSyncDialog dialog = Gui.Get (() => new SelveTorSyncDialog ());
			Gui.Start (() => dialog.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);

			Gui.Run (() => Find<Button> ("btnMarketSyncNow").Click ());
			string log () => Gui.Get (() => Find<TextView> ("txtMarketLog").Buffer.Text);
			// The log ends with "Done." once every store has been synced; the test waits for that
			// before reading per-store lines.
			Gui.WaitFor (() => log ().EndsWith ("Done."));
			Assert.Contains ("Ana's shop: 1 products sent", log ());
			Assert.Contains ("Bo's cafe: 1 products sent", log ());
			JObject catalog = JObject.Parse (http.GetStringAsync ($"{marketUrl}/admin/catalogs/cat-2").Result);
			// The stock row is keyed by the location's code, "2" for the cafe.
			Assert.Equal (("P1", "2"), ((string) catalog ["Items"] [0] ["Code"], (string) catalog ["Stock"] [0] ["objectCode"]));
			Gui.Run (() => Find<Button> ("btnCancel").Click ());
			Gui.Run (dialog.Dispose);
		}

		[Fact]
		public void TheBackgroundSyncRunsAFullSyncOnItsTickWhenAutoSyncIsOn ()
		{
			SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig ();
			config.BaseUrl = marketUrl;
			config.AutoSync = true;
			config.CommitChanges ();
			SelveTorStore.SaveAll (new [] { new SelveTorStore { Name = "Ana's shop", User = "ana@shop.example", Password = "pw", LocationId = 1, PaymentTypeId = 1 } });
			new Item { Code = "P1", Name = "Pizza", PriceOut = 10 }.CommitChanges ();
			// The launcher needs a logged user to sync on its own.
			BusinessDomain.LoggedUser = User.GetById (1);
			SelveTorSyncLauncher.Reschedule ();

			// The tick the launcher's timer runs a minute and a half after start, then every minute.
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
			// Setting lastRun to its minimum makes the next tick due at once. Calling the private
			// Tick by reflection runs the timer's work without waiting for the timer.
			typeof (SelveTorSyncLauncher).GetField ("lastRun", flags).SetValue (null, DateTime.MinValue);
			typeof (SelveTorSyncLauncher).GetMethod ("Tick", flags).Invoke (null, null);
			// The sync runs in the background, so the test polls the catalog for up to 10 seconds
			// until the product code appears.
			Assert.True (SpinWait.SpinUntil (() => http.GetStringAsync ($"{marketUrl}/admin/catalogs/cat-1").Result.Contains ("\"Code\":\"P1\""), 10000));
		}

		[Fact]
		public void BitcoinsQrCarriesTheAddressAndTheTotalInItsCurrency ()
		{
			BitcoinXmlConfig config = BitcoinXmlConfig.GetConfig ();
			config.Enable = true;
			config.ClientSecret = "bc1qshop";
			// At a rate of 4000000, the 146 sale becomes 146 / 4000000 = 0.0000365 in the QR link,
			// after the address set as ClientSecret.
			config.Currency = new Currency { Name = "BTC", ExchangeRate = 4000000 }.CommitChanges ().Id;
			config.CommitChanges ();
			EPaymentManager bitcoin = new BitcoinManager ();

			Assert.True (bitcoin.GeneratePaymentLink (new Dictionary<string, object> { { "sale", NewSale () }, { "order", null } }).Result);
			Assert.Equal (("SyneVik", "bitcoin:bc1qshop?amount=0.0000365"), (BusinessDomain.DeviceManager.QrUrlNote, BusinessDomain.DeviceManager.QrUrl));
		}

		[Fact]
		public void PrintByExchangeRateGivesTheCustomerReceiptTheTotalAtTheRate ()
		{
			Func<string> receipt = ReceiptPrinter ();
			ExchangeRateXmlConfig config = ExchangeRateXmlConfig.GetConfig ();
			config.Enable = true;
			config.Currency = new Currency { Name = "USD", ExchangeRate = 36.5 }.CommitChanges ().Id;
			config.CommitChanges ();
			EPaymentManager rate = new ExchangeRateManager ();
			Sale sale = NewSale ();

			Assert.True (rate.GeneratePaymentLink (new Dictionary<string, object> { { "sale", sale }, { "order", null } }).Result);
			// Printing a customer order after the link is generated adds the rate line: 146 / 36.5
			// = 4.
			BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Sale = sale, CustomerOrderTitle = "BILL", Action = FinalizeAction.CreateCustomerOrder });
			Assert.True (SpinWait.SpinUntil (() => receipt ().Contains ("Total: 146.00\nExchange rate: 36.5 = 4\n"), 10000), receipt ());
		}

		[Fact]
		public void CancellingPrintByExchangeRatesSettingsKeepsTheCurrencyItUses ()
		{
			ExchangeRateXmlConfig config = ExchangeRateXmlConfig.GetConfig ();
			config.Enable = true;
			config.Currency = new Currency { Name = "USD", ExchangeRate = 36.5 }.CommitChanges ().Id;
			config.CommitChanges ();
			new Currency { Name = "EUR", ExchangeRate = 40 }.CommitChanges ();
			EPaymentManager rate = new ExchangeRateManager ();

			ResponseType? response = null;
			Gui.Start (() => response = rate.ShowSettingsDialog ());
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			// EUR is picked by its position in Currency.GetAll(), which the chooser's rows are
			// expected to follow. The button label confirms the pick before Cancel.
			Choose ("btnCurrency", Currency.GetAll ().FindIndex (c => c.Name == "EUR"));
			Assert.Equal ("EUR", Gui.Get (() => Find<Button> ("btnCurrency").Label));
			Gui.Run (() => Find<Button> ("btnCancel").Click ());
			Gui.WaitFor (() => response != null);

			// After Cancel the manager still uses the saved USD rate of 36.5, not the EUR chosen
			// in the dialog.
			Assert.True (rate.GeneratePaymentLink (new Dictionary<string, object> { { "sale", NewSale () }, { "order", null } }).Result);
			Assert.Equal (36.5, BusinessDomain.DeviceManager.ExchangeRate);
		}

		[Fact]
		public void TheCloudGatewaysValidatorPrintsTheSalesLinkAndRefusesItUntilPaid ()
		{
			Func<string> receipt = ReceiptPrinter ();
			CloudEPaymentManager cloud = NewCloudManager ();
			// The first payment type is used as both the manager's payment type (row 0) and the
			// type being validated.
			long cash = PaymentType.GetAll ().First ().Id;
			EditInSettingsDialog (cloud, 0, ("txtClientId", "shop"), ("txtClientSecret", "s3cret"));
			Sale sale = NewSale ();
			IPaymentValidator validator = PresentationDomain.PaymentValidators.OfType<PaymentValidator3> ().Single ();
			PaymentWindow window = new PaymentWindow { Operation = sale };

			(bool paid, string message) = ValidateAnsweringItsMessage (validator, window, cash);
			// Before payment the validator refuses with a message. It has already written an "EP-"
			// lot on the line and printed the gateway's "/l/" link on the receipt.
			Assert.False (paid);
			Assert.Contains ("has not been paid yet", message);
			string lot = sale.Details [0].Lot;
			Assert.StartsWith ("EP-", lot);
			Assert.True (SpinWait.SpinUntil (() => receipt ().Contains ("CUSTOMER RECEIPT\nPizza\n2 x 73.00 = 146.00\nTotal: 146.00\n" + gateway.Value.TrimEnd ('/') + "/l/"), 10000), receipt ());

			// The lot is the link's id at the gateway. Once the link is marked paid, validating
			// again passes without a message and keeps the same lot.
			Post ($"{gateway.Value}admin/payment-links/{lot}/paid", "{}");
			Assert.True (Gui.Get (() => validator.Validate (window, new BindList<Payment> { new Payment () }, 0, 146, cash)));
			Assert.Equal (lot, sale.Details [0].Lot);
		}

		[Fact]
		public void AWrongClientSecretGetsNoTokenSoNoLinkAndTheValidatorSaysWhy ()
		{
			long cash = PaymentType.GetAll ().First ().Id;
			// The config is saved directly with a secret the gateway does not accept, and a
			// manager is made from it.
			new EPaymentConfig { Enable = true, ClientId = "shop", ClientSecret = "guess", PaymentTypeId = cash }.CommitChanges ();
			NewCloudManager ();
			Sale sale = NewSale ();

			(bool paid, string message) = ValidateAnsweringItsMessage (PresentationDomain.PaymentValidators.OfType<PaymentValidator3> ().Single (),
				new PaymentWindow { Operation = sale }, cash);
			// Without a token no link is made: the message reports the gateway's 401 and the
			// line's lot stays empty.
			Assert.False (paid);
			Assert.Contains ("401", message);
			Assert.Equal ("", sale.Details [0].Lot);
		}

		/// <summary>
		/// The cloud manager as the program makes it at its start, from the settings saved (the gateway's address,
		/// the client), in the place of the one made before (which keeps its address and token).
		/// </summary>
		private static CloudEPaymentManager NewCloudManager ()
		{
			// The new manager takes the old one's place in the shared list, so the validators find
			// it. FindIndex returns -1 when no cloud manager is in the list, and the assignment
			// then throws.
			List<EPaymentManager> managers = PresentationDomain.ePaymentsManagers;
			CloudEPaymentManager cloud = new CloudEPaymentManager ();
			managers [managers.FindIndex (m => m is CloudEPaymentManager)] = cloud;
			return cloud;
		}

		/// <summary>Runs the validator on a payment of 146 and answers OK to the message it shows: its answer and the message.</summary>
		private static (bool answer, string message) ValidateAnsweringItsMessage (IPaymentValidator validator, PaymentWindow window, long typeId)
		{
			// The top window is recorded first so the wait below sees the message the validator
			// opens, not a window that was already open.
			bool? answer = null;
			Window before = Gui.Get (() => DialogBase.TopWindow);
			Gui.Start (() => answer = validator.Validate (window, new BindList<Payment> { new Payment () }, 0, 146, typeId));
			Gui.WaitFor (() => DialogBase.TopWindow != before);
			// The message is all label texts of the dialog joined by newlines, so tests can search
			// it with Contains.
			string message = Gui.Get (() => string.Join ("\n", Gui.Descendants (DialogBase.TopWindow).OfType<Label> ().Select (l => l.Text)));
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => answer != null);
			return (answer.Value, message);
		}

		/// <summary>
		/// Looks only inside the window on top; First throws when no widget of that type and name
		/// is there.
		/// </summary>
		private static T Find<T> (string name) where T : Widget => Gui.Descendants (DialogBase.TopWindow).OfType<T> ().First (w => w.Name == name);

		/// <summary>Clicks the button of the dialog on top, picks the row in the chooser it opens, OK.</summary>
		private static void Choose (string button, int row)
		{
			// The owner is noted so the method can wait for the chooser to open over it and then
			// close back to it.
			Window owner = Gui.Get (() => DialogBase.TopWindow);
			Gui.Start (() => Find<Button> (button).Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != owner);
			Gui.Run (() => {
				// The chooser's list is the widget named "grid". The row is selected before the Ok
				// response so the response carries that row.
				Find<Warehouse.Component.ListView.ListView> ("grid").Selection.Select (row);
				((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok);
			});
			Gui.WaitFor (() => DialogBase.TopWindow == owner);
		}

		/// <summary>Settings > ePayments' Edit of the manager: enabled, the texts typed, the payment type of the row; OK.</summary>
		private static void EditInSettingsDialog (EPaymentManager manager, int paymentTypeRow, params (string entry, string text) [] texts)
		{
			// The dialog runs without waiting; response is set only when it closes.
			ResponseType? response = null;
			Gui.Start (() => response = manager.ShowSettingsDialog ());
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => {
				// Enabling the manager and typing each named entry happen in one GUI call, before
				// the payment type is chosen.
				Find<CheckButton> ("chkEnable").Active = true;
				foreach ((string entry, string text) in texts)
					Find<Entry> (entry).Text = text;
			});
			Choose ("btnPaymentTypeUsed", paymentTypeRow);
			Gui.Run (() => Find<Button> ("btnOK").Click ());
			Gui.WaitFor (() => response != null);
			Assert.Equal (ResponseType.Ok, response);
			// The dialog must have closed with Ok. CommitChanges then saves the manager's settings
			// so later calls and new managers read them.
			manager.CommitChanges ();
		}
	}
}
