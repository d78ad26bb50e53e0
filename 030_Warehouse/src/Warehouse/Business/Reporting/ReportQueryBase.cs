using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Reporting
{
	/// <summary>
	/// A report: its filters, its order and the query that gives its rows.
	/// </summary>
	public abstract class ReportQueryBase
	{
		public string Name { get; set; }

		public List<FilterBase> Filters { get; } = new List<FilterBase> ();

		public Order Order { get; set; }

		public virtual string ReportType => GetType ().FullName;

		public virtual string ReportTypeName => Name;

		public virtual string HelpFile => string.Empty;

		public virtual bool AllFieldsFilterable => false;

		public void AppendFilter (FilterBase filter)
		{
			Filters.Add (filter);
		}

		/// <summary>Appends the filters on the lot of the lines.</summary>
		public void AppendFiltersForLots ()
		{
			AppendFilter (new FilterFind (false, true, DataFilterLabel.Filter_Lot, DataField.Lot));
		}

		public void AppendOrder (Order order)
		{
			Order = order;
		}

		/// <summary>Sets each filter from the data filter on the same fields.</summary>
		public void SetDataQuery (DataQuery query)
		{
			foreach (DataFilter dataFilter in query.Filters)
				Filters.FirstOrDefault (f => f.Matches (dataFilter))?.SetDataFilter (dataFilter);
		}

		/// <summary>The data query of the filters as they are set.</summary>
		public DataQuery GetDataQuery ()
		{
			return new DataQuery (Filters.Select (f => f.GetDataFilter ()).ToArray ());
		}

		/// <summary>The document type of the reports that list documents (their lines), by the report's class.</summary>
		public static readonly Dictionary<System.Type, OperationType> DocumentReportTypes = new Dictionary<System.Type, OperationType> ();

		private static readonly string [] documentTables = { "operations", "partners", "objects", "goods", "users" };

		/// <summary>
		/// The lines of the documents of the report's type (<see cref="DocumentReportTypes"/>), by number;
		/// the filters on fields the documents have narrow them.
		/// </summary>
		public virtual DataQueryResult ExecuteReport (DataQuery dataQuery)
		{
			DataProvider provider = BusinessDomain.DataAccessProvider;
			DataQuery usable = new DataQuery (dataQuery.Filters.Where (f => f.FilteredFields.All (field => field.StrongField != null &&
				provider.FieldsTable.Keys.Contains (field.StrongField.Value) && documentTables.Contains (provider.FieldsTable.GetFieldTable (field)))).ToArray ());
			int type = DocumentReportTypes.TryGetValue (GetType (), out OperationType documentType) ? (int) documentType : -1;
			DbField price = new Operations.DocumentOperation (documentType).ShowsPriceIn (new Operations.DocumentDetail ()) ? DataField.PriceIn : DataField.ProductPrice;
			string priceColumn = provider.FieldsTable.GetFieldFullName (price);
			return provider.ExecuteDataQuery (usable, "SELECT operations.Acct AS OperationNumber, operations.Date AS OperationDate, " +
				"IFNULL(partners.Company, '') AS PartnerName, IFNULL(objects.Name, '') AS LocationName, IFNULL(goods.Name, '') AS GoodName, " +
				$"{QuantityColumn} AS StoreQuantity, {priceColumn} AS {price}, {QuantityColumn} * {priceColumn} AS OperationTotal " +
				"FROM operations LEFT JOIN partners ON partners.ID = operations.PartnerID LEFT JOIN objects ON objects.ID = operations.ObjectID " +
				"LEFT JOIN goods ON goods.ID = operations.GoodID LEFT JOIN users ON users.ID = operations.OperatorID " +
				"WHERE operations.OperType = " + type + " ORDER BY operations.Acct, operations.ID");
		}

		/// <summary>The quantity a line of a document report shows: the line's own, or what a report counts of it.</summary>
		protected virtual string QuantityColumn => "operations.Qtty";

		/// <summary>Runs the report with its filters as set, or with none.</summary>
		public DataQueryResult ExecuteReport (bool filtered)
		{
			return ExecuteReport (filtered ? GetDataQuery () : ReportProvider.CreateDataQuery ());
		}
	}
}
