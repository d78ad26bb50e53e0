using System;
using System.Collections.Generic;
using System.Linq;
using AccessRestrictions;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Presentation;

// The halves of the shift dialogs and menu that print and transfer: the shift's slips go to the
// order printer (an ESC/POS receipt printer) or, on a fiscal printer, through the device manager.
namespace App.ItemImages
{
	public partial class ShiftMenuLauncher
	{
		/// <summary>The main menu's Shifts item: the shift of the workstation's cash book, with every receipt report.</summary>
		private static void mainForm_OnShift (FrmMain mainForm)
		{
			if (RestrictionChecks.RequireRestriction (RestrictionChecks.Shift, true, false))
				return;
			receiptReports ??= ReceiptReport.GetAll ();
			ShellState.ShiftSettingProfile ??= ShiftSettingsProfileDB.CurrentProfile (false);
			long discountLocationId = (ShellState.RetailProfile ?? RetailProfile.LoadDefaultProfile ()).DiscountFromLocation.Key;
			using (ShiftReceiptReportsDialog dialog = new ShiftReceiptReportsDialog (ShellState.ShiftSettingProfile.ShiftEntity, discountLocationId, receiptReports, null))
				dialog.Run ();
		}
	}

	internal static class ShiftSlips
	{
		/// <summary>The lines as the text of a slip, with its title over them.</summary>
		public static string Text (string title, KeyValuePair<string, string> [] lines)
		{
			return ReceiptReport.ToText (lines);
		}

		/// <summary>Prints the text on the order printer, or through the device manager when the printer is a fiscal one.</summary>
		public static void Print (object printer, string title, string text)
		{
			if (printer is IKitchenPrinterController kitchen)
				kitchen.PrintFreeText (string.IsNullOrEmpty (title) ? text : title + "\n" + text);
			else
				BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions { Title = title, Text = text });
		}
	}

	public partial class ShiftCountDialog
	{
		private static void PrintWorker (DeviceManagerBase deviceManager, object printer, KeyValuePair<string, string> [] lines, string title)
		{
			ShiftSlips.Print (printer, title, ShiftSlips.Text (title, lines));
		}
	}

	public partial class ShiftReceiptReportsDialog
	{
		private static void PrintShiftReportWithFiscalPrinter (DeviceManagerBase device, ICashReceiptPrinterController printer, ReceiptReport report, bool withTitle)
		{
			ShiftSlips.Print (printer, withTitle ? report.Title : null, report.Display (report.GetReportLines ()));
		}

		private static void PrintShiftReportWithKitchenPrinter (DeviceManagerBase device, IKitchenPrinterController printer, ReceiptReport report, bool withTitle)
		{
			ShiftSlips.Print (printer, withTitle ? report.Title : null, report.Display (report.GetReportLines ()));
		}

		/// <summary>
		/// With withdrawals transferred (the shift settings' transfer location), money taken out of the shift's
		/// cash book goes in at the transfer location as the other half of a transfer; the cash order prints when asked.
		/// </summary>
		private void AddTransferEntryWteitherITIsEnabled (CashBookEntry entry, bool printCashOrder)
		{
			ShiftSettingsProfileDB profile = ShiftSettingsProfileDB.CurrentProfile (false);
			if (profile.TransferWithdrawal && profile.ShiftTransferEntity > 0 && profile.ShiftTransferEntity != entry.LocationId &&
				entry.PaymentDirection == TurnoverDirection.Expense) {
				CashBookEntry income = new CashBookEntry {
					Amount = entry.Amount, Date = entry.Date, UserId = entry.UserId, Description = entry.Description,
					LocationId = profile.ShiftTransferEntity, ReferenceLocationId = entry.LocationId,
					PaymentDirection = TurnoverDirection.Income, TurnoverType = TurnoverType.IncomeOther, CurrencyRate = entry.CurrencyRate
				};
				entry.CommitTransferChanges (income);
			}
			if (printCashOrder)
				ShiftSlips.Print (BusinessDomain.DeviceManager.CustomerOrderPrinter, entry.Description,
					entry.Description + "\n" + Currency.ToString (entry.Amount, PriceType.Sale));
		}
	}
}
