/*
 * Sets up the SQL-side field table shared by the SQL data providers. The constructor adds fixed
 * report expressions and date-part expressions to the table a subclass passes in, and each
 * subclass supplies the date functions in its own SQL dialect. The expressions name tables by
 * alias (operations, users1, partnersgroups, shift and so on), so they only work in report SQL
 * that joins those tables under those names.
 */
using System.Collections.Generic;

namespace Warehouse.Data.SQL
{
	/// <summary>
	/// A data provider on an SQL database: the date parts of an expression in the database's own SQL
	/// and the report fields of the tables.
	/// </summary>
	public abstract class DataProvider : Warehouse.Data.DataProvider
	{
		protected DataProvider (FieldTranslation fieldsTable) : base (fieldsTable)
		{
			// These entries go into the table the subclass built with its own entries.
			// ReportValueOperationType shares OperationType's value, so it is one key with the
			// SQLite table's OperationType entry; both name operations.OperType.
			foreach (var pair in reportFields)
				fieldsTable.Add (pair.Key, pair.Value);
			// These abstract calls run inside the base constructor, before the subclass
			// constructor body, so an override must not depend on the subclass's instance fields.
			// The SQLite overrides only format text.
			fieldsTable.Add (DataField.ReportValueOperationHour, SqlHourOf ("operations.UserRealTime"));
			fieldsTable.Add (DataField.ReportValueOperationDayOfWeek, SqlWeekdayOf ("operations.Date"));
			fieldsTable.Add (DataField.ReportValueOperationMonth, SqlYearMonthOf ("operations.Date"));
			fieldsTable.Add (DataField.ReportValuePaymentHour, SqlHourOf ("payments.UserRealTime"));
		}

		/// <summary>
		/// Shared by every instance, and several fields map to the same expression. MarginRate
		/// multiplies by 100 before dividing, and NULLIF makes a zero sale price give NULL instead
		/// of dividing by zero: PriceOut 10 and PriceIn 7.5 give 100 * 2.5 / 10 = 25.
		/// </summary>
		private static readonly Dictionary<DataField, string> reportFields = new Dictionary<DataField, string> {
			{ DataField.ItemsGroupName, "goodsgroups.Name" }, { DataField.GoodsGroupName, "goodsgroups.Name" },
			{ DataField.PartnerGroupName, "partnersgroups.Name" }, { DataField.LocationGroupName, "objectsgroups.Name" },
			{ DataField.OperationUserName, "users1.Name" }, { DataField.ProductQuantity, "operations.Qtty" },
			{ DataField.ProductPrice, "operations.PriceOut" }, { DataField.OperationTotal, "operations.PriceOut * operations.Qtty" },
			{ DataField.TotalLiability, "operations.PriceOut * operations.Qtty" },
			{ DataField.TotalProfit, "(operations.PriceOut - operations.PriceIn) * operations.Qtty" },
			{ DataField.ReportValueOperationDate, "operations.Date" }, { DataField.ReportValueOperationType, "operations.OperType" },
			{ DataField.CreationDate, "operations.Date" }, { DataField.CreationTime, "operations.Date" }, { DataField.OperationDateTime, "operations.Date" },
			{ DataField.OperationDatetime, "operations.Date" }, { DataField.CreatedAt, "operations.Date" }, { DataField.WriteOffDateTimeBeginAndEnd, "operations.Date" },
			{ DataField.PartnerFiscalCode, "partners.TaxNo" }, { DataField.CreationUserId, "operations.OperatorID" },
			{ DataField.CreationUserName, "users.Name" }, { DataField.CreationUserCode, "users.Code" },
			{ DataField.ReportValueOperationItemQuantity, "operations.Qtty" },
			{ DataField.ReportValueOperationSubtotal, "operations.PriceOut * operations.Qtty" },
			{ DataField.ReportValueOperationCost, "operations.PriceIn * operations.Qtty" },
			{ DataField.ReportValueOperationMargin, "(operations.PriceOut - operations.PriceIn) * operations.Qtty" },
			{ DataField.ReportValueOperationMarginRate, "100 * (operations.PriceOut - operations.PriceIn) / NULLIF(operations.PriceOut, 0)" },
			{ DataField.ReportValueOperationWaiterName, "users1.Name" },
			{ DataField.ReportValueOperationPartnerName, "partners.Company" },
			{ DataField.ReportValueOperationPartnerTypeName, "partnersgroups.Name" },
			{ DataField.ReportValuePaymentShortDate, "payments.Date" }, { DataField.ReportValuePaymentPayMethod, "paymenttypes.Name" },
			{ DataField.ReportValuePaymentAmount, "payments.Qtty" }, { DataField.ReportValuePaymentId, "payments.ID" },
			{ DataField.ReportValuePaymentTypeId, "payments.OperType" }, { DataField.ReportValuePaymentUserName, "users.Name" },
			{ DataField.ReportValueStoreQuantity, "store.Qtty" },
			{ DataField.ReportValueLotLotCode, "lots.SerialNo" }, { DataField.ReportValueLotExpiryDate, "lots.ExpirationDate" },
			{ DataField.ShiftUserId, "shift.UserID" }, { DataField.ShiftDateTimeOpen, "shift.BeginDate" },
			{ DataField.ShiftDateTimeClose, "shift.EndDate" }, { DataField.WorkSessionBeginning, "shift.BeginDate" },
			{ DataField.DocumentNumber, "documents.InvoiceNumber" }, { DataField.DocumentDate, "documents.InvoiceDate" }
		};

		/// <summary>The hour (0 to 23) of a date and time expression.</summary>
		public abstract string SqlHourOf (string expression);

		/// <summary>The day of the week of a date expression, 0 being Monday.</summary>
		public abstract string SqlWeekdayOf (string expression);

		/// <summary>The year and month of a date expression as "yyyy-MM".</summary>
		public abstract string SqlYearMonthOf (string expression);

		/// <summary>The year of a date expression.</summary>
		public abstract string SqlYearOf (string expression);
	}
}
