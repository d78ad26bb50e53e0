using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public partial class DeleteHistoryMenuLauncher
	{
		/// <summary>
		/// Asks for the cut-off date and the options, then closes the stock on that date: the history
		/// before it becomes opening balances. The options go to the stock close in the order the
		/// dialog shows them (keep the documents that are not payments, look up the average purchase
		/// prices, leave the opening stock out).
		/// </summary>
		internal static void StartForm (FrmMain mainForm)
		{
			DateTime date;
			bool keepNotPaymentDoc, recalculateAveragePrice, excludeStockTaking;
			using (DeleteHistoryDialog dialog = new DeleteHistoryDialog ()) {
				if (dialog.Run () != ResponseType.Ok || dialog.Date == DateTime.MinValue)
					return;
				date = dialog.Date;
				keepNotPaymentDoc = dialog.KeepNotPaymentDoc;
				recalculateAveragePrice = dialog.RecalculateAveragePrice;
				excludeStockTaking = dialog.ExcludeStockTaking;
			}

			int result;
			using (MessageProgress progress = new MessageProgress (GetMenuTitle (), null)) {
				progress.Show ();
				result = DeleteHistory (date, keepNotPaymentDoc, recalculateAveragePrice, excludeStockTaking,
					value => progress.Progress = Math.Min (100, progress.Progress + value), text => progress.ProgressText = text);
			}

			switch (result) {
			case 0:
				MessageError.ShowDialog (Translator.GetString ("The history was deleted."), ErrorSeverity.Information, null, MessageButtons.OK);
				break;
			case 1:
				MessageError.ShowDialog (Translator.GetString ("There is no history before this date."), ErrorSeverity.Warning, null, MessageButtons.OK);
				break;
			default:
				MessageError.ShowDialog (Translator.GetString ("The history could not be deleted."), ErrorSeverity.Error, null, MessageButtons.OK);
				break;
			}
		}

		/// <summary>Closes the stock on the date; 0 done, 1 nothing before it, 2 failed.</summary>
		internal static int DeleteHistory (DateTime date, bool keepNotPaymentDoc, bool recalculateAveragePrice, bool excludeStockTaking,
			Action<double> progress, Action<string> status)
		{
			return BusinessDomain.DataAccessProvider.ImportRecords (date, keepNotPaymentDoc, recalculateAveragePrice, excludeStockTaking, progress, status);
		}
	}
}
