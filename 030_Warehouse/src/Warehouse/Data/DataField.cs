/*
 * Lists every field a query, filter or report can name, as enum members whose implicit values
 * count up from 0 in the order written. DataProvider.FieldsTable maps each member to an SQL column
 * or expression, and several members may map to the same one. The last member is an alias that
 * shares OperationType's value rather than having one of its own.
 */
namespace Warehouse.Data
{
	/// <summary>
	/// The fields that queries, filters and reports name. Each translates to a column or expression
	/// through the provider's <see cref="DataProvider.FieldsTable"/>.
	/// </summary>
	public enum DataField
	{
		/// <summary>
		/// Order matters numerically: inserting a member anywhere shifts the value of every member
		/// after it, so anything that keeps these as numbers sees them change. Some names differ
		/// only in case (OperationDateTime and OperationDatetime); they are two distinct members
		/// with their own values.
		/// </summary>
		AccountingLineState, BookingStart, Brand, CashierOperatorId, CategoryName, CleanState, Clerk, Code,
		CommissionDate, CommissionService, ConsigneeGroupName, ConsigneeId,
		ConsignmentAutoReplenishmentDestinationCompany, ContactCode, CreatedAt, CreationDate, CreationTime,
		CreationUserCode, CreationUserId, CreationUserName, CustomQueryOperationHour,
		CustomQueryOperationMargin, CustomQueryOperationMarginPercent, CustomQueryOperationMonth,
		CustomQueryOperationWeekday, CustomQueryOperationYear, CustomQueryPaymentHour, CustomQueryPaymentMonth,
		CustomQueryPaymentWeekday, CustomQueryPaymentYear, Customer, CustomerGroup, Date, DateTimeModified,
		DaysSinceCheckin, Deputy1, Deputy2, Deputy3, Description, DestinationId, Dimension, Discount,
		DisplayText, DocDate, DocType, DocumentDate, DocumentId, DocumentNumber, DocumentState,
		DocumentTransactionTypeId, DocumentTypeId, DueDate, GoodCode, GoodCostPart, GoodID, GoodName,
		GoodsGroupName, GoodsTypeInDescription, GoodsTypeInId, GoodsTypeInName, GoodsTypeOutDescription,
		GoodsTypeOutId, GoodsTypeOutName, GroupAttribute1, GroupAttribute2, GroupClassFieldsId, GroupDate,
		GroupEmail, GroupField, ID, IdentityCode, ItemCode, ItemId, ItemName, ItemsGroupName, LiBarcode,
		LiItemId, LiItemLevel0Id, LiItemLevel1Id, LiItemLevel2Id, LiItemName, LiLotId, LocationCode,
		LocationGroupName, LocationID, LocationName, Lot, LotId, Membership, MembershipExpiry,
		MembershipOverdueDays, Now, OperationBalance, OperationCostCentre, OperationDate, OperationDateTime,
		OperationDatetime, OperationDocumentNumber, OperationExternalDocId, OperationExternalDocIdPath,
		OperationGroup, OperationHelperDocId, OperationHelperDocIdPath, OperationId, OperationLocationId,
		OperationNode, OperationNumber, OperationRegionId, OperationState, OperationStateId,
		OperationSupplierId, OperationTime, OperationTotal, OperationType, OperationTypeId,
		OperationUserGroupIdPath, OperationUserId, OperationUserName, OrderLinePrice, OrderLineVATSum,
		PartnerFiscalCode, PartnerGroupName, PartnerId, PartnerLastName, PartnerName, PartyCode,
		PaymentBatchId, PaymentBatchNumber, PaymentCurrencyAmount, PaymentDate, PaymentPaidBase,
		PaymentPaidCurrency, PaymentPaymentBase, PaymentPaymentCurrency, PaymentPaymentPaidBase,
		PaymentPaymentPaidCurrency, PaymentTypeCode, PaymentTypeId, PriceIn, PriceManual, ProcessSessionId,
		ProcessTypeId, ProducerGroupName, ProducerId, Product, ProductBarcode1, ProductCode, ProductGroup,
		ProductGroup1, ProductImage, ProductName, ProductPrice, ProductQuantity, QttyToDate,
		ReportValueLotExpiryDate, ReportValueLotLotCode, ReportValueOperationCost, ReportValueOperationDate,
		ReportValueOperationDayOfWeek, ReportValueOperationHour, ReportValueOperationItemQuantity,
		ReportValueOperationMargin, ReportValueOperationMarginRate, ReportValueOperationMonth,
		ReportValueOperationPartnerName, ReportValueOperationPartnerTypeName, ReportValueOperationSubtotal,
		ReportValueOperationWaiterName, ReportValuePaymentAmount,
		ReportValuePaymentHour, ReportValuePaymentId, ReportValuePaymentPayMethod, ReportValuePaymentShortDate,
		ReportValuePaymentTypeId, ReportValuePaymentUserName, ReportValueStoreQuantity, ReserveStartDate,
		ResourceName, ResvCheckDateTime, ResvDate, ResvDay, ResvResourceName, ResvRevenueMonth,
		ResvRevenueSource, ResvStatus, RetentionCohort, RetentionMonth, SalesArrivalDate, SalesExchangeRate,
		SalesIsCancelled, SalesIsTaxIncluded, SalesLineTotal, SalesNotes, SalesOpenUserId, SalesQuantity,
		SalesShifId, Salesman1, Salesman2, Salesman3, SeatsNum, Shift, ShiftDateLocal, ShiftDateTimeClose,
		ShiftDateTimeOpen, ShiftIncome, ShiftOpeningDate, ShiftUserId, ShopShiftDateTimeOpen, Size, StaffName,
		StoreQuantity, SubcategoryName, TicketOpenDate, Time, TimeStamp, TotalLiability, TotalPlusVAT,
		TotalProfit, TransactionId, UnitMeasure, UnknownMax, UserAccess, UserId, UserLevel, UserName, Value,
		WorkSessionBeginning, WriteOffDateTimeBeginAndEnd, itemsQuantity,
		/// <summary>
		/// An alias, not a new value: ReportValueOperationType == OperationType, so a dictionary
		/// keyed by DataField treats them as one key, and ToString may print either name. A member
		/// added after this line would take OperationType's value plus one, which is
		/// OperationTypeId's value, so new members belong before this line.
		/// </summary>
		ReportValueOperationType = OperationType
	}
}
