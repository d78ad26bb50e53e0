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
		/// The gateway the registered CloudEPaymentManager reaches: its address is read once, as the manager
		/// is made, so one gateway serves the process.
		/// </summary>
		// The program makes each manager once and it reads the gateway's address then, so the stand-in listens
		// where the setting's default points.
		private static readonly Lazy<string> gateway = new Lazy<string> (() => {
			WebApplication app = PaymentGatewayService.PaymentGatewayHost.Create (new [] { "--Port", new Uri (PaymentGatewaySettings.DefaultUrl).Port.ToString (), "--ClientId", "shop", "--ClientSecret", "s3cret" });
			app.StartAsync ().GetAwaiter ().GetResult ();
			return app.Urls.First () + "/";
		});

		private readonly WebApplication market;
		private readonly string marketUrl;
		private readonly HttpClient http = new HttpClient ();

		/// <summary>The program makes its managers once; each test here gets them new (their settings read again).</summary>
		private static void ForgetManagers ()
		{
			foreach (string field in new [] { "ePayments", "paymentValidators" })
				typeof (PresentationDomain).GetField (field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue (null, null);
		}

		public PaymentsTests ()
		{
			ForgetManagers ();
			((PaymentGatewaySettings) BusinessDomain.AppConfiguration.Addins [typeof (PaymentGatewaySettings)]).CloudEPaymentUrl = gateway.Value;
			market = SelveTorMarket.SelveTorHost.Create (new [] { "--Port", "0", "--ApiKey", "key-1", "--Users", "ana@shop.example:pw:Ana's shop" });
			market.StartAsync ().GetAwaiter ().GetResult ();
			marketUrl = market.Urls.First ();
		}

		public override void Dispose ()
		{
			market.StopAsync ().GetAwaiter ().GetResult ();
			http.Dispose ();
			ForgetManagers ();
			base.Dispose ();
		}

		private sealed class PaymentWindow : EditNewPaymentBase
		{
			public override Dialog DialogControl => null;
		}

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

		[Fact]
		public void ASelveTorPaymentPrintsItsLinkAndPassesOnceTheMarketplaceConfirmsIt ()
		{
			new Currency { Name = "USD", ExchangeRate = 36.5 }.CommitChanges ();
			using DeviceEmulatorHost printer = new DeviceEmulatorHost (EmulatorMode.Raw, 0);
			printer.Start ();
			DeviceManager devices = (DeviceManager) BusinessDomain.DeviceManager;
			devices.Devices.Add (new DeviceSettings { Name = "Receipts", Driver = "DeviceDrivers.EthernetDriver, 022_DeviceDrivers",
				Parameters = { ["NetworkAddress"] = "127.0.0.1", ["NetworkPort"] = printer.Port.ToString () } });
			devices.SaveDevices ();
			SelveTorManager manager = PresentationDomain.ePaymentsManagers.OfType<SelveTorManager> ().Single ();
			EditInSettingsDialog (manager, 2, ("txtUrl", marketUrl), ("txtApiKey", "key-1"), ("txtCatalog", "cat-1"));
			Sale sale = NewSale ();

			IPaymentValidator validator = PresentationDomain.PaymentValidators.OfType<SelveTorPaymentValidator> ().Single ();
			bool? paid = null;
			Gui.Start (() => paid = validator.Validate (new PaymentWindow { Operation = sale }, new BindList<Payment> { new Payment () }, 0, 146,
				PaymentType.GetAll () [2].Id));
			string receipt () => Encoding.UTF8.GetString (printer.Received);
			Assert.True (SpinWait.SpinUntil (() => receipt ().Contains ("/o/"), 10000));
			Assert.Contains ("CUSTOMER RECEIPT\nPizza\n2 x 73.00 = 146.00\nTotal: 146.00\n4\n" + marketUrl + "/o/", receipt ());
			Assert.Null (paid);

			Post ($"{marketUrl}/admin/external-orders/{receipt ().Trim ().Split ('/').Last ()}/status", "{\"Status\":\"Confirmed\"}");
			Gui.WaitFor (() => paid != null);
			Assert.True (paid);
			Assert.Equal (36, sale.Details [0].Lot.Length);
		}

		[Fact]
		public async Task TheSyncFilesAnOnlineOrderOnceAndPushesItsStatusOnceAccepted ()
		{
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
			Assert.Equal ((1, 1, 1), (first.ItemsSent, first.StockSent, first.OrdersImported));
			Assert.Equal (0, (await SelveTorSync.SyncAllAsync (null)).Single ().OrdersImported);

			GuestRequestStore requests = new GuestRequestStore ();
			GuestRequestRow request = requests.ForKind (GuestRequestKind.OnlineOrder, DateTime.MinValue).Single ();
			OnlineOrderPayload payload = OnlineOrderPayload.FromJson (request.Payload);
			Assert.Equal ((table.Id, "Luis", "Zona 1", 20.0), (request.LocationId, payload.Customer.Name, payload.Customer.Zone, payload.Total));

			// The restaurant screen (018) takes it: the site hears Confirmed, then Processing.
			Assert.True (requests.Handle (request.Id, GuestRequestState.Handled, 1, "", BusinessDomain.Now));
			Assert.Equal (1, (await SelveTorSync.SyncAllAsync (null)).Single ().StatusesSent);
			JObject catalog = JObject.Parse (await http.GetStringAsync ($"{marketUrl}/admin/catalogs/cat-1"));
			Assert.Equal (new [] { "Confirmed", "Processing" }, catalog ["Orders"] [0] ["StatusHistory"].Select (s => (string) s));
			Assert.Equal ((string) placed ["Id"], (string) catalog ["Orders"] [0] ["Id"]);
		}

		[Fact]
		public async Task AShopStoresPaidOrderEntersAsASaleOnce ()
		{
			SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig ();
			config.BaseUrl = marketUrl;
			config.CommitChanges ();
			SelveTorStore.SaveAll (new [] { new SelveTorStore { Name = "Ana's shop", User = "ana@shop.example", Password = "pw", LocationId = 1, PaymentTypeId = 3 } });
			Item pizza = new Item { Code = "P1", Name = "Pizza", PriceOut = 10 }.CommitChanges ();
			Post ($"{marketUrl}/admin/catalogs/cat-1/orders", "{\"Status\":\"Confirmed\",\"Products\":[{\"ProductCode\":\"P1\",\"Quantity\":3,\"Price\":9}],\"TotalPrice\":27}");

			Assert.Equal ((1, 0), (await SelveTorSync.SyncAllAsync (null)).Select (r => (r.OrdersImported, r.OrdersSkipped)).Single ());
			Assert.Equal ((0, 1), (await SelveTorSync.SyncAllAsync (null)).Select (r => (r.OrdersImported, r.OrdersSkipped)).Single ());

			Sale sale = Sale.GetById (1);
			Assert.Equal ((pizza.Id, 3.0, 27.0), (sale.Details.Single ().ItemId, sale.Details [0].Quantity, sale.Total));
			Assert.Equal ((3L, 27.0), Payment.GetForOperation (Warehouse.Data.OperationType.Sale, 1).Select (p => (p.TypeId, p.Quantity)).Single ());
		}

		[Fact]
		public async Task TheCloudGatewaysLinkIsRefusedByItsValidatorUntilPaid ()
		{
			CloudEPaymentManager cloud = PresentationDomain.ePaymentsManagers.OfType<CloudEPaymentManager> ().Single ();
			long cash = PaymentType.GetAll ().First ().Id;
			EditInSettingsDialog (cloud, 0, ("txtClientId", "shop"), ("txtClientSecret", "s3cret"));
			Sale sale = NewSale ();

			Assert.True (await cloud.GeneratePaymentLink (new Dictionary<string, object> { { "sale", sale }, { "order", null } }));
			string lot = sale.Details [0].Lot;
			Assert.StartsWith ("EP-", lot);
			Assert.StartsWith (gateway.Value, BusinessDomain.DeviceManager.QrUrl);

			IPaymentValidator validator = PresentationDomain.PaymentValidators.OfType<PaymentValidator3> ().Single ();
			PaymentWindow window = new PaymentWindow { Operation = sale };
			BindList<Payment> payments = new BindList<Payment> { new Payment () };
			bool? unpaid = null;
			Window before = Gui.Get (() => DialogBase.TopWindow);
			Gui.Start (() => unpaid = validator.Validate (window, payments, 0, 146, cash));
			Gui.WaitFor (() => DialogBase.TopWindow != before);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => unpaid != null);
			Assert.False (unpaid);

			Post ($"{gateway.Value}admin/payment-links/{lot}/paid", "{}");
			Assert.True (Gui.Get (() => validator.Validate (window, payments, 0, 146, cash)));
		}

		/// <summary>Settings > ePayments' Edit of the manager: enabled, the texts typed, the payment type of the row; OK.</summary>
		private static void EditInSettingsDialog (EPaymentManager manager, int paymentTypeRow, params (string entry, string text) [] texts)
		{
			ResponseType? response = null;
			Gui.Start (() => response = manager.ShowSettingsDialog ());
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Window settings = Gui.Get (() => DialogBase.TopWindow);
			T Find<T> (string name) where T : Widget => Gui.Descendants (DialogBase.TopWindow).OfType<T> ().First (w => w.Name == name);
			Gui.Run (() => {
				Find<CheckButton> ("chkEnable").Active = true;
				foreach ((string entry, string text) in texts)
					Find<Entry> (entry).Text = text;
			});
			Gui.Start (() => Find<Button> ("btnPaymentTypeUsed").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow != settings);
			Gui.Run (() => {
				Find<Warehouse.Component.ListView.ListView> ("grid").Selection.Select (paymentTypeRow);
				((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok);
			});
			Gui.WaitFor (() => DialogBase.TopWindow == settings);
			Gui.Run (() => Find<Button> ("btnOK").Click ());
			Gui.WaitFor (() => response != null);
			Assert.Equal (ResponseType.Ok, response);
			manager.CommitChanges ();
		}
	}
}
