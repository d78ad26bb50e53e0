/*
 * Defines cash book reports that share one FROM clause and differ only in name and SQL, and fills
 * the map from report type to document type. The base constructor adds the date, location and user
 * filters. The two derived reports run that constructor first and then overwrite only Name, so all
 * three filter alike. ExecuteReport hands the filled DataQuery and the report's SQL to
 * ExecuteDataQuery.
 */
using System.Runtime.CompilerServices;
using App.Localization;
using Warehouse.Business;
using Warehouse.Business.Documenting;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace CashBookExtensions
{
	/// <summary>The cash book report: the entries of a period, location and user, with their income and expense.</summary>
	public class e : ReportQueryBase
	{
		/// <summary>
		/// LEFT JOINs keep cash book rows that have no location, group or user, and those names
		/// come back null. Derived reports append their own joins after this text, so it has to end
		/// with a join and not with WHERE.
		/// </summary>
		protected const string From = " FROM cashbook LEFT JOIN objects ON objects.ID = cashbook.ObjectID " +
			"LEFT JOIN objectsgroups ON objectsgroups.ID = objects.GroupID LEFT JOIN users ON users.ID = cashbook.UserID";

		public e ()
		{
			Name = Translator.GetString (StringTable.GetString21 ());
			AppendFilter (new FilterDateRange (true, true, DataFilterLabel.DateRange, (DbField) "cashbook.Date"));
			AppendFilter (new FilterFind (true, true, DataFilterLabel.Location, DataField.LocationName));
			AppendFilter (new FilterFind (false, true, DataFilterLabel.User, DataField.UserName));
		}

		public override DataQueryResult ExecuteReport (DataQuery dataQuery)
		{
			// Each row puts its amount in one column, chosen by the sign of Direction. Direction 1
			// with Amount 50 gives 50 and 0, Direction -1 gives 0 and 50, and Direction 0 gives 0
			// and 0. Amounts are shown without conversion, and ID orders entries of the same date.
			return BusinessDomain.DataAccessProvider.ExecuteDataQuery (dataQuery, "SELECT cashbook.ID AS ID, cashbook.Date AS Date, " +
				"objects.Name AS LocationName, cashbook.Description AS Description, users.Name AS UserName, " +
				"CASE WHEN cashbook.Direction > 0 THEN cashbook.Amount ELSE 0 END AS PaymentPaidBase, " +
				"CASE WHEN cashbook.Direction < 0 THEN cashbook.Amount ELSE 0 END AS PaymentPaymentBase" + From + " ORDER BY cashbook.Date, cashbook.ID");
		}
	}

	/// <summary>The cash book's income by the currency of its locations.</summary>
	public class F : e
	{
		public F ()
		{
			Name = Translator.GetString (StringTable.GetString22 ());
		}

		public override DataQueryResult ExecuteReport (DataQuery dataQuery)
		{
			// Only income rows are summed, one row per location currency, and a location without a
			// currency falls in the null group, shown as an empty Value. For 100 at rate 1.95 and
			// 50 at rate 2, PaymentPaidCurrency is 150 and PaymentPaidBase is 295.
			return BusinessDomain.DataAccessProvider.ExecuteDataQuery (dataQuery, "SELECT IFNULL(currencies.Name, '') AS Value, " +
				"SUM(cashbook.Amount) AS PaymentPaidCurrency, SUM(cashbook.Amount * cashbook.CurrencyRate) AS PaymentPaidBase" + From +
				" LEFT JOIN currencies ON currencies.ID = objects.CurrencyID WHERE cashbook.Direction > 0 GROUP BY currencies.Name");
		}
	}

	/// <summary>The cash book balance of each location: income, expense and what is left.</summary>
	public class E : e
	{
		public E ()
		{
			Name = Translator.GetString (StringTable.GetString23 ());
		}

		public override DataQueryResult ExecuteReport (DataQuery dataQuery)
		{
			// With Direction 1 or -1, OperationBalance adds income and subtracts expense after
			// conversion. Income of 200 at rate 1 and expense of 50 at rate 2 give 200, 100 and a
			// balance of 100.
			return BusinessDomain.DataAccessProvider.ExecuteDataQuery (dataQuery, "SELECT objects.Name AS LocationName, " +
				"SUM(CASE WHEN cashbook.Direction > 0 THEN cashbook.Amount * cashbook.CurrencyRate ELSE 0 END) AS PaymentPaidBase, " +
				"SUM(CASE WHEN cashbook.Direction < 0 THEN cashbook.Amount * cashbook.CurrencyRate ELSE 0 END) AS PaymentPaymentBase, " +
				"SUM(cashbook.Direction * cashbook.Amount * cashbook.CurrencyRate) AS OperationBalance" + From + " GROUP BY objects.Name");
		}
	}

	/// <summary>The document a print form is shown with when no real one is at hand.</summary>
	public class SampleDocument : DocumentBase
	{
		public override string Name => Translator.GetString (StringTable.GetString166 ());

		public override string FormName => "SampleDocument";
	}

	/// <summary>Which documents this part's document reports list.</summary>
	internal static class DocumentReports
	{
		/// <summary>
		/// The attribute makes the runtime call Register once, when the module is initialised, with
		/// no call in code. Each indexer assignment adds the key or replaces its old value, and
		/// several reports may share one operation type.
		/// </summary>
		[ModuleInitializer]
		internal static void Register ()
		{
			ReportQueryBase.DocumentReportTypes [typeof (OfferReport)] = OperationType.Offer;
			ReportQueryBase.DocumentReportTypes [typeof (PurchaseOrderReport)] = OperationType.PurchaseOrder;
			ReportQueryBase.DocumentReportTypes [typeof (PurchaseReturnsReport)] = OperationType.PurchaseReturn;
			ReportQueryBase.DocumentReportTypes [typeof (ConsignmentsReport)] = OperationType.ConsignmentIn;
			ReportQueryBase.DocumentReportTypes [typeof (ConsignmentsFlowReport)] = OperationType.ConsignmentSale;
			ReportQueryBase.DocumentReportTypes [typeof (ConsigneesDebtReport)] = OperationType.ConsignmentIn;
			ReportQueryBase.DocumentReportTypes [typeof (App.SalesReportQuery)] = OperationType.SaleReturn;
			ReportQueryBase.DocumentReportTypes [typeof (App.SalesOrderReport)] = OperationType.SalesOrder;
			ReportQueryBase.DocumentReportTypes [typeof (App.TransferOrderReport)] = OperationType.TransferOrder;
			ReportQueryBase.DocumentReportTypes [typeof (App.WriteOffReport)] = OperationType.WriteOff;
		}
	}
}
