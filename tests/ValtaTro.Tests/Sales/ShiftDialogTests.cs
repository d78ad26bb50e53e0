/*
 * Drives the shift dialog through its widgets on the GUI thread, then checks the shift and the
 * cash book in the database. Each test uses the shared helper to open a shift with 50 and record
 * an expense of 3 through the dialog. One test then closes the shift through the count dialog, and
 * the other deletes the expense. A click that opens a modal window is started without waiting, and
 * the test polls for the new top window by name before touching its widgets, so these steps must
 * keep their order.
 */
using System.Linq;
using App.ItemImages;
using Gtk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>013's shift dialog: an expense added to the open shift, the shift closed with its count and withdrawal.</summary>
	public class ShiftDialogTests : DatabaseTest
	{
		/// <summary>
		/// Looks only under the current top window and throws if no widget has the name, so it must
		/// come after a wait for the right dialog.
		/// </summary>
		private static Widget Find (string name) => Gui.Descendants (DialogBase.TopWindow).First (w => w.Name == name);

		/// <summary>
		/// Polls until the top window has the given name; the null-conditional lets the poll go on
		/// while no dialog is up.
		/// </summary>
		private static void WaitForDialog (string name) => Gui.WaitFor (() => DialogBase.TopWindow?.Name == name);

		/// <summary>A shift opened with 50, its dialog shown, and an expense of 3 ("Milk") from the drawer added in it.</summary>
		private static void OpenShiftWithMilkExpense ()
		{
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			// Opened a minute back with 50 in the drawer; the expense of 3 added below brings
			// Pending down to 47.
			Shift shift = new Shift { DateTimeOpen = BusinessDomain.Now.AddMinutes (-1), LocationId = 1, DiscountLocationId = 1, UserId = 1, TotalOpen = 50 };
			shift.CommitChanges ();

			// Started, not run, because Run on the dialog does not return until it is closed, and
			// the test still has to click inside it.
			Gui.Start (() => {
				using (ShiftReceiptReportsDialog dialog = new ShiftReceiptReportsDialog (1, 1, ReceiptReport.GetAll ()))
					dialog.Run ();
			});
			WaitForDialog ("dlgShiftReceiptReports");

			Gui.Start (() => ((Button) Find ("btnAdd")).Click ());
			WaitForDialog ("dlgEditNewShiftEntry");
			// Run waits until the type, text and amount are set and OK is clicked; only then does
			// the wait for the shift dialog begin.
			Gui.Run (() => {
				((ComboBox) Find ("cboTypes")).SetSelection ((int) TurnoverType.EntryExpense);
				((Entry) Find ("txtDescription")).Text = "Milk";
				((Entry) Find ("txtAmount")).Text = "3";
				((Button) Find ("btnOK")).Click ();
			});
			WaitForDialog ("dlgShiftReceiptReports");
		}

		[Fact]
		public void ExpenseAddedAndShiftClosedWithItsCountLeaveNothingMissing ()
		{
			OpenShiftWithMilkExpense ();
			// Opening 50 less the Milk expense of 3 gives 47.
			Assert.Equal (47, Shift.GetLastShiftByLocationId (1).Pending ());

			// Closed with 37 counted and 10 withdrawn, agreed to
			Gui.Start (() => ((Button) Find ("btnCloseShift")).Click ());
			WaitForDialog ("dlgShiftCount");
			// Only the first entry of each currency box is filled. 37 counted plus 10 withdrawn
			// makes the 47 pending, so DiffClose is expected to be 0.
			Gui.Run (() => {
				Gui.Descendants (Find ("vbCurrenciesFinal")).OfType<Entry> ().First ().Text = "37";
				Gui.Descendants (Find ("vbCurrenciesWithdrawal")).OfType<Entry> ().First ().Text = "10";
			});
			Gui.Start (() => ((Button) Find ("btnOK")).Click ());
			// OK brings up a question; its Yes button is waited for and clicked by its label.
			Gui.WaitFor (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().Any (b => b.Label == "Yes"));
			Gui.Run (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().First (b => b.Label == "Yes").Click ());
			WaitForDialog ("dlgShiftReceiptReports");

			Shift closed = Shift.GetLastShiftByLocationId (1);
			Assert.True (closed.IsClosed);
			Assert.Equal (37, closed.TotalFinal);
			Assert.Equal (10, closed.TotalWithdrawal);
			Assert.Equal (0, closed.DiffClose);
			// What the dialog shows as missing (or over): nothing
			Assert.Equal (0, closed.Pending () - closed.TotalWithdrawal);
			// The expense is still in the cash book after the shift is closed.
			Assert.Equal (3, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT Amount FROM cashbook WHERE Description = 'Milk'"));
			Gui.Run (() => ((Button) Find ("btnClose")).Click ());
		}

		[Fact]
		public void AnExpenseDeletedWithOkLeavesTheShift ()
		{
			OpenShiftWithMilkExpense ();

			// The Milk line picked, Delete, and OK to its question
			Gui.Run (() => {
				var grid = Gui.Descendants (DialogBase.TopWindow).OfType<Warehouse.Component.ListView.ListView> ().Single ();
				// Picks the row whose ShiftDetail is the Milk entry, wherever the list placed it;
				// First throws if there is no such row.
				grid.Selection.Select (Enumerable.Range (0, grid.Model.Count).First (i => ((ShiftDetail) grid.Model [i]).Description == "Milk"));
			});
			Gui.Start (() => ((Button) Find ("btnDelete")).Click ());
			Gui.WaitFor (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().Any (b => b.Label == "OK"));
			Gui.Run (() => Gui.Descendants (DialogBase.TopWindow).OfType<Button> ().First (b => b.Label == "OK").Click ());
			WaitForDialog ("dlgShiftReceiptReports");

			// Agreeing to the question removes the cash-book row, so no row with that description
			// is left.
			Assert.Equal (0L, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM cashbook WHERE Description = 'Milk'"));
			Gui.Run (() => ((Button) Find ("btnClose")).Click ());
		}
	}
}
