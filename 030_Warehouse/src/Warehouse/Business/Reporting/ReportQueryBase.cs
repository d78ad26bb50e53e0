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

		public virtual DataQueryResult ExecuteReport (DataQuery dataQuery) => null;

		/// <summary>Runs the report with its filters as set, or with none.</summary>
		public DataQueryResult ExecuteReport (bool filtered)
		{
			return ExecuteReport (filtered ? GetDataQuery () : ReportProvider.CreateDataQuery ());
		}
	}
}
