/*
 * Tests the cash book, the document pages, reports and transformations, each over a fresh database
 * from DatabaseTest. The constructor signs in as the default admin and adds the item Bread, bought
 * at 1 and sold at 2, and a second location, Safe. Actions that open modal dialogs are started
 * with Gui.Start. The test then polls with Gui.WaitFor until the wanted window is
 * DialogBase.TopWindow and works inside it with Gui.Run, finding widgets by their Name. Dispose
 * clears the close-of-operations date that some tests move to today.
 */
using System.Linq;
using App;
using CashBookExtensions;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.CashBook
{
	/// <summary>The cash book, documents and transformations of 027, driven through its own pages and dialogs.</summary>
	public class CashBookTests : DatabaseTest
	{
		private readonly Item bread;

		public CashBookTests ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			bread = new Item { Code = "B", Name = "Bread", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
			// Safe gets the same currency as location 1 and is the target location of the transfer
			// tests.
			new Location { Code = "2", Name = "Safe", CurrencyId = Location.GetById (1).CurrencyId }.CommitChanges ();
		}

		private static T Find<T> (Widget root, string name) where T : Widget
		{
			// First throws when no descendant of that type has the name, so a renamed widget fails
			// the test at this lookup.
			return Gui.Descendants (root).OfType<T> ().First (w => w.Name == name);
		}

		/// <summary>
		/// Searches whichever dialog is on top at the moment of the call, so it must run after that
		/// dialog has appeared.
		/// </summary>
		private static T InDialog<T> (string name) where T : Widget => Find<T> (DialogBase.TopWindow, name);

		[Fact]
		public void AnEntrySavedThroughItsDialogShowsInTheBalanceAndAnEmptyAmountIsRefused ()
		{
			CashBookReportPage page = Gui.Get (() => new CashBookReportPage ());
			// Clicking New opens the entry dialog modally, so the click is only started and the
			// test polls for the dialog's window.
			Gui.Start (() => Find<Button> (page, "btnNew").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewCashBookEntry");
			Window entry = Gui.Get (() => DialogBase.TopWindow);
			Gui.Run (() => {
				InDialog<Entry> ("txtLocation").Text = "Default location";
				InDialog<Button> ("btnOK").Click ();
			});
			// An empty amount: the message comes up, and after it the entry again.
			Gui.WaitFor (() => DialogBase.TopWindow != entry && DialogBase.TopWindow != null);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => DialogBase.TopWindow == entry && entry.Visible);
			// The count is read on the GUI thread through Gui.Get; the refused save must leave the
			// cashbook table empty.
			Assert.Equal (0L, Gui.Get (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM cashbook")));

			Gui.Run (() => {
				InDialog<Entry> ("txtAmount").Text = "100";
				InDialog<Button> ("btnOK").Click ();
			});
			Gui.WaitFor (() => !entry.Visible);
			// The end balance must show 100 formatted as a sale price. The single saved entry is
			// income at location 1, the Default location picked by name.
			Assert.Equal (Currency.ToString (100, PriceType.Sale), Gui.Get (() => Find<Label> (page, "lblEndValue").Text));
			CashBookEntry saved = Assert.Single (CashBookEntry.GetAll (null));
			Assert.Equal ((100.0, 1L, TurnoverDirection.Income), (saved.Amount, saved.LocationId, saved.PaymentDirection));
		}

		public override void Dispose ()
		{
			// Resetting the close date to MinValue lets later tests save documents of any date.
			BusinessDomain.SetCloseOperationsDatetime (System.DateTime.MinValue);
			base.Dispose ();
		}

		[Fact]
		public void SaveAndNewRefusesAnEntryDatedBeforeTheCloseOfOperations ()
		{
			// With today as the close date, the entry dated yesterday lies in the closed period.
			BusinessDomain.SetCloseOperationsDatetime (BusinessDomain.Today);
			CashBookReportPage page = Gui.Get (() => new CashBookReportPage ());
			Gui.Start (() => Find<Button> (page, "btnNew").Click ());
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewCashBookEntry");
			Window entry = Gui.Get (() => DialogBase.TopWindow);
			Gui.Run (() => {
				InDialog<Entry> ("txtDate").Text = BusinessDomain.GetFormattedDate (BusinessDomain.Today.AddDays (-1));
				InDialog<Entry> ("txtLocation").Text = "Default location";
				InDialog<Entry> ("txtAmount").Text = "100";
			});
			Gui.Start (() => InDialog<Button> ("btnSaveAndNew").Click ());
			// The refusal (or, without the check, the note that it was saved) comes up, and after it the entry again.
			Gui.WaitFor (() => DialogBase.TopWindow != entry && DialogBase.TopWindow != null);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => DialogBase.TopWindow == entry && entry.Visible);
			// The count is taken before Cancel, so it measures only the Save and New attempt.
			long saved = Gui.Get (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM cashbook"));
			// Cancel closes the entry dialog that is still open and ends its modal loop before the
			// test returns.
			Gui.Run (() => InDialog<Button> ("btnCancel").Click ());
			Gui.WaitFor (() => !entry.Visible);
			Assert.Equal (0L, saved);
		}

		[Fact]
		public void TheMonthlySummaryPutsTheLastDaysOfJanuaryInJanuarysRow ()
		{
			// A single income entry of 10 late in January, at location 1.
			new CashBookEntry { Date = new System.DateTime (2025, 1, 30), Amount = 10, LocationId = 1, UserId = 1, TurnoverType = TurnoverType.EntryIncome }.CommitChanges ();
			static DataQuery Period (System.DateTime from, System.DateTime to) =>
				new DataQuery (new DataFilter (DataFilterLogic.InRange, DataField.Date) { Values = new object [] { from, to } });
			// The page opens on the period it was last refreshed with.
			Warehouse.Presentation.Reporting.DocumentQueryState.SetByClass (typeof (System.DateTime).FullName, Period (new System.DateTime (2025, 1, 1), new System.DateTime (2025, 3, 31)));
			try {
				System.Data.DataTable summary = Gui.Get (() => {
					CashBookReportPage page = new CashBookReportPage ();
					// Switching the page to monthly rows rebuilds the summary list, which is then
					// read back as a DataTable.
					Find<ToggleButton> (page, "tbtnMonthly").Active = true;
					return Gui.Descendants (Find<ScrolledWindow> (page, "scwSummary")).OfType<Warehouse.Component.ListView.ListView> ().Single ().ToDataTable (false);
				});
				// Rows of March, February and January, newest first (as printed).
				Assert.Equal (new [] { 0.0, 0, 10 }, summary.Rows.Cast<System.Data.DataRow> ().Select (r => double.Parse ((string) r ["Income"])));
			} finally {
				// Puts the remembered period back to today, so pages opened by other tests do not
				// start on the months set here.
				Warehouse.Presentation.Reporting.DocumentQueryState.SetByClass (typeof (System.DateTime).FullName, Period (BusinessDomain.Today, BusinessDomain.Today));
			}
		}

		[Fact]
		public void ATransferWritesTwoLinkedEntriesThatAreDeletedAsAPair ()
		{
			TransferCashBookDialog dialog = Gui.Get (() => new TransferCashBookDialog (null, null));
			ResponseType? response = null;
			// Run is modal, so it is started and its response recorded; the test later polls for
			// that response.
			Gui.Start (() => response = dialog.Run ());
			Gui.WaitFor (() => DialogBase.TopWindow == dialog.DialogControl);
			Gui.Run (() => {
				InDialog<Entry> ("txtDesc").Text = "To the safe";
				InDialog<Entry> ("txtLocation1").Text = "Default location";
				InDialog<Entry> ("txtLocation2").Text = "Safe";
				InDialog<Entry> ("txtAmount").Text = "40";
				InDialog<Entry> ("txtAmount2").Text = "40";
				InDialog<Button> ("btnOK").Click ();
			});
			Gui.WaitFor (() => response != null);
			Assert.Equal (ResponseType.Ok, response);
			// The dialog itself saves nothing. The from entry is committed together with the to
			// entry after the dialog closes.
			Gui.Run (() => dialog.GetFromEntry ().CommitTransferChanges (dialog.GetToEntry ()));

			CashBookEntry [] pair = CashBookEntry.GetAll (null).ToArray ();
			Assert.Equal (2, pair.Length);
			// Both entries share one SrcDocId that starts with TR-. Ordered by location, location
			// 1 pays out 40 and Safe takes in 40, so the balance up to tomorrow is 40 − 40 = 0.
			Assert.StartsWith ("TR-", pair [0].SrcDocId);
			Assert.Equal (pair [0].SrcDocId, pair [1].SrcDocId);
			Assert.Equal (new [] { TurnoverDirection.Expense, TurnoverDirection.Income }, pair.OrderBy (e => e.LocationId).Select (e => e.PaymentDirection));
			Assert.Equal (0, BusinessDomain.DataAccessProvider.GetCashbookBalance (BusinessDomain.Today.AddDays (1), null, null));
			Assert.Equal (pair [1].Number, pair [0].GetCashBookEntryTansferPart2 ().Number);

			// Deleting by the shared id removes both halves of the transfer.
			Assert.True (CashBookEntry.DeleteTransfer (pair [0].SrcDocId));
			Assert.Empty (CashBookEntry.GetAll (null));
			Gui.Run (dialog.Dispose);
		}

		private static DocumentOperation Document (OperationType type, long id)
		{
			return (DocumentOperation) DocumentOperation.GetById (type, id);
		}

		[Fact]
		public void AWriteOffSavedThroughItsPageTakesItsLinesOutOfStockAndItsReportListsThem ()
		{
			// Negative availability lets stock go out with none bought in; without it these saves
			// could be refused.
			BusinessDomain.AppConfiguration.AllowNegativeAvailability = true;
			Gui.Run (() => {
				App.ConsignmentsReport page = new App.ConsignmentsReport ();
				page.AddLine (bread, 2);
				page.AddLine (bread, 3);
				Assert.True (page.Save ());
			});

			DocumentOperation saved = Document (OperationType.WriteOff, 1);
			// Two lines of 2 and 3 take 5 out of stock, so the bread stock sums to −5 and the
			// write-off report has two rows.
			Assert.Equal (new [] { 2.0, 3.0 }, saved.Details.Select (d => d.Quantity));
			Assert.Equal (-5, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM store WHERE GoodID = @item", new DbParam ("item", bread.Id)));
			DataQueryResult report = new WriteOffReport ().ExecuteReport (false);
			Assert.Equal (2, report.Result.Count);
		}

		[Fact]
		public void ATransferSavedThroughItsPageTakesItsLinesOutOfTheSourceAndIntoTheTarget ()
		{
			BusinessDomain.AppConfiguration.AllowNegativeAvailability = true;
			long safe = Location.GetAll ().Single (l => l.Name == "Safe").Id;
			Gui.Run (() => {
				// As a transformation into a transfer (Transfer out) opens it
				Warehouse.Presentation.WbpOperationBase page = Warehouse.Presentation.WbpOperationFactory.Create (OperationType.Transfer);
				page.AddLine (bread, 2);
				((Transfer) page.Operation).TargetLocationId = safe;
				Assert.True (page.Save ());
			});

			// Bread leaves location 1 (−2) and arrives at Safe (+2).
			Assert.Equal ((-2.0, 2.0), (Stock (bread, 1), Stock (bread, safe)));
		}

		/// <summary>
		/// Saves an offer of four breads through its page and returns its id, which is read inside
		/// the GUI call.
		/// </summary>
		private long SaveOffer ()
		{
			long id = 0;
			Gui.Run (() => {
				OfferPage page = new OfferPage ();
				page.AddLine (bread, 4);
				Assert.True (page.Save ());
				id = page.Operation.Id;
			});
			return id;
		}

		/// <summary>Transforms the offer into a sales order as the menu does, and saves the page it opens.</summary>
		private static Warehouse.Presentation.WbpOperationBase Transform (long offer, bool annul)
		{
			Warehouse.Presentation.WbpOperationBase shown = null;
			// FormShown passes the opened page as sender; keeping it lets the caller save that
			// page and return it.
			System.EventHandler remember = (o, e) => shown = (Warehouse.Presentation.WbpOperationBase) o;
			Warehouse.Presentation.WbpOperationBase.FormShown += remember;
			try {
				Gui.Run (() => {
					OperationTransformer.TransformOperations (new Operation [] { Document (OperationType.Offer, offer) }, OperationType.SalesOrder,
						OperationDetailsType.None, annul);
					Assert.True (shown.Save ());
				});
			} finally {
				// Unhooked in finally, so the static event does not keep this handler or call it
				// for later tests.
				Warehouse.Presentation.WbpOperationBase.FormShown -= remember;
			}
			return shown;
		}

		[Fact]
		public void AnOfferTransformedIntoASalesOrderKeepsItsLinesAndIsRecorded ()
		{
			long offer = SaveOffer ();
			Warehouse.Presentation.WbpOperationBase page = Transform (offer, false);

			Assert.IsType<SalesOrderPage> (page);
			DocumentOperation order = Document (OperationType.SalesOrder, page.Operation.Id);
			Assert.Equal ((bread.Id, 4.0), (order.Details.Single ().ItemId, order.Details.Single ().Quantity));
			// Without annul, the offer stays and one transformation row links the offer to the new
			// order.
			OperationTransformation row = Assert.Single (BusinessDomain.DataAccessProvider.ExecuteList<OperationTransformation> ("SELECT * FROM transformations"));
			Assert.Equal ((OperationType.Offer, offer, OperationType.SalesOrder, order.Id), (row.FromOperationType, row.FromOperationId, row.ToOperationType, row.ToOperationId));
			Assert.NotNull (Document (OperationType.Offer, offer));
		}

		[Fact]
		public void AnnullingSeveralOffersOneOfThemClosedAnnulsNone ()
		{
			long today = SaveOffer ();
			DocumentOperation older = new DocumentOperation (OperationType.Offer) { LocationId = 1, PartnerId = 1, Date = BusinessDomain.Today.AddDays (-1) };
			older.DetailsBase.Add (Line (older, bread, 1));
			older.Commit ();
			// Closing operations at today puts the offer dated yesterday in the closed period,
			// while today's offer is still open.
			BusinessDomain.SetCloseOperationsDatetime (BusinessDomain.Today);
			Warehouse.Presentation.WbpOperationBase shown = null;
			System.EventHandler remember = (o, e) => shown = (Warehouse.Presentation.WbpOperationBase) o;
			Warehouse.Presentation.WbpOperationBase.FormShown += remember;
			try {
				Gui.Run (() => OperationTransformer.TransformOperations (new Operation [] { Document (OperationType.Offer, today), Document (OperationType.Offer, older.Id) },
					OperationType.SalesOrder, OperationDetailsType.None, true));
			} finally {
				Warehouse.Presentation.WbpOperationBase.FormShown -= remember;
			}
			// The save brings up the refusal for the offer in the closed period.
			Gui.Start (() => shown.Save ());
			Assert.NotEmpty (Gui.AnswerMessages (1));

			// Both offers remain, so a refusal for one offer annuls neither.
			Assert.NotNull (Gui.Get (() => Document (OperationType.Offer, today)));
			Assert.NotNull (Gui.Get (() => Document (OperationType.Offer, older.Id)));
		}

		private double Stock (Item item, long? location = null)
		{
			// IFNULL turns the sum over no rows into 0. A null location makes the second condition
			// true, so the sum covers every location.
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM store WHERE GoodID = @item AND (@loc IS NULL OR ObjectID = @loc)",
				new DbParam ("item", item.Id), new DbParam ("loc", location));
		}

		[Fact]
		public void TradeScreenStockTakingAndComplexProductionOpenTheirPagesWhichMoveTheStock ()
		{
			Item flour = new Item { Code = "F", Name = "Flour", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
			// A purchase brings in 10 bread and 20 flour before any page is opened.
			Purchase purchase = new Purchase { LocationId = 1, PartnerId = 1 };
			purchase.DetailsBase.Add (Line (purchase, bread, 10));
			purchase.DetailsBase.Add (Line (purchase, flour, 20));
			purchase.Commit ();
			Gui.Run (() => {
				// As Operations > Trade screen, Stock-taking and Complex production open them.
				Warehouse.Presentation.WbpOperationBase counting = Warehouse.Presentation.WbpOperationFactory.Create (OperationType.AdminRevision);
				counting.AddLine (bread, 7);
				counting.AddLine (flour, 21);
				Assert.True (counting.Save ());
				Warehouse.Presentation.WbpOperationBase sale = Warehouse.Presentation.WbpOperationFactory.Create (OperationType.Sale);
				sale.AddLine (bread, 2);
				sale.AddLine (flour, 1);
				Assert.True (sale.Save ());
				Warehouse.Presentation.WbpOperationBase production = Warehouse.Presentation.WbpOperationFactory.Create (OperationType.ComplexProducing);
				production.AddLine (flour, 4);
				// Ticking chkProducts makes the following lines products: the flour line is
				// consumed and the 3 bread are produced, as the stock totals below show.
				Gui.Descendants (production).OfType<CheckButton> ().Single (c => c.Name == "chkProducts").Active = true;
				production.AddLine (bread, 3);
				Assert.True (production.Save ());
			});

			// Counting 7 bread against 10 in stock records −3; counting 21 flour against 20
			// records +1.
			Assert.Equal (new [] { -3.0, 1.0 }, Document (OperationType.AdminRevision, 1).Details.Select (d => d.Quantity));
			// Bread: 7 counted − 2 sold + 3 produced = 8. Flour: 21 counted − 1 sold − 4 consumed
			// = 16.
			Assert.Equal ((7 - 2 + 3, 21 - 1 - 4), (Stock (bread), Stock (flour)));
		}

		[Fact]
		public void AConsignmentSaleAndReturnSavedOnTheirPagesReduceTheConsigneesDebt ()
		{
			BusinessDomain.AppConfiguration.AllowNegativeAvailability = true;
			// Ten breads go out on consignment to partner 1. Selling 3 and returning 1 must leave
			// 6 in the debt report.
			Buffers.ConsignmentOperation consignment = new Buffers.ConsignmentOperation { LocationId = 1, PartnerId = 1 };
			consignment.DetailsBase.Add (Line (consignment, bread, 10));
			consignment.Commit ();
			Gui.Run (() => {
				MenuIds sale = new MenuIds ();
				sale.SetPartner (Partner.GetById (1));
				sale.AddLine (bread, 3);
				Assert.True (sale.Save ());
				ConsignmentReturnPage back = new ConsignmentReturnPage ();
				back.SetPartner (Partner.GetById (1));
				back.AddLine (bread, 1);
				Assert.True (back.Save ());
			});

			DataQueryResult debt = new ConsigneesDebtReport ().ExecuteReport (false);
			Assert.Equal (10.0 - 3 - 1, System.Convert.ToDouble (Assert.Single (debt.Result) [System.Array.IndexOf (debt.Columns, "StoreQuantity")]));
		}

		[Fact]
		public void APurchaseOrderReportShowsItsLinesAtThePurchasePrice ()
		{
			DocumentOperation order = new DocumentOperation (OperationType.PurchaseOrder) { LocationId = 1, PartnerId = 1 };
			order.DetailsBase.Add (Line (order, bread, 12));
			order.Commit ();

			// One order line of 12 breads at purchase price 1 gives an order total of 12.
			DataQueryResult report = new PurchaseOrderReport ().ExecuteReport (false);
			Warehouse.Data.Model.LazyTableDataRow row = Assert.Single (report.Result);
			Assert.Equal (12.0, System.Convert.ToDouble (row [System.Array.IndexOf (report.Columns, "OperationTotal")]));
			Assert.Equal (1.0, System.Convert.ToDouble (row [System.Array.IndexOf (report.Columns, "PriceIn")]));
		}

		[Fact]
		public void ADocumentReportListsTheDocumentsOfItsPeriodOnly ()
		{
			DocumentOperation order = new DocumentOperation (OperationType.PurchaseOrder) { LocationId = 1, PartnerId = 1 };
			order.DetailsBase.Add (Line (order, bread, 12));
			order.Commit ();
			PurchaseOrderReport report = new PurchaseOrderReport ();
			Warehouse.Business.Reporting.FilterDateRange period = report.Filters.OfType<Warehouse.Business.Reporting.FilterDateRange> ().Single ();

			// A past month excludes the order made today, while the Today range includes it.
			period.SetRange (new System.DateTime (2025, 1, 1), new System.DateTime (2025, 1, 31));
			Assert.Empty (report.ExecuteReport (true).Result);
			period.SetDateRange (Warehouse.Business.Reporting.FilterDateRange.DateRanges.Today);
			Assert.Single (report.ExecuteReport (true).Result);
		}

		[Fact]
		public void ADocumentReportsPartnerAndManagerFiltersListTheirDocumentsOnly ()
		{
			Partner client = new Partner { Name = "Shop client", TaxNumber = "123456789" }.CommitChanges ();
			User maria = new User { Code = "2", Name = "Maria" }.CommitChanges ();
			foreach ((long partner, long user) in new [] { (1L, 1L), (client.Id, maria.Id) }) {
				DocumentOperation order = new DocumentOperation (OperationType.PurchaseOrder) { LocationId = 1, PartnerId = partner, UserId = user };
				order.DetailsBase.Add (Line (order, bread, 12));
				order.Commit ();
			}
			PurchaseOrderReport report = new PurchaseOrderReport ();

			foreach (DataFilterLabel label in new [] { DataFilterLabel.Partner, DataFilterLabel.Manager }) {
				// Every filter is switched off each round, so only the filter under test applies;
				// both rounds must return only the client's order.
				foreach (Warehouse.Business.Reporting.FilterBase filter in report.Filters)
					filter.Logic = DataFilterLogic.None;
				Warehouse.Business.Reporting.FilterBase find = report.Filters.Single (f => f.Label == label);
				find.Logic = DataFilterLogic.Contains;
				find.Values = new object [] { label == DataFilterLabel.Partner ? client.Name : maria.Name };
				DataQueryResult result = report.ExecuteReport (true);
				Assert.Equal ("Shop client", Assert.Single (result.Result) [System.Array.IndexOf (result.Columns, "PartnerName")]);
			}
		}

		[Fact]
		public void TheConsignmentsReportOfTheReportsMenuListsAConsignmentsLines ()
		{
			Buffers.ConsignmentOperation consignment = new Buffers.ConsignmentOperation { LocationId = 1, PartnerId = 1 };
			consignment.DetailsBase.Add (Line (consignment, bread, 10));
			consignment.Commit ();
			// Initialising the launcher against a main window adds the consignments report to the
			// reports tree that is searched below.
			Gui.Run (() => new ConsignmentMenuLauncher ().Initialize (new Warehouse.Presentation.FrmMain ("#000000")));

			DataQueryResult report = Warehouse.Presentation.PresentationDomain.ReportsTree.FindNode (MenuItems.MnuRepConsignments).CreateReport ().ExecuteReport (false);
			Assert.Equal (10.0, System.Convert.ToDouble (Assert.Single (report.Result) [System.Array.IndexOf (report.Columns, "StoreQuantity")]));
		}

		[Fact]
		public void ThePrintoutOfADocumentHasItsLinesAndTotalsInThePricesItsTypeShows ()
		{
			Item milk = new Item { Code = "M", Name = "Milk", PriceIn = 3, PriceOut = 5 }.CommitChanges ();
			DocumentOperation order = new DocumentOperation (OperationType.PurchaseOrder) { LocationId = 1, PartnerId = 1 };
			Sale sale = new Sale { LocationId = 1, PartnerId = 1 };
			foreach (Operation document in new Operation [] { order, sale }) {
				document.DetailsBase.Add (Line (document, bread, 2));
				document.DetailsBase.Add (Line (document, milk, 3));
			}

			SaleReceipt orderPrint = new SaleReceipt (order);
			// The order prints at purchase prices, 2×1 + 3×3 = 11, with two lines. The sale prints
			// at sale prices, 2×2 + 3×5 = 19.
			Assert.Equal ((2 * 1 + 3 * 3.0, 2), (orderPrint.Total, orderPrint.ReceiptDetails.Count));
			Assert.Equal (2 * 2 + 3 * 5.0, new SaleReceipt (sale).Total);
			Assert.Contains ("Milk", PrintPreview.Render (orderPrint));
		}

		private static OperationDetail Line (Operation document, Item item, double quantity)
		{
			// Builds the detail type held by the document's generic DetailsBase list; true allows
			// a non-public parameterless constructor.
			OperationDetail line = (OperationDetail) System.Activator.CreateInstance (document.DetailsBase.GetType ().GetGenericArguments () [0], true);
			line.SetItem (item);
			line.Quantity = quantity;
			return line;
		}

		[Fact]
		public void AnnulTransformationAnnulsTheSourceAndRecordsNothing ()
		{
			long offer = SaveOffer ();
			Warehouse.Presentation.WbpOperationBase page = Transform (offer, true);

			// Annulling keeps the new order with its line but removes the offer and records no
			// transformation row.
			Assert.Single (Document (OperationType.SalesOrder, page.Operation.Id).Details);
			Assert.Null (Document (OperationType.Offer, offer));
			Assert.Empty (BusinessDomain.DataAccessProvider.ExecuteList<OperationTransformation> ("SELECT * FROM transformations"));
		}
	}
}
