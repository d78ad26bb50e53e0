/*
 * Each member is its own bit, so actions combine with | and are tested with & or HasFlag.
 */
using System;

namespace Warehouse.Business
{
	/// <summary>What finishing a sale does: saving, printing and sending, combined.</summary>
	[Flags]
	public enum FinalizeAction
	{
		/// <summary>
		/// None is zero, so HasFlag(None) is true for every value, and None can't be tested that
		/// way.
		/// </summary>
		None = 0,
		CommitEntities = 1 << 0,
		BookStock = 1 << 1,
		SavePayment = 1 << 2,
		Sale = 1 << 3,
		Keep = 1 << 4,
		Print = 1 << 5,
		PrintBill = 1 << 6,
		PrintTicket = 1 << 7,
		PrintKitchen = 1 << 8,
		PrintCashReceipt = 1 << 9,
		PrintFiscalReceipt = 1 << 10,
		PrintNonFiscal = 1 << 11,
		FiscalPrint = 1 << 12,
		Receipt = 1 << 13,
		ShoppingReceipt = 1 << 14,
		Customer = 1 << 15,
		Kitchen = 1 << 16,
		Order = 1 << 17,
		CreateCustomerOrder = 1 << 18,
		PartiallyPrintCustomerInvoice = 1 << 19,
		ReceivableMode = 1 << 20,
		/// <summary>
		/// The highest bit is 21, well within the int range of the enum.
		/// </summary>
		SendSaleData = 1 << 21
	}
}
