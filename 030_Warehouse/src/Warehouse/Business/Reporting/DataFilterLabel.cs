namespace Warehouse.Business.Reporting
{
	/// <summary>
	/// The caption a report filter is shown with (<see cref="FilterBase.Label"/>).
	/// </summary>
	public enum DataFilterLabel
	{
		Date,
		Type,
		// the receipt reports' captions
		CashierOperatorName,
		DateByArrivalDate,
		DocumentDate,
		FormBetweenUntilDates,
		FormBetweenUntilSelectedUserShifts,
		OperatorNameUsedForPrint,
		Period,
		ShiftCloseDate,
		ShiftUserName,
		UsersByOpenedByUserId
	}
}
