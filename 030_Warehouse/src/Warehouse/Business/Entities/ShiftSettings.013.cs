using System.Collections.Generic;

namespace Warehouse.Business.Entities
{
	/// <summary>The front office's members of the global shift settings: tips, receipts, the cash book per payment type.</summary>
	public partial class ShiftSettingsGlobalDB
	{
		/// <summary>Tips may be recorded from the touch sales page.</summary>
		public bool IsTipsEnable { get; set; } = true;

		/// <summary>A tip is tied to a sale picked on the partner screen.</summary>
		public bool SelectUser { get; set; }

		/// <summary>The cash-book type a tip is entered under (0: none).</summary>
		public long TipsCashbookType { get; set; }

		/// <summary>A tip prints a receipt.</summary>
		public bool PrintReceipt { get; set; }

		/// <summary>The cash-book location of each payment type, by its id.</summary>
		public Dictionary<long, long> PaymentsTypeCashBookEntity { get; } = new Dictionary<long, long> ();
	}

	/// <summary>The shift settings of this workstation: whether shifts are kept, in which cash book, and what they print.</summary>
	public class ShiftSettingsProfileDB
	{
		private static ShiftSettingsProfileDB current;

		public static ShiftSettingsProfileDB CurrentProfile (bool reload)
		{
			return current ??= new ShiftSettingsProfileDB ();
		}

		/// <summary>Sales need an open shift.</summary>
		public bool ShiftEnable { get; set; } = true;

		/// <summary>The cash-book location the shifts are kept in.</summary>
		public long ShiftEntity { get; set; } = 1;

		/// <summary>The location withdrawals are transferred to.</summary>
		public long ShiftTransferEntity { get; set; } = 1;

		public long ShiftDefaultPaymentType { get; set; } = 1;

		/// <summary>A payment window lets the payment type be chosen.</summary>
		public bool UsePaymentTypesEnable { get; set; } = true;

		/// <summary>A shift open more than 24 hours is warned about.</summary>
		public bool Alert24Hours { get; set; } = true;

		public bool AllowCloseWithOpenTable { get; set; } = true;

		public bool AllowPrintInOpenShift { get; set; } = true;

		public bool ShowTotalClear { get; set; } = true;

		/// <summary>The withdrawal at close is transferred to the transfer location.</summary>
		public bool TransferWithdrawal { get; set; }

		/// <summary>The titles of the receipt reports printed when a shift closes.</summary>
		public List<string> ShiftEnablePrintsAtClose { get; } = new List<string> ();

		/// <summary>The payment types the touch sales page offers.</summary>
		public List<PaymentType> ShiftPaymentsTypesEnableCache => PaymentType.GetAll ();
	}
}
