using System.Globalization;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Data.SQL;

namespace Warehouse.Reports
{
	/// <summary>
	/// Calculated report fields. They must be registered with the provider's field table before a
	/// query that uses them is built.
	/// </summary>
	public static class CustomQueryCalculated
	{
		private const string LineSale = "operations.PriceOut * operations.Qtty";
		private const string LineMargin = "(operations.PriceOut - operations.PriceIn) * operations.Qtty";

		public static readonly DataField[] OperationFields = new[]
		{
			Warehouse.Data.DataField.CustomQueryOperationHour, Warehouse.Data.DataField.CustomQueryOperationWeekday,
			Warehouse.Data.DataField.CustomQueryOperationMonth, Warehouse.Data.DataField.CustomQueryOperationYear,
			Warehouse.Data.DataField.CustomQueryOperationMargin, Warehouse.Data.DataField.CustomQueryOperationMarginPercent
		};

		public static readonly DataField[] PaymentFields = new[]
		{
			Warehouse.Data.DataField.CustomQueryPaymentHour, Warehouse.Data.DataField.CustomQueryPaymentWeekday,
			Warehouse.Data.DataField.CustomQueryPaymentMonth, Warehouse.Data.DataField.CustomQueryPaymentYear
		};

		/// <summary>
		/// Margin percent of the totals, not the average of line percents. For example, lines 10
		/// out with 4 margin and 90 out with 9 margin give 100*13/100 = 13. NULLIF turns a zero
		/// turnover into NULL so the division cannot fail.
		/// </summary>
		public const string MarginPercentOfTotals = "100 * SUM((operations.PriceOut - operations.PriceIn) * operations.Qtty) / NULLIF(SUM(operations.PriceOut * operations.Qtty), 0)";

		static bool registered;

		/// <summary>
		/// Registers the calculated fields unless that has been done already.
		/// </summary>
		public static void EnsureRegistered()
		{
			// Register leaves the flag unset when there is no SQL provider, so a later call tries
			// again.
			if (!registered)
				Register();
		}

		/// <summary>
		/// Adds the calculated fields to the field translations of the current
		/// SQL data provider. Does nothing when there is no such provider.
		/// </summary>
		public static void Register()
		{
			var provider = BusinessDomain.DataAccessProvider as Warehouse.Data.SQL.DataProvider;
			var fields = BusinessDomain.DataAccessProvider?.FieldsTable;
			if (provider == null || fields == null)
				return;
			// Set only after both the provider and the field table are known.
			registered = true;

			string Column(DataField field) => fields.GetFieldFullName(new DbField(field));

			// ---- operations ----
			var operationTime = Column(Warehouse.Data.DataField.OperationTime);
			// The hour, weekday, month and year all come from the operation time.
			fields.Add(Warehouse.Data.DataField.CustomQueryOperationHour, provider.SqlHourOf(operationTime));
			fields.Add(Warehouse.Data.DataField.CustomQueryOperationWeekday, Weekday(provider.SqlWeekdayOf(operationTime)));
			fields.Add(Warehouse.Data.DataField.CustomQueryOperationMonth, provider.SqlYearMonthOf(operationTime));
			fields.Add(Warehouse.Data.DataField.CustomQueryOperationYear, provider.SqlYearOf(operationTime));
			fields.Add(Warehouse.Data.DataField.CustomQueryOperationMargin, LineMargin);
			// Per line, the margin as a percent of the sale price. NULLIF makes a zero price give
			// NULL.
			fields.Add(Warehouse.Data.DataField.CustomQueryOperationMarginPercent, "100 * (operations.PriceOut - operations.PriceIn) / NULLIF(operations.PriceOut, 0)");

			// ---- payments ----
			var opened = Column(Warehouse.Data.DataField.PaymentDate);
			// The payment hour uses the Time field, while the weekday, month and year use the
			// payment date.
			fields.Add(Warehouse.Data.DataField.CustomQueryPaymentHour, provider.SqlHourOf(Column(Warehouse.Data.DataField.Time)));
			fields.Add(Warehouse.Data.DataField.CustomQueryPaymentWeekday, Weekday(provider.SqlWeekdayOf(opened)));
			fields.Add(Warehouse.Data.DataField.CustomQueryPaymentMonth, provider.SqlYearMonthOf(opened));
			fields.Add(Warehouse.Data.DataField.CustomQueryPaymentYear, provider.SqlYearOf(opened));
		}

		/// <summary>
		/// Weekday names as a CASE over the provider's day number (0 = Monday), each
		/// prefixed with its place in the week so they sort in week order instead of
		/// alphabetically. The names come from the current culture.
		/// </summary>
		static string Weekday(string number)
		{
			var names = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
			var sql = "CASE " + number;
			for (var day = 0; day < 7; day++)
			{
				// DayNames starts at Sunday, so (day + 1) % 7 maps 0 to Monday and 6 to Sunday.
				var name = names[(day + 1) % 7].Replace("'", "''");
				// Quotes in the name are doubled so the name stays inside the SQL string literal.
				sql += " WHEN " + day + " THEN '" + (day + 1) + " " + name + "'";
			}
			return sql + " END";
		}
	}
}
