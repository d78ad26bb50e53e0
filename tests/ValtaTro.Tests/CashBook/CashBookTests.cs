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
			new Location { Code = "2", Name = "Safe", CurrencyId = Location.GetById (1).CurrencyId }.CommitChanges ();
		}

		private static T Find<T> (Widget root, string name) where T : Widget
		{
			return Gui.Descendants (root).OfType<T> ().First (w => w.Name == name);
		}

		private static T InDialog<T> (string name) where T : Widget => Find<T> (DialogBase.TopWindow, name);

		[Fact]
		public void AnEntrySavedThroughItsDialogShowsInTheBalanceAndAnEmptyAmountIsRefused ()
		{
			CashBookReportPage page = Gui.Get (() => new CashBookReportPage ());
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
			Assert.Equal (0L, Gui.Get (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM cashbook")));

			Gui.Run (() => {
				InDialog<Entry> ("txtAmount").Text = "100";
				InDialog<Button> ("btnOK").Click ();
			});
			Gui.WaitFor (() => !entry.Visible);
			Assert.Equal (Currency.ToString (100, PriceType.Sale), Gui.Get (() => Find<Label> (page, "lblEndValue").Text));
			CashBookEntry saved = Assert.Single (CashBookEntry.GetAll (null));
			Assert.Equal ((100.0, 1L, TurnoverDirection.Income), (saved.Amount, saved.LocationId, saved.PaymentDirection));
		}

		[Fact]
		public void ATransferWritesTwoLinkedEntriesThatAreDeletedAsAPair ()
		{
			TransferCashBookDialog dialog = Gui.Get (() => new TransferCashBookDialog (null, null));
			ResponseType? response = null;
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
			Gui.Run (() => dialog.GetFromEntry ().CommitTransferChanges (dialog.GetToEntry ()));

			CashBookEntry [] pair = CashBookEntry.GetAll (null).ToArray ();
			Assert.Equal (2, pair.Length);
			Assert.StartsWith ("TR-", pair [0].SrcDocId);
			Assert.Equal (pair [0].SrcDocId, pair [1].SrcDocId);
			Assert.Equal (new [] { TurnoverDirection.Expense, TurnoverDirection.Income }, pair.OrderBy (e => e.LocationId).Select (e => e.PaymentDirection));
			Assert.Equal (0, BusinessDomain.DataAccessProvider.GetCashbookBalance (BusinessDomain.Today.AddDays (1), null, null));
			Assert.Equal (pair [1].Number, pair [0].GetCashBookEntryTansferPart2 ().Number);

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
			BusinessDomain.AppConfiguration.AllowNegativeAvailability = true;
			Gui.Run (() => {
				ConsignmentsReport page = new ConsignmentsReport ();
				page.AddLine (bread, 2);
				page.AddLine (bread, 3);
				Assert.True (page.Save ());
			});

			DocumentOperation saved = Document (OperationType.WriteOff, 1);
			Assert.Equal (new [] { 2.0, 3.0 }, saved.Details.Select (d => d.Quantity));
			Assert.Equal (-5, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM store WHERE GoodID = @item", new DbParam ("item", bread.Id)));
			DataQueryResult report = new WriteOffReport ().ExecuteReport (false);
			Assert.Equal (2, report.Result.Count);
		}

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
			System.EventHandler remember = (o, e) => shown = (Warehouse.Presentation.WbpOperationBase) o;
			Warehouse.Presentation.WbpOperationBase.FormShown += remember;
			try {
				Gui.Run (() => {
					OperationTransformer.TransformOperations (new Operation [] { Document (OperationType.Offer, offer) }, OperationType.SalesOrder,
						OperationDetailsType.None, annul);
					Assert.True (shown.Save ());
				});
			} finally {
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
			OperationTransformation row = Assert.Single (BusinessDomain.DataAccessProvider.ExecuteList<OperationTransformation> ("SELECT * FROM transformations"));
			Assert.Equal ((OperationType.Offer, offer, OperationType.SalesOrder, order.Id), (row.FromOperationType, row.FromOperationId, row.ToOperationType, row.ToOperationId));
			Assert.NotNull (Document (OperationType.Offer, offer));
		}

		[Fact]
		public void AnnulTransformationAnnulsTheSourceAndRecordsNothing ()
		{
			long offer = SaveOffer ();
			Warehouse.Presentation.WbpOperationBase page = Transform (offer, true);

			Assert.Single (Document (OperationType.SalesOrder, page.Operation.Id).Details);
			Assert.Null (Document (OperationType.Offer, offer));
			Assert.Empty (BusinessDomain.DataAccessProvider.ExecuteList<OperationTransformation> ("SELECT * FROM transformations"));
		}
	}
}
