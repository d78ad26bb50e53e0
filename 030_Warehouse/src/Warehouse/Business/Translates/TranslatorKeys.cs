namespace Warehouse.Business.Translates
{
	/// <summary>
	/// The translation keys (the English texts) of the shift count and its slip. Written from their
	/// callers: each is the label, question or format its caller shows or prints.
	/// </summary>
	public static class TranslatorKeys
	{
		public const string ArqueoTurno = "Shift cash count";
		public const string AttemptingToAuditShiftClosure = "Attempting to audit the shift closure: ";
		public const string AxisResumeTemporal = "ShiftCountTemporal";
		public const string BalanceInFavorOfTheCashier = "Balance in favour of the cashier";
		public const string Cancel = "Cancel";
		public const string CannotCloseShift = "The shift cannot be closed while there are open orders.";
		public const string CloseShiftQuestion = "Do you want to close the shift?";
		public const string ClosingDate = "Closing date";
		public const string Count = "Count";
		public const string CountMoneyDataEntry = "Cash count";
		public const string CurrencyRateBecause = " (rate ";
		public const string CurrencyRateCloseBracket = ")";
		public const string DailyRemove = "Withdrawal";
		public const string FinalCount = "Final count";
		public const string LoadData = "Load count";
		public const string Open = "Opened";
		public const string OutstandingBalance = "Outstanding balance";
		public const string PdvCashRegister = "Cash register";
		public const string PendingForCounting = "Pending to count";
		public const string PendingIn = "Pending in the cash register";
		public const string Print = "Print";
		public const string Save = "Save";
		public const string SaveData = "Save count";
		public const string TheBalanceInFavorOfThe = "Balance";
		public const string TheRetirementOfHand = "Withdrawn";
		public const string Total = "Total";
		public const string UserValueTotalFinalValuePendingValueRetired = "Shift closed by {0}: final {1}, pending {2}, withdrawn {3}";
	}

	/// <summary>The separators of the count slip's lines. Written from their callers.</summary>
	public static class TranslatorConstants
	{
		public const string LinePointsWithSpaces = "- - - - - - - - - - - - - -";
		public const string SemicolonWithSpaces = " : ";
	}

	/// <summary>The date format of the count slip. Written from its callers.</summary>
	public static class TranslationConstants
	{
		public const string DateTimeFormat = "yyyy-MM-dd HH:mm";
	}
}
