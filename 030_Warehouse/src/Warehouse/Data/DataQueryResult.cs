using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// The rows a report's query gave, with the query that filtered them and the names of the columns.
	/// </summary>
	public class DataQueryResult
	{
		public DataQueryResult (DataQuery query, string [] columns, LazyListModel<LazyTableDataRow> result)
		{
			Query = query;
			Columns = columns;
			Result = result;
		}

		public DataQuery Query { get; }

		/// <summary>The column names (field aliases) of the rows.</summary>
		public string [] Columns { get; }

		public LazyListModel<LazyTableDataRow> Result { get; }
	}
}
