/*
 * Runs a report's SQL with a data query's filters spliced in as a WHERE clause, passing each
 * filter value as a numbered parameter. It reads every row at once and hands the rows out through
 * a lazy list model. Separate filters are joined by AND, and the fields named by one filter are
 * joined by OR.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// Reports on a data provider: a report's query run with the filters of a data query.
	/// </summary>
	public static class DataProviderReports
	{
		/// <summary>
		/// Runs a report's query with the filters of the data query applied to its rows before they are
		/// grouped or sorted; the rows keep the query's columns.
		/// </summary>
		public static DataQueryResult ExecuteDataQuery (this DataProvider provider, DataQuery dataQuery, string sql)
		{
			List<DbParam> parameters = new List<DbParam> ();
			List<string> conditions = new List<string> ();
			// Filters that are invalid, have no logic or carry no values add nothing.
			foreach (DataFilter filter in dataQuery.Filters.Where (f => f.IsValid && f.Logic != DataFilterLogic.None && f.Values.Length > 0)) {
				// Names come from the running parameter count, so an Equal filter followed by an
				// InRange one gives @dq0, then @dq1 and @dq2.
				string first = "@dq" + parameters.Count;
				parameters.Add (new DbParam (first, filter.Values [0]));
				string second = null;
				if (filter.Logic == DataFilterLogic.InRange) {
					second = "@dq" + parameters.Count;
					// A range with only one value becomes BETWEEN that value and itself.
					parameters.Add (new DbParam (second, filter.Values.Length > 1 ? filter.Values [1] : filter.Values [0]));
				}
				conditions.Add ("(" + string.Join (" OR ", filter.FilteredFields.Select (f => {
					string field = provider.FieldsTable.GetFieldFullName (f);
					switch (filter.Logic) {
					case DataFilterLogic.Equal: return field + " = " + first;
					case DataFilterLogic.NotEqual: return field + " <> " + first;
					case DataFilterLogic.GreaterThanOrEqual: return field + " >= " + first;
					case DataFilterLogic.Contains: return field + " LIKE '%' || " + first + " || '%'";
					default: return field + " BETWEEN " + first + " AND " + second;
					}
				})) + ")");
			}
			if (conditions.Count > 0) {
				// Conditions go before the last GROUP BY, else before the last ORDER BY, else at
				// the end, so they filter rows before grouping: SELECT a FROM t GROUP BY a becomes
				// SELECT a FROM t WHERE (...) GROUP BY a.
				int group = sql.LastIndexOf (" GROUP BY ", System.StringComparison.Ordinal);
				if (group < 0)
					group = sql.LastIndexOf (" ORDER BY ", System.StringComparison.Ordinal);
				string head = group < 0 ? sql : sql.Substring (0, group);
				head += (head.Contains (" WHERE ") ? " AND " : " WHERE ") + string.Join (" AND ", conditions);
				sql = group < 0 ? head : head + sql.Substring (group);
			}

			List<LazyTableDataRow> rows = new List<LazyTableDataRow> ();
			string [] columns;
			using (IDataReader reader = provider.ExecuteReader (sql, parameters.ToArray ())) {
				columns = Enumerable.Range (0, reader.FieldCount).Select (reader.GetName).ToArray ();
				while (reader.Read ()) {
					object [] values = new object [reader.FieldCount];
					reader.GetValues (values);
					// DBNull becomes null in the row's values.
					rows.Add (new LazyTableDataRow (values.Select (v => v is System.DBNull ? null : v).ToArray ()));
				}
			}
			return new DataQueryResult (dataQuery, columns, new LazyListModel<LazyTableDataRow> (() => rows));
		}
	}
}
