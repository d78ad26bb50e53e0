/*
 * Runs the waybill queue, the form's submit and the incoming import against a local
 * RsGeWaybillService host. The host is started for each test on a free port, with a fixed user,
 * password and tax number. The constructor points the add-in's service URL at the host, resets
 * RsGeConfig, stores the matching password and hooks the handler for committed operations. Dispose
 * undoes these steps in reverse, so no handler or host outlives a test. The tests queue sends or
 * cancels, drain what is due with ProcessDueAsync, and check each operation's waybill row for its
 * state and its pending and failed flags.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using ValtaTro.RsGe;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.RsGe;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.RsGe
{
	/// <summary>The RS.GE queue, the waybill form's submit and the import, against the RsGeService stand-in.</summary>
	public class RsGeTests : DatabaseTest
	{
		private readonly WebApplication service;
		private readonly string url;

		public RsGeTests ()
		{
			// Port 0 picks a free port. The URL is read from Urls only after the host has started.
			service = RsGeWaybillService.RsGeServiceHost.Create (new [] { "--Port", "0", "--User", "shop", "--Password", "secret", "--Tin", "206322102" });
			// A constructor cannot await, so the start blocks until the host listens.
			service.StartAsync ().GetAwaiter ().GetResult ();
			url = service.Urls.First ();
			((RsGeServiceSettings) BusinessDomain.AppConfiguration.Addins [typeof (RsGeServiceSettings)]).ServiceUrl = url + "/WayBillService";
			// RsGeConfig is reset after the URL changes and before SetPassword reads
			// RsGeConfig.Current.
			RsGeConfig.Reset ();
			SetPassword ("secret");
			Operation.Committed += RsGeService.OnOperationCommitted;
		}

		public override void Dispose ()
		{
			Operation.Committed -= RsGeService.OnOperationCommitted;
			service.StopAsync ().GetAwaiter ().GetResult ();
			RsGeConfig.Reset ();
			base.Dispose ();
		}

		/// <summary>
		/// The user "shop" matches the host's --User. Only "secret" matches its --Password.
		/// </summary>
		private static void SetPassword (string password)
		{
			RsGeConfig config = RsGeConfig.Current;
			config.ServiceUser = "shop";
			config.SetPassword (password);
			config.CommitChanges ();
		}

		/// <summary>
		/// Commits 3 kg of cement at 12, for 36. The buyer's tax number is the one value the tests
		/// vary.
		/// </summary>
		private static Sale CommitSale (string buyerTin)
		{
			Partner buyer = new Partner { Name = "Buyer Ltd", TaxNumber = buyerTin }.CommitChanges ();
			Item item = new Item { Name = "Cement", MUnit = "kilogram", PriceOut = 12 }.CommitChanges ();
			Sale sale = new Sale { PartnerId = buyer.Id, LocationId = 1 };
			SaleDetail line = new SaleDetail ();
			line.SetItem (item);
			line.Quantity = 3;
			line.PriceOut = 12;
			sale.Details.Add (line);
			sale.Commit ();
			return sale;
		}

		[Fact]
		public async Task CommittedSale_IsSentAsWaybill_ThenCancelled ()
		{
			OperationCommittedEventArgs offered = null;
			Action<OperationCommittedEventArgs, RsGeConfig> offer = (args, config) => offered = args;
			// The handler is removed in finally, so it never outlives this commit, even if the
			// commit throws.
			RsGeService.NewDocumentCommitted += offer;
			Sale sale;
			try {
				sale = CommitSale ("123456789");
			} finally {
				RsGeService.NewDocumentCommitted -= offer;
			}
			Assert.Equal (sale.Id, offered?.Id);

			// The waybill form's OK, with what it proposes.
			RsGeWaybillDetails details = WaybillBuilder.Defaults (sale, OperationType.Sale, RsGeConfig.Current);
			details.WaybillType = 3;
			// Submit only queues the waybill: the row stays pending until ProcessDueAsync sends
			// it.
			RsGeUploadDialog.Submit (OperationType.Sale, sale.Id, sale, details);
			Assert.True (RsGeWaybill.Get (OperationType.Sale, sale.Id).Pending);

			RsGeService.RunResult result = await RsGeService.ProcessDueAsync ();
			Assert.Empty (result.Errors);
			RsGeWaybill row = RsGeWaybill.Get (OperationType.Sale, sale.Id);
			Assert.Equal (RsGeState.Active, row.State);
			Assert.False (row.Pending);
			Assert.False (string.IsNullOrEmpty (row.WaybillNumber));
			// A PDF file begins with the bytes %PDF.
			Assert.Equal ("%PDF", Encoding.ASCII.GetString ((await RsGeConfig.Current.CreateClient ().GetPdfAsync (row.WaybillId, default)).Take (4).ToArray ()));

			// The cancel is only queued. The next ProcessDueAsync carries it out.
			RsGeService.RequestCancel (row);
			await RsGeService.ProcessDueAsync ();
			Assert.Equal (RsGeState.Cancelled, RsGeWaybill.Get (OperationType.Sale, sale.Id).State);
		}

		[Fact]
		public async Task FailedSend_WaitsForItsNextAttempt_AndIsSentWhenRequestedAgain ()
		{
			SetPassword ("wrong");
			// With the wrong password the client is refused, and the message names the password.
			RsGeException refused = await Assert.ThrowsAsync<RsGeException> (() => RsGeConfig.Current.CreateClient ().CheckServiceUserAsync ());
			Assert.Contains ("password", refused.Message);

			Sale sale = CommitSale ("01234567891");
			RsGeService.RequestSend (OperationType.Sale, sale.Id, sale.LocationId);
			// The failed send is reported once. The row stays pending but is held back until a
			// NextAttempt that lies in the future.
			RsGeService.RunResult result = await RsGeService.ProcessDueAsync ();
			Assert.Single (result.Errors);
			RsGeWaybill row = RsGeWaybill.Get (OperationType.Sale, sale.Id);
			Assert.True (row.Failed && row.Pending);
			Assert.True (row.NextAttempt > BusinessDomain.Now);

			SetPassword ("secret");
			// The row is not yet due, so this run skips it and it stays failed, even with the
			// right password.
			await RsGeService.ProcessDueAsync ();
			Assert.True (RsGeWaybill.Get (OperationType.Sale, sale.Id).Failed);

			// The journal's "Send now" queues the failed rows again.
			RsGeWaybill.Request (row.OperationType, row.Acct, row.LocationId, row.Action);
			// Once queued again, the row is sent and becomes active.
			result = await RsGeService.ProcessDueAsync ();
			Assert.Empty (result.Errors);
			row = RsGeWaybill.Get (OperationType.Sale, sale.Id);
			Assert.False (row.Failed);
			Assert.Equal (RsGeState.Active, row.State);
		}

		[Fact]
		public async Task BuyerWithEightDigitTin_IsRefused ()
		{
			// An 8-digit buyer number is refused, while the 9-digit and 11-digit numbers in the
			// other tests are sent.
			Sale sale = CommitSale ("12345678");
			RsGeService.RequestSend (OperationType.Sale, sale.Id, sale.LocationId);
			await RsGeService.ProcessDueAsync ();
			RsGeWaybill row = RsGeWaybill.Get (OperationType.Sale, sale.Id);
			Assert.True (row.Failed);
			// WaybillId stays 0 because no waybill was created, and the error quotes the refused
			// number.
			Assert.Equal (0, row.WaybillId);
			Assert.Contains ("12345678", row.LastError);
		}

		private async Task AddSupplierWaybill (string tin, string name, string good)
		{
			using HttpClient http = new HttpClient ();
			// Posts one buyer waybill to the host's admin endpoint, with the shop's tax number as
			// the buyer: 10 units at 2.5, which makes 25.
			string body = "{\"sellerTin\":\"" + tin + "\",\"sellerName\":\"" + name + "\",\"buyerTin\":\"206322102\"," +
				"\"goods\":[{\"name\":\"" + good + "\",\"barCode\":\"4860001\",\"unitName\":\"piece\",\"quantity\":10,\"price\":2.5}]}";
			(await http.PostAsync (url + "/admin/buyer_waybills", new StringContent (body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode ();
		}

		[Fact]
		public async Task IncomingWaybill_ImportsAsPurchase_CreatingPartnerAndItem ()
		{
			await AddSupplierWaybill ("404404404", "Water Supplier", "Mineral water");
			await AddSupplierWaybill ("505505505", "Bakery", "Bread");
			RsGeClient client = RsGeConfig.Current.CreateClient ();
			var found = await client.GetBuyerWaybillsAsync (DateTime.Today.AddDays (-6), DateTime.Today.AddDays (1));
			Assert.Equal (2, found.Count);

			RsGeIncomingWaybill waybill = await client.GetWaybillAsync (found.Single (w => w.SellerTin == "404404404").Id);
			RsGeImport.Result result = RsGeImport.BuildPurchase (waybill, 1);
			Assert.True (result.PartnerCreated);
			Assert.Equal (new [] { "Mineral water" }, result.ItemsCreated);
			Assert.Equal ("Water Supplier", result.Purchase.PartnerName);
			// The total is 10 × 2.5 = 25, compared to 2 decimal places.
			Assert.Equal (25, result.Purchase.Total, 2);

			result.Purchase.Commit ();
			// RecordImport ties the purchase to the waybill, and GetImported maps the waybill's id
			// back to that purchase.
			RsGeWaybill.RecordImport (result.Purchase.Id, 1, waybill.Id, waybill.Number);
			Assert.Equal (result.Purchase.Id, RsGeWaybill.GetImported () [waybill.Id]);
			Assert.Empty ((await RsGeService.ProcessDueAsync ()).Errors);
			// After processing, the imported purchase's row is closed rather than sent.
			Assert.Equal (RsGeState.Closed, RsGeWaybill.Get (OperationType.Purchase, result.Purchase.Id).State);

			// The same supplier and goods again: found, not created.
			RsGeImport.Result again = RsGeImport.BuildPurchase (waybill, 1);
			Assert.False (again.PartnerCreated);
			Assert.Empty (again.ItemsCreated);
		}

		[Fact]
		public async Task AnImportedSupplierAndItsGoodsGetTheNextFreeCodes ()
		{
			// Code 7 is taken, so the imported good gets the next code, 8.
			new Item { Code = "7", Name = "Bread" }.CommitChanges ();
			await AddSupplierWaybill ("404404404", "Water Supplier", "Mineral water");
			RsGeClient client = RsGeConfig.Current.CreateClient ();
			var found = await client.GetBuyerWaybillsAsync (DateTime.Today.AddDays (-6), DateTime.Today.AddDays (1));
			RsGeImport.Result result = RsGeImport.BuildPurchase (await client.GetWaybillAsync (found.Single ().Id), 1);

			// The first start's partner keeps the lowest code, which the touch page takes as its default.
			Assert.Equal ("2", Partner.GetById (result.Purchase.PartnerId).Code);
			Assert.Equal ("8", result.Purchase.Details.Single ().ItemCode);
		}
	}
}
