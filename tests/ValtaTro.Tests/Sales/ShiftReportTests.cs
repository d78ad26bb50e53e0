/*
 * Checks the shift reports and the drawer balance against shifts and sales written straight
 * through the business entities, with no window shown. Each test opens a shift at location 1 and
 * commits a sale. It then ties the sale and its payments to a shift with
 * UpdateShiftIdSaleOperationsAndPayments, and only after that builds the report from the shift.
 * Report values are compared with the strings Currency.ToString gives for the expected amounts.
 */
using System.Collections.Generic;
using System.Linq;
using AccessRestrictions;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>A shift opened with its count, a sale paid in it, the shift's receipt report, the shift closed.</summary>
	public class ShiftReportTests : DatabaseTest
	{
		[Fact]
		public void ShiftCashbookReportListsTheShiftsOpeningCountAndItsSalesByPayment ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1, TotalOpen = 50 };
			shift.CommitChanges ();
			// Right after the shift is committed, location 1 is ready for work; once the shift is
			// closed below, it no longer is.
			Assert.True (Shift.IsShiftReadyForWork (1));

			Sale sale = new Sale { LocationId = 1, PartnerId = 1, UserId = 1 };
			SaleDetail line = new SaleDetail { Quantity = 2 };
			line.SetItem (new Item { Name = "Coffee", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ());
			sale.Details.Add (line);
			sale.Commit ();
			// The cash payment of 5 is 2 coffees at 2.50.
			sale.Payments.Add (new Payment { Quantity = 5, TypeId = 1, Mode = PaymentMode.Cash, Sign = 1, OperationId = sale.Id, OperationType = sale.OperationType });
			sale.CommitPayments ();
			// Called after CommitPayments, so the saved payment is tied to the shift together with
			// the sale's operations.
			BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, Shift.CURRENT_SHIFTID);

			string [] values = new ShiftCashbookReport { CurrentShift = Shift.GetLastShiftByLocationId (1) }.GetReportLines ().Select (l => l.Value).ToArray ();

			Assert.Contains (Currency.ToString (50), values);
			Assert.Contains (Currency.ToString (5), values);
			// 50 opening count plus 5 cash from the sale.
			Assert.Equal (55, Shift.GetLastShiftByLocationId (1).Pending ());

			// The shift is closed by hand: close time, status and a final count of 55 are set,
			// then committed.
			shift.DateTimeClose = BusinessDomain.Now;
			shift.Status = ShiftStatus.CLOSED;
			shift.TotalFinal = 55;
			shift.CommitChanges ();
			Assert.False (Shift.IsShiftReadyForWork (1));
			Assert.Equal (55, Shift.GetLastShiftByLocationId (1).TotalFinal);
		}

		[Fact]
		public void SalesByProductReportListsTheShiftsItems ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			// No opening count here, since this report is about the items sold.
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1 };
			shift.CommitChanges ();
			Sale sale = new Sale { LocationId = 1, PartnerId = 1, UserId = 1 };
			SaleDetail line = new SaleDetail { Quantity = 2 };
			line.SetItem (new Item { Name = "Coffee", Code = "C1", PriceOut = 2.5, MUnit = "pcs" }.CommitChanges ());
			sale.Details.Add (line);
			sale.Commit ();
			// Here the shift's own Id is given rather than Shift.CURRENT_SHIFTID.
			BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, shift.Id);

			// Each line reads whether the item has a picture (the report marks it)
			string [] values = new ItemSalesReceiptDetailReport { CurrentShift = shift }.GetReportLines ().Select (l => l.Value).ToArray ();

			Assert.Contains ("Coffee", values);
			// What the line's sales came to, 2 x 2.50: the line, the item's total and the report's
			Assert.Equal (3, values.Count (v => v == Currency.ToString (5)));
		}

		[Fact]
		public void ShiftCashbookReportGivesTheCashOfTheShiftsSalesAndTheBalanceInTheDrawer ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1, TotalOpen = 50 };
			shift.CommitChanges ();
			Assert.True (Shift.IsShiftReadyForWork (1));
			Sale sale = new Sale { LocationId = 1, PartnerId = 1, UserId = 1 };
			SaleDetail line = new SaleDetail { Quantity = 2 };
			line.SetItem (new Item { Name = "Tea", PriceOut = 6.44, MUnit = "pcs" }.CommitChanges ());
			sale.Details.Add (line);
			sale.Commit ();
			sale.Payments.Add (new Payment { Quantity = 12.88, TypeId = 1, Mode = PaymentMode.Cash, Sign = 1, OperationId = sale.Id, OperationType = sale.OperationType });
			sale.CommitPayments ();
			BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, Shift.CURRENT_SHIFTID);
			// An income of 50 in the cash book at the same location, committed after the sale.
			new CashBookEntry { Description = "Till float", Amount = 50, LocationId = 1, UserId = 1, TurnoverType = TurnoverType.EntryIncome }.CommitChanges ();

			// GetReportLines gives label and value pairs, and the checks below look only at the
			// values.
			KeyValuePair<string, string> [] lines = new ShiftCashbookReport { CurrentShift = Shift.GetLastShiftByLocationId (1) }.GetReportLines ();

			// The balance is what is in the drawer, as the shift dialog has it: the opening count, the cash of the sales and a cash-book income
			Assert.Equal (112.88, Shift.GetLastShiftByLocationId (1).Pending (), 2);
			// 12.88 is 2 × 6.44, the cash from the sale. 112.88 is 50 opening + 12.88 + 50 income,
			// the same total Pending was checked against to 2 decimal places.
			Assert.Contains (lines, l => l.Value == Currency.ToString (12.88));
			Assert.Contains (lines, l => l.Value == Currency.ToString (112.88));
		}
	}
}
