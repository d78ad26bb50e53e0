using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gtk;
using Retail.Sales;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.RetailSales
{
	/// <summary>019's retail sale page: lines typed in its grid and scanned, paid, kept as a draft and taken back; the trial's limits.</summary>
	public class RetailSalePageTests : DatabaseTest
	{
		/// <summary>The page as the keys typed in its grid, a scan and its buttons reach it.</summary>
		private class RetailPage : RetailSalePage
		{
			public Sale Sale => saleOperation;

			public ListView Grid => retailGrid;

			/// <summary>Types the text in the cell edited and presses Return (as the grid's entry passes the key on).</summary>
			public void Type (string text)
			{
				Entry editor = (Entry) typeof (ListView).GetField ("editor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (retailGrid);
				editor.Text = text;
				KeyPressEventArgs key = new KeyPressEventArgs { Args = new object [] { new Gdk.EventKey ((uint) Gdk.Key.Return, 0, 0) } };
				typeof (ListView).GetMethod ("OnEditorKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (retailGrid, new object [] { editor, key });
			}

			public void Pay () => OnFinishOperationClicked (btnFinishOperation, EventArgs.Empty);

			public void SaveDraft () => btnSaveDraft.Click (true);

			public void ShowDrafts () => btnShowDrafts.Click (true);

			public void Tap (Item item) => OnItemSelected (item, EventArgs.Empty);

			public void SendToTransfer () => btnTransferOrder.Click (true);

			public void Exit () => BtnClick_ExitPOS (null, EventArgs.Empty);
		}

		private Window window;

		private static void Scan (string code)
		{
			typeof (PresentationDomain).GetMethod ("OnBarcodeRecognized", BindingFlags.NonPublic | BindingFlags.Static).Invoke (null, new object [] { code });
		}

		private RetailPage OpenPage ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			PresentationDomain.PaymentValidators.Clear ();
			new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 }.CommitChanges ();
			RetailPage page = Gui.Get (() => new RetailPage ());
			Gui.Run (() => {
				window = new Window { Child = page, DefaultWidth = 1280, DefaultHeight = 800 };
				window.Present ();
			});
			// The grid edits the item of its first line once it is on the screen.
			Gui.WaitFor (() => page.Grid.EditedCell.IsValid);
			return page;
		}

		private static void PayInCash (RetailPage page)
		{
			Gui.Start (page.Pay);
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			Gui.Run (() => ((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			Gui.WaitFor (() => page.Sale.Details.All (d => d.ItemId <= 0));
		}

		public override void Dispose ()
		{
			Gui.Run (() => window?.Destroy ());
			base.Dispose ();
		}

		[Fact]
		public void TheSalesCopyPrintsItsAmountsToCents ()
		{
			Sale sale = new Sale { LocationId = 1, PartnerId = 1 };
			foreach ((string name, double price) in new [] { ("Coffee", 2.38), ("Water", 1.20) }) {
				SaleDetail line = new SaleDetail { Quantity = 3 };
				line.SetItem (new Item { Name = name, PriceOut = price }.CommitChanges ());
				sale.Details.Add (line);
			}

			string copy = PrintPreview.Render (new SaleReceipt (sale));

			Assert.Contains ("Total: " + Currency.ToString (10.74) + Environment.NewLine, copy);
			Assert.Contains ("Water  3  " + Currency.ToString (1.2) + "  0  " + Currency.ToString (3.6) + Environment.NewLine, copy);
		}

		[Fact]
		public void ASaleEnteredByCodeAndBarcodeIsPaid ()
		{
			Item coffee = new Item { Code = "101", Name = "Coffee", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ();
			Item tea = new Item { Code = "102", Name = "Tea", BarCode = "5901234123457", PriceOut = 1.8, MUnit = "pcs" }.CommitChanges ();
			RetailPage page = OpenPage ();

			// The code, its quantity, no discount; then the tea scanned on the next line.
			Gui.Run (() => page.Type ("101"));
			Gui.Run (() => page.Type ("2"));
			Gui.Run (() => page.Type ("0"));
			Gui.Run (() => Scan ("5901234123457"));
			Gui.Run (() => Assert.Equal (6.8, page.Sale.TotalPlusVAT, 2));
			PayInCash (page);

			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT -SUM(Sign * Qtty) FROM operations WHERE OperType = 2 AND GoodID = @item", new DbParam ("item", coffee.Id)));
			Assert.Equal (1, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT -SUM(Sign * Qtty) FROM operations WHERE OperType = 2 AND GoodID = @item", new DbParam ("item", tea.Id)));
			Assert.Equal (6.8, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM payments WHERE OperType = 2"), 2);
		}

		[Fact]
		public void ASalePaidWithMoreKeepsWhatWasDueAndTheChangeGoesBack ()
		{
			new Item { Code = "101", Name = "Coffee", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ();
			RetailPage page = OpenPage ();
			Gui.Run (() => page.Type ("101"));
			Gui.Run (() => page.Type ("2"));

			// 5.00 paid with 20: the payment kept is 5.00 (the 20 tendered goes only to the receipt).
			Gui.Start (page.Pay);
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			Gui.Run (() => {
				((Entry) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "txtReceived")).Text = "20";
				((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ();
			});
			Gui.WaitFor (() => page.Sale.Details.All (d => d.ItemId <= 0));

			Assert.Equal (5, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM payments WHERE OperType = 2"), 2);
		}

		[Fact]
		public void ADraftIsSavedWithoutStockAndReopenedToPay ()
		{
			Item coffee = new Item { Code = "101", Name = "Coffee", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ();
			RetailPage page = OpenPage ();
			Gui.Run (() => page.Type ("101"));
			Gui.Run (() => page.Type ("3"));
			Gui.Run (page.SaveDraft);

			// The draft keeps its state and takes nothing from the stock; the page starts a new sale.
			long draft = BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT Acct FROM operations WHERE OperType = 2");
			Assert.Equal ((long) OperationState.Issued, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT State FROM operations WHERE OperType = 2"));
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM store WHERE GoodID = @item", new DbParam ("item", coffee.Id)));
			Gui.Run (() => Assert.All (page.Sale.Details, d => Assert.True (d.ItemId <= 0)));

			// The drafts' chooser lists it first; OK takes it back to the page.
			Gui.Start (page.ShowDrafts);
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgChooseOperation");
			Gui.Run (() => ((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			Gui.WaitFor (() => page.Sale.Id == draft && page.Sale.Details.Any (d => d.ItemId == coffee.Id));

			PayInCash (page);
			// Paid, the draft's number is the sale's, and its stock is taken.
			Assert.Equal (1, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(DISTINCT Acct) FROM operations WHERE OperType = 2"));
			Assert.Equal (-3, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM store WHERE GoodID = @item", new DbParam ("item", coffee.Id)));
		}

		[Fact]
		public void TheTrialRefusesASixthLine ()
		{
			for (int i = 1; i <= 6; i++)
				new Item { Code = "10" + i, Name = "Item " + i, BarCode = "200000000000" + i, PriceOut = 1, MUnit = "pcs" }.CommitChanges ();
			RetailPage page = OpenPage ();
			for (int i = 1; i <= 5; i++)
				Gui.Run (() => Scan ("200000000000" + i));
			Gui.Run (() => Assert.Equal (5, page.Sale.Details.Count (d => d.ItemId > 0)));

			// The sixth is refused with the trial's message (and then looked up as a code no item has).
			Gui.Start (() => page.Type ("106"));
			List<string> messages = Gui.AnswerMessages (5);
			Assert.Contains (messages, m => m.Contains ("trial"));
			Gui.Run (() => Assert.Equal (5, page.Sale.Details.Count (d => d.ItemId > 0)));
		}

		[Fact]
		public void ACustomersCardTakesTheCustomerAndItsPrices ()
		{
			Item coffee = new Item { Code = "101", Name = "Coffee", PriceOut = 2.5, WholesalePrice = 2, MUnit = "pcs" }.CommitChanges ();
			RetailPage page = OpenPage ();
			new Partner { Name = "Anna", CardNumber = "CARD123", PriceGroup = PriceGroup.Wholesale }.CommitChanges ();
			Gui.Run (() => page.Type ("101"));
			Gui.Run (() => Assert.Equal (2.5, page.Sale.Details [0].PriceOut));

			Gui.Run (() => Scan ("CARD123"));
			Gui.Run (() => {
				Assert.Equal ("Anna", page.Sale.PartnerName);
				Assert.Equal (2, page.Sale.Details [0].PriceOut);
			});
		}

		[Fact]
		public void ATransferOrderKeepsTheLinesWithoutMovingStock ()
		{
			Item coffee = new Item { Code = "101", Name = "Coffee", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ();
			RetailPage page = OpenPage ();
			Gui.Run (() => page.Type ("101"));
			Gui.Run (() => page.Type ("2"));

			Gui.Start (page.SendToTransfer);
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => page.Sale.Details.All (d => d.ItemId <= 0));

			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM operations WHERE OperType = @type AND GoodID = @item AND Sign = 0",
				new DbParam ("type", OperationType.RetailTransfer), new DbParam ("item", coffee.Id)));
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Qtty), 0) FROM store WHERE GoodID = @item", new DbParam ("item", coffee.Id)));
		}

		[Fact]
		public void ExitWithTheFirstItemOnTheSaleAsksAndCancelKeepsThePage ()
		{
			Item coffee = new Item { Code = "101", Name = "Coffee", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ();
			Assert.Equal (1, coffee.Id);
			RetailPage page = OpenPage ();
			Gui.Run (() => page.Type ("101"));

			// The line of the item with Id 1 is a real one: the exit asks to save it; Cancel stays on the page.
			Gui.Start (page.Exit);
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Cancel));
			Gui.Run (() => {
				Assert.NotNull (page.Parent);
				Assert.Equal (coffee.Id, page.Sale.Details [0].ItemId);
			});

			// OK leaves without saving: the page goes (and takes no more scans).
			Gui.Start (page.Exit);
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => page.Parent == null);
		}

		[Fact]
		public void AWholeSaleDiscountIsSpreadOverTheLinesByTheirShare ()
		{
			Sale sale = new Sale ();
			foreach ((double price, double quantity) in new [] { (3.0, 1.0), (2.0, 2.0) }) {
				SaleDetail line = sale.AddNewDetail ();
				line.OriginalPriceOutEvaluate (price);
				line.Quantity = quantity;
			}

			// 0.70 off 7.00: 0.30 for the 3.00 line, 0.40 for the two at 2.00 (0.20 each); nothing left over.
			double discount = 0.7;
			double [] discounts = sale.CalculateDistributedDiscount (ref discount);
			Assert.Equal (new [] { 0.3, 0.4 }, discounts.Select (d => Math.Round (d, 2)));
			Assert.Equal (0, discount, 2);
			sale.ApplyDistributedDiscount (discounts);
			Assert.Equal (6.3, sale.Total, 2);
			Assert.Equal (1.8, sale.Details [1].PriceOut, 2);

			// More than the sale is worth: the lines go to nothing and the rest is handed back.
			double tooMuch = 10;
			sale.CalculateDistributedDiscount (ref tooMuch);
			Assert.Equal (3, tooMuch, 2);
		}
	}
}
