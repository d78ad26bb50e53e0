/*
 * Exercises each warehouse document type end to end against the test database: two-line documents
 * are built from the bread and milk items, committed, reloaded by id, edited and committed again.
 * After each step the tests check stock, payments, cash book entries and receipts. The helpers
 * share the two items made in the constructor and read stock and log counts straight from the
 * tables with SQL. The tests also check that setting every quantity to zero deletes a document and
 * writes one log line. The stock close tests run ImportRecords with a cutoff two days back and
 * check the opening balances and write-offs it leaves.
 */
using System;
using System.Linq;
using App.Inventory;
using Buffers;
using PurchaseDetail = Buffers.PurchaseDetail;
using SaleReceipt = Buffers.SaleReceipt;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Operations
{
	/// <summary>
	/// The documents of 028 as the program joins them: made with two lines, saved, loaded back by id
	/// through the loaders their types register, edited and saved again; their stock, payments and
	/// cash book; the zero-total delete; the stock close.
	/// </summary>
	public class OperationsTests : DatabaseTest
	{
		private readonly Item bread;
		private readonly Item milk;

		public OperationsTests ()
		{
			// Every test starts logged in as the default administrator, because committing
			// documents below needs a logged user; the assertion stops the test at once if the
			// login fails.
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			// CommitChanges returns the saved item, so the fields hold items with database ids.
			// Price in and price out (1/2 for bread, 3/5 for milk) are the figures the expected
			// totals below are built from.
			bread = new Item { Code = "B", Name = "Bread", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
			milk = new Item { Code = "M", Name = "Milk", PriceIn = 3, PriceOut = 5 }.CommitChanges ();
		}

		/// <summary>
		/// Builds one document line of the requested detail type for an item. SetItem comes before
		/// the quantity so that the item's data is on the line before the quantity is set.
		/// </summary>
		private static T Line<T> (Item item, double quantity) where T : OperationDetail, new ()
		{
			T line = new T ();
			line.SetItem (item);
			line.Quantity = quantity;
			return line;
		}

		/// <summary>
		/// Builds an uncommitted document at location 1 and partner 1 with a bread line and a milk
		/// line, in that order. Tests index Details[0] as bread and Details[1] as milk. The default
		/// quantities 2 and 3 give, for example, a sale total of 2*2 + 3*5 = 19.
		/// </summary>
		private T TwoLines<T, TDetail> (double first = 2, double second = 3) where T : Operation<TDetail>, new () where TDetail : OperationDetail, new ()
		{
			T operation = new T { LocationId = 1, PartnerId = 1 };
			operation.Details.Add (Line<TDetail> (bread, first));
			operation.Details.Add (Line<TDetail> (milk, second));
			return operation;
		}

		private static double Stock (Item item)
		{
			// Adds up the store rows of the item over all locations. IFNULL turns the empty case
			// into 0, so an item that was never moved reads 0 rather than failing the conversion
			// to double.
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM store WHERE GoodID = @id", new DbParam ("id", item.Id));
		}

		private static T Reload<T> (Operation operation) where T : Operation
		{
			// Loads through the loader registered for the document's OperationType in
			// getByIdHandlers, the same way the program reloads a document by type and id. The
			// cast throws if the loader returns a different document class.
			return (T) Operation.getByIdHandlers [operation.OperationType] (operation.Id);
		}

		private static int LogLines ()
		{
			// Counts every row of the application log; tests take a count before an action and
			// compare it after.
			return BusinessDomain.DataAccessProvider.ExecuteScalar<int> ("SELECT COUNT(*) FROM applicationlog");
		}

		[Fact]
		public void SaleMovesStockAndZeroTotalDeletesIt ()
		{
			SaleOperation sale = TwoLines<SaleOperation, SaleDetail2> ();
			// A sale takes its quantities out of stock: 2 bread, starting from nothing, leaves -2.
			sale.Commit ();
			Assert.Equal (-2, Stock (bread));

			SaleOperation loaded = SaleOperation.GetById (sale.Id);
			Assert.Equal (new [] { 2d, 3d }, loaded.Details.Select (d => d.Quantity));
			// The reloaded total is priced at each item's PriceOut: 2*2 + 3*5 = 19.
			Assert.Equal (2 * 2 + 3 * 5, loaded.Total);
			Assert.Equal (2, new SaleReceipt2 (loaded).ReceiptDetails.Count);

			loaded.Details [0].Quantity = 5;
			// Committing a loaded document updates it in place: the id stays the same and stock
			// follows the new quantity, 5 instead of 2, rather than adding to the old movement.
			loaded.Commit ();
			Assert.Equal (-5, Stock (bread));
			Assert.Equal (sale.Id, loaded.Id);
			Assert.Equal (5, SaleOperation.GetById (sale.Id).Details [0].Quantity);

			int log = LogLines ();
			foreach (SaleDetail2 line in loaded.Details)
				line.Quantity = 0;
			// A commit with every quantity at zero removes the document instead of saving an empty
			// one. Its stock movement is undone and exactly one log line is written.
			loaded.Commit ();
			Assert.Null (SaleOperation.GetById (sale.Id));
			Assert.Equal (0, Stock (bread));
			Assert.Equal (log + 1, LogLines ());
		}

		[Fact]
		public void SaleWithPaymentsWritesPaymentsAndCashBook ()
		{
			SaleWithPayments sale = TwoLines<SaleWithPayments, Buffers.SaleDetail> ();
			// A single payment of 19 covers the whole sale total computed above.
			sale.Payments.Add (new Payment { Quantity = 19, TypeId = 1 });
			sale.Commit ();

			SaleWithPayments loaded = Reload<SaleWithPayments> (sale);
			Assert.Equal (19, loaded.Total);
			Assert.Equal (2, new Buffers.SaleReceipt (loaded).ReceiptDetails.Count);
			Payment payment = Assert.Single (Payment.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
			Assert.Equal (19, payment.Quantity);
			CashBookEntry entry = Assert.Single (CashBookEntry.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
			Assert.Equal (19, entry.Amount);
			// The test expects the cash book entry to carry the document's formatted number in its
			// description, so the entry can be traced back to the sale.
			Assert.Equal (TurnoverDirection.Expense, entry.PaymentDirection);
			Assert.Contains (sale.FormattedOperationNumber, entry.Description);

			loaded.Details [1].Quantity = 1;
			// The edited document is given back its stored payments before the commit. After the
			// commit the test still finds one payment and one cash book entry, so re-saving does
			// not duplicate them. The new total is 2*2 + 1*5 = 9.
			loaded.Payments.AddRange (Payment.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
			loaded.Commit ();
			Assert.Equal (9, Reload<SaleWithPayments> (sale).Total);
			Assert.Single (Payment.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
			Assert.Single (CashBookEntry.GetForOperation (OperationType.SalesPreInvoice, sale.Id));

			foreach (Buffers.SaleDetail line in loaded.Details)
				line.Quantity = 0;
			// The zero-total delete also removes the payments and cash book entries filed under
			// the sale's type and id.
			loaded.Commit ();
			Assert.Null (SaleWithPayments.GetById (sale.Id));
			Assert.Empty (Payment.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
			Assert.Empty (CashBookEntry.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
		}

		[Fact]
		public void SupplierReturnWritesPaymentsAndCashBook ()
		{
			SupplierReturnOperation back = TwoLines<SupplierReturnOperation, SupplierReturnDetail> ();
			back.Payments.Add (new Payment { Quantity = 11, TypeId = 1 });
			// A supplier return lowers stock like a sale, 2 bread leaving -2. Its cash book entry
			// is filed under GoodsInClient with the GoodsIn turnover type at the document's
			// location.
			back.Commit ();
			Assert.Equal (-2, Stock (bread));
			CashBookEntry entry = Assert.Single (CashBookEntry.GetForOperation (OperationType.GoodsInClient, back.Id));
			Assert.Equal (TurnoverType.GoodsIn, entry.TurnoverType);
			Assert.Equal (1, entry.LocationId);

			SupplierReturnOperation loaded = Reload<SupplierReturnOperation> (back);
			// Unlike the sale, this total is priced at PriceIn: 2*1 + 3*3 = 11.
			Assert.Equal (2 * 1 + 3 * 3, loaded.Total);
			loaded.Details [0].Quantity = 1;
			loaded.Commit ();
			Assert.Equal (-1, Stock (bread));
			Assert.Equal (1, Reload<SupplierReturnOperation> (back).Details [0].Quantity);
			Assert.Single (Payment.GetForOperation (OperationType.GoodsInClient, back.Id));
		}

		[Fact]
		public void PurchaseReturnWritesPaymentsWithoutCashBook ()
		{
			PurchaseReturn back = TwoLines<PurchaseReturn, PurchaseReturnDetail> ();
			back.Payments.Add (new Payment { Quantity = 11, TypeId = 2 });
			// A purchase return files its payment under SaleTransferBack but, unlike the supplier
			// return, the test expects no cash book entry for it.
			back.Commit ();
			Assert.Equal (-2, Stock (bread));
			Assert.Single (Payment.GetForOperation (OperationType.SaleTransferBack, back.Id));
			Assert.Empty (CashBookEntry.GetForOperation (OperationType.SaleTransferBack, back.Id));

			PurchaseReturn loaded = Reload<PurchaseReturn> (back);
			Assert.Equal (2, new OperationReceipt (loaded).ReceiptDetails.Count);
			loaded.Details [1].Quantity = 4;
			loaded.Commit ();
			// After editing the milk line to 4, milk stock reads -4. The edit replaced the earlier
			// movement of 3 instead of adding to it.
			Assert.Equal (-4, Stock (milk));
			Assert.Equal (4, Reload<PurchaseReturn> (back).Details [1].Quantity);
		}

		[Fact]
		public void InventoryAdjustmentKeepsStockAndZeroTotalDeletesIt ()
		{
			InventoryAdjustment adjustment = TwoLines<InventoryAdjustment, InventoryAdjustmentDetail> ();
			// An inventory adjustment records lines without moving stock, so bread stays at 0
			// after the commit.
			adjustment.Commit ();
			Assert.Equal (0, Stock (bread));

			InventoryAdjustment loaded = Reload<InventoryAdjustment> (adjustment);
			// Priced at PriceIn like the supplier return: 2*1 + 3*3 = 11.
			Assert.Equal (2 * 1 + 3 * 3, loaded.Total);
			loaded.Details [0].Quantity = 4;
			loaded.Commit ();
			Assert.Equal (4, Reload<InventoryAdjustment> (adjustment).Details [0].Quantity);

			int log = LogLines ();
			foreach (InventoryAdjustmentDetail line in loaded.Details)
				line.Quantity = 0;
			// Setting every quantity to zero deletes the adjustment and writes one log line, the
			// same as for a sale.
			loaded.Commit ();
			Assert.Null (InventoryAdjustment.GetById (adjustment.Id));
			Assert.Equal (log + 1, LogLines ());
		}

		[Fact]
		public void LocationTransferKeepsItsTargetInTheNote ()
		{
			LocationTransfer transfer = TwoLines<LocationTransfer, LocationTransferDetail> ();
			// The target location id and name are kept in the Note field: after reload the note
			// starts with "2" and contains "Shop".
			transfer.TargetLocationId = 2;
			transfer.TargetLocation = "Shop";
			transfer.Commit ();

			LocationTransfer loaded = Reload<LocationTransfer> (transfer);
			Assert.StartsWith ("2", loaded.Note);
			Assert.Contains ("Shop", loaded.Note);
			Assert.Equal (2, new LocationTransferReceipt (loaded).ReceiptDetails.Count);
			// The target is set again before the edit. The final check expects the note saved by
			// the edit to equal the note of the first save, so it is rebuilt the same way both
			// times.
			loaded.TargetLocationId = 2;
			loaded.TargetLocation = "Shop";
			loaded.Details [1].Quantity = 7;
			loaded.Commit ();

			LocationTransfer again = Reload<LocationTransfer> (transfer);
			Assert.Equal (7, again.Details [1].Quantity);
			Assert.Equal (transfer.Note, again.Note);
		}

		[Fact]
		public void ConsignmentSaleAndReturnFollowTheConsignment ()
		{
			// A consignment of 10 bread and 6 milk moves stock out: bread goes to -10. Each
			// reloaded line refers back to the consignment's own id.
			ConsignmentOperation consignment = TwoLines<ConsignmentOperation, ConsignmentLine> (10, 6);
			consignment.Commit ();
			Assert.Equal (-10, Stock (bread));
			ConsignmentOperation loaded = Reload<ConsignmentOperation> (consignment);
			Assert.All (loaded.Details, d => Assert.Equal (consignment.Id, d.ReferenceDocumentId));
			loaded.Details [1].Quantity = 8;
			loaded.Commit ();
			Assert.Equal (8, Reload<ConsignmentOperation> (consignment).Details [1].Quantity);

			SaleOperation2 sale = new SaleOperation2 { LocationId = 1, PartnerId = 1 };
			foreach (ConsignmentLine line in loaded.Details)
				sale.AppendDetail (line, true);
			sale.Details [0].Quantity = 4;
			sale.Details [1].Quantity = 0;
			sale.Commit ();
			SaleOperation2 sold = Reload<SaleOperation2> (sale);
			Assert.Single (sold.GetSale ().Details);

			PriceOutOperation back = new PriceOutOperation { LocationId = 1, PartnerId = 1 };
			// The consigned bread goes back through a PriceOutOperation for 1. Stock reaches -9,
			// which is -10 + 1: the consignment sale above left the store rows unchanged.
			back.AppendDetail (loaded.Details [0], true);
			back.Details [0].Quantity = 1;
			back.Commit ();
			Assert.Equal (-9, Stock (bread));
			Assert.Equal (1, Reload<PriceOutOperation> (back).Details [0].Quantity);

			// BuildConsignments fills in the remaining consigned quantity for a sale being edited.
			// The sale's own 4 is added back to what is left: 10 consigned - 4 sold - 1 returned +
			// 4 = 9 available to that line.
			ConsignmentOperation.BuildConsignments (sold, true);
			Assert.Equal (10 - 4 - 1 + 4, ((IConsignedItem) sold.Details [0]).RemainingConsignedQuantity);
			sold.Details [0].Quantity = 2;
			sold.Commit ();
			Assert.Equal (2, Reload<SaleOperation2> (sale).Details [0].Quantity);
		}

		[Fact]
		public void SaleWithPaymentsBooksAPaymentInTheCurrencyOfItsCashBookLocation ()
		{
			// The exchange rate of 2 is the figure the entry's amount is divided by below.
			Currency usd = new Currency { Name = "USD", ExchangeRate = 2 }.CommitChanges ();
			Location safe = new Location { Code = "2", Name = "Safe", CurrencyId = usd.Id }.CommitChanges ();
			SaleWithPayments sale = TwoLines<SaleWithPayments, Buffers.SaleDetail> ();
			// The payment names a cash book location whose currency is USD. Its 200 is booked
			// there as 200 / 2 = 100 at rate 2, not at the sale's own location 1.
			sale.Payments.Add (new Payment { Quantity = 200, TypeId = 1, CashBookLocationId = safe.Id });
			sale.Commit ();

			CashBookEntry entry = Assert.Single (CashBookEntry.GetForOperation (OperationType.SalesPreInvoice, sale.Id));
			Assert.Equal (safe.Id, entry.LocationId);
			Assert.Equal (100, entry.Amount);
			Assert.Equal (2, entry.CurrencyRate);
		}

		[Fact]
		public void StockCloseTurnsHistoryIntoOpeningBalances ()
		{
			// On the empty database a close at today returns 1, while the close below returns 0.
			// The test only requires these results.
			Assert.Equal (1, BusinessDomain.DataAccessProvider.ImportRecords (DateTime.Today, false, false, false, p => { }, s => { }));

			// The history before the cutoff is a purchase of 10 bread ten days back and a sale of
			// 3 five days back. A sale of 2 today falls after the cutoff.
			PurchaseOperation purchase = TwoLines<PurchaseOperation, PurchaseDetail> (10, 4);
			purchase.Date = DateTime.Today.AddDays (-10);
			purchase.Commit ();
			SaleOperation old = TwoLines<SaleOperation, SaleDetail2> (3, 1);
			old.Date = DateTime.Today.AddDays (-5);
			old.Commit ();
			SaleOperation recent = TwoLines<SaleOperation, SaleDetail2> (2, 1);
			recent.Commit ();

			int progress = 0;
			// Closing two days back reports progress at least once through the first callback.
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ImportRecords (DateTime.Today.AddDays (-2), false, false, false, p => progress++, s => { }));
			Assert.True (progress > 0);

			Func<string, double> scalar = sql => BusinessDomain.DataAccessProvider.ExecuteScalar<double> (sql, new DbParam ("id", bread.Id));
			// After the close, no row older than the cutoff remains except rows of type 4, which
			// the test treats as the opening balances.
			Assert.Equal (0, scalar ("SELECT COUNT(*) FROM operations WHERE OperType <> 4 AND Date < date('now', 'localtime', '-2 days')"));
			// Bread's opening balance is what the old history left: 10 purchased - 3 sold = 7.
			// Adding today's sale of 2 gives the remaining total and store stock of 5.
			Assert.Equal (7, scalar ("SELECT SUM(Sign * Qtty) FROM operations WHERE GoodID = @id AND OperType = 4"));
			Assert.Equal (5, scalar ("SELECT SUM(Sign * Qtty) FROM operations WHERE GoodID = @id"));
			Assert.Equal (5, Stock (bread));
			// Documents after the cutoff survive the close.
			Assert.NotNull (SaleOperation.GetById (recent.Id));
		}

		[Fact]
		public void StockCloseCorrectsEachGoodByItsOwnTotals ()
		{
			PurchaseOperation purchase = TwoLines<PurchaseOperation, PurchaseDetail> (10, 4);
			purchase.Date = DateTime.Today.AddDays (-10);
			purchase.Commit ();
			// The consignment five days back takes 3 bread and 2 milk out of the goods bought
			// earlier.
			ConsignmentOperation consignment = TwoLines<ConsignmentOperation, ConsignmentLine> (3, 2);
			consignment.Date = DateTime.Today.AddDays (-5);
			consignment.Commit ();
			SaleOperation sale = new SaleOperation { LocationId = 1, PartnerId = 1 };
			sale.Details.Add (Line<SaleDetail2> (bread, 2));
			sale.Commit ();

			// The close turns each good's consigned quantity into a write-off of its own: bread -3
			// and milk -2, not one combined figure. Today's sale of 2 bread, after the cutoff, is
			// not part of it.
			BusinessDomain.DataAccessProvider.ImportRecords (DateTime.Today.AddDays (-2), false, false, false, p => { }, s => { });

			Func<Item, double> writeOff = item => BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Sign * Qtty), 0) FROM operations WHERE GoodID = @id AND OperType = @type",
				new DbParam ("id", item.Id), new DbParam ("type", (int) OperationType.WriteOff));
			Assert.Equal (-3, writeOff (bread));
			Assert.Equal (-2, writeOff (milk));
		}

		[Fact]
		public void SaleBeyondStockIsRolledBackWhenNegativeStockIsNotAllowed ()
		{
			// With negative availability turned off, a sale of 2 bread with no stock must fail.
			// The flag is turned back on right after, so the remaining checks and later tests run
			// with negative stock allowed.
			BusinessDomain.AppConfiguration.AllowNegativeAvailability = false;
			SaleOperation sale = TwoLines<SaleOperation, SaleDetail2> ();
			Assert.Throws<InsufficientItemAvailabilityException> (() => sale.Commit ());
			BusinessDomain.AppConfiguration.AllowNegativeAvailability = true;
			// The failed commit leaves the document untouched: id -1, state New, no stock movement
			// and no rows in the operations table.
			Assert.Equal (-1, sale.Id);
			Assert.Equal (OperationState.New, sale.State);
			Assert.Equal (0, Stock (bread));
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<int> ("SELECT COUNT(*) FROM operations"));
		}
	}
}
