using System.Linq;
using App.ItemImages;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>A sale on 013's touch sales page, paid in cash through the payment window, saved in the open shift.</summary>
	public class TouchSaleTests : DatabaseTest
	{
		/// <summary>The page as a tap on an item and on Pay reach it.</summary>
		private class TouchPage : SalesPage
		{
			public void Tap (Item item) => OnItemQuickSelect (item, System.EventArgs.Empty);

			public void Pay () => OnPaymentClick (btnFinishOperation, System.EventArgs.Empty);
		}

		[Fact]
		public void SaleOfTwoItemsIsPaidInCashAndSavedInTheOpenShift ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Item coffee = new Item { Name = "Coffee", PriceOut = 2.5, MUnit = "pcs", GroupId = 1 }.CommitChanges ();
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1, TotalOpen = 10 };
			shift.CommitChanges ();

			TouchPage page = Gui.Get (() => new TouchPage ());
			Gui.Run (() => {
				page.Tap (coffee);
				page.Tap (coffee);
			});
			Gui.Start (page.Pay);
			Gui.WaitFor (() => DialogBase.TopWindow?.Name == "dlgEditNewPayment");
			Gui.Run (() => ((Button) Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == "btnOK")).Click ());
			Gui.WaitFor (() => BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM payments WHERE OperType = 2") > 0);

			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM operations WHERE OperType = 2 AND ShiftID = @shift", new DbParam ("shift", shift.Id)));
			Assert.Equal (5, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM payments WHERE OperType = 2 AND Mode = 1 AND ShiftID = @shift", new DbParam ("shift", shift.Id)));
		}
	}
}
