using App.Localization;
using Warehouse.Business;
using Warehouse.Component.ListView;

namespace CashBookExtensions
{
	internal partial class CashBookReportPage
	{
		/// <summary>Puts the two lists in their places and wires the list's selection and activation to the buttons.</summary>
		private void InitializePage ()
		{
			scwGrid.Add (grid);
			scwSummary.Add (secondGrid);
			grid.SelectionChanged += UpdateButtonStates;
			grid.RowActivated += OnRowActivated;
			ReloadTurnoverTypes ();
			btnEdit.Sensitive = btnDelete.Sensitive = btnCashOrder.Sensitive = false;
		}

		/// <summary>The entries' columns: number, date, description, income and expense (the last two with totals).</summary>
		private void IniColumnsPack ()
		{
			ColumnController columns = new ColumnController ();
			columns.Add (new Column (Translator.GetString (StringTable.GetString415 ()), new CellTextNumber (StringTable.GetString414 ()), 0.1, StringTable.GetString414 ()));
			columns.Add (new Column (Translator.GetString (StringTable.GetString38 ()), new CellTextDate (StringTable.GetString123 ()), 0.1, StringTable.GetString123 ()));
			columns.Add (new Column (Translator.GetString (StringTable.GetString39 ()), "Description", 0.4, "Description"));
			colIncome = new Column (Translator.GetString ("Income"), new CellTextNumber ("Income"), 0.15, "Income");
			colExpense = new Column (Translator.GetString ("Expense"), new CellTextNumber ("Expense"), 0.15, "Expense");
			columns.Add (colIncome);
			columns.Add (colExpense);
			grid.ColumnController = columns;
		}

		/// <summary>The summary's columns: the period's last day, its income, expense and balance (with totals).</summary>
		private void IniTurnoverSummaryPack ()
		{
			ColumnController columns = new ColumnController ();
			columns.Add (new Column (Translator.GetString (StringTable.GetString38 ()), new CellTextDate (StringTable.GetString123 ()), 0.2, StringTable.GetString123 ()));
			colSummaryIncome = new Column (Translator.GetString ("Income"), new CellTextNumber ("Income"), 0.2, "Income");
			colSummaryExpense = new Column (Translator.GetString ("Expense"), new CellTextNumber ("Expense"), 0.2, "Expense");
			colSummaryBalance = new Column (Translator.GetString ("Balance"), new CellTextNumber ("Balance"), 0.2, "Balance");
			columns.Add (colSummaryIncome);
			columns.Add (colSummaryExpense);
			columns.Add (colSummaryBalance);
			secondGrid.ColumnController = columns;
		}
	}
}
