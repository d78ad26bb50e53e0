using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Data;

namespace Warehouse.Reports
{
	/// <summary>
	/// A report over a free selection of fields, built in runtime from a
	/// <see cref="CustomQueryDefinition"/>.
	/// </summary>
	public class CustomQueryReport : ReportQueryBase
	{
		readonly CustomQueryDefinition definition;
		readonly CustomQuerySource source;

		public CustomQueryDefinition Definition {
			get { return definition; }
		}

		public CustomQueryReport (CustomQueryDefinition definition)
		{
			if (null == definition) {
				throw new System.ArgumentNullException ("definition");
			}
			this.definition = definition;
			source = definition.Source;
			if (null == source) {
				throw new System.InvalidOperationException (
					Translator.GetString ("The data source of the query is not available."));
			}
			Name = Translator.GetString ("Custom query");
			// the calculated columns exist only in the report engine data model
			CustomQueryCalculated.Register ();
			// fields of aggregated columns get no filter of their own
			var aggregatedFields = new System.Collections.Generic.HashSet<string> (
				System.Linq.Enumerable.Select (
					System.Linq.Enumerable.Where (definition.Columns, c => c.Aggregate != CustomQueryAggregate.None),
					c => c.Field));
			var filterFields = new System.Collections.Generic.HashSet<string> ();
			// a multi-type source (operations) carries its type filter itself
			if (source.HasOperationType) {
				AppendFilter (new FilterChoose (true, true, Operation.GetAllTypeFilters (),
					DataFilterLabel.Type, DataField.OperationType));
				filterFields.Add (DataField.OperationType.ToString ());
			}
			// one plain filter for every field that has no filter yet
			foreach (DbField field in definition.FilterFields) {
				var name = field.StrongField.ToString ();
				// A field already holding a filter (the operation type of a multi-type source, or
				// a repeated field) is skipped, as is any field summed or counted by a column;
				// HashSet.Add returns false on the duplicate.
				if (aggregatedFields.Contains (name) || !filterFields.Add (name)) {
					continue;
				}
				AppendFilter (CreateFilter (field));
			}
			// ordered by the distinct fields of the columns
			var first_fields = System.Linq.Enumerable.ToArray (
				System.Linq.Enumerable.Select (
					System.Linq.Enumerable.GroupBy (
						System.Linq.Enumerable.Where (
							System.Linq.Enumerable.Select (definition.Columns, c => c.DbField),
							f => f != null),
						f => f.StrongField),
					g => System.Linq.Enumerable.First (g)));
			// With no usable column field no order is appended, since an Order over an empty field
			// list would have nothing to sort by.
			if (first_fields.Length > 0) {
				AppendOrder (new Order (first_fields));
			}
		}

		/// <summary>
		/// A filter asking for a value by the field type - range for dates,
		/// comparison for numbers, picker for reference fields, text
		/// otherwise.
		/// </summary>
		public static FilterBase CreateFilter (DbField field)
		{
			FilterBase filter;
			switch (ReportProvider.GetDataFieldType (field)) {
			case Data.DataType.Date:
				filter = new FilterDateRange (false, true, DataFilterLabel.Date, field);
				break;
			case Data.DataType.DateTime:
				filter = new FilterDateTimeRange (false, true, DataFilterLabel.Date, field);
				break;
			case Data.DataType.Int:
			case Data.DataType.Long:
			case Data.DataType.Decimal:
			case Data.DataType.PDecimal:
			case Data.DataType.Dec:
			case Data.DataType.Byte:
			case Data.DataType.ByteArray:
			case Data.DataType.NInt:
				// Every numeric type, ByteArray among them, gets the same comparison filter; the
				// label passed here is replaced by the custom label below.
				filter = new FilterCompare (false, true, DataFilterLabel.Date, field);
				break;
			case Data.DataType.NIntID:
				// a reference to an operation type - choosable from the list
				filter = new FilterChoose (false, true, Operation.GetAllTypeFilters (),
					DataFilterLabel.Date, field);
				break;
			default:
				filter = new FilterFind (false, true, DataFilterLabel.Date, field);
				break;
			}
			// The caption carries the table prefix, e.g. "Item: Name", so filters on same-named
			// fields of different tables stay apart.
			filter.CustomLabel = CustomQuerySource.FieldCaption (field);
			return filter;
		}

		public override string ReportType {
			// The source id makes each source its own report type, e.g. "CustomQuery/payments".
			get { return "CustomQuery/" + definition.SourceId; }
		}

		public override bool AllFieldsFilterable {
			get { return true; }
		}

		/// <summary>
		/// Builds the SELECT statement from the definition and the source.
		/// Columns without an aggregate are grouped by; every column is
		/// aliased by the field alias.
		/// </summary>
		public string BuildSql ()
		{
			// Registration is repeated here because the SQL may be built without the constructor
			// having run against the current data model.
			CustomQueryCalculated.Register ();
			var table = Warehouse.Business.BusinessDomain.DataAccessProvider.FieldsTable;
			var columns = new System.Collections.Generic.List<string> ();
			var group_columns = new System.Collections.Generic.List<string> ();
			var aliases = new System.Collections.Generic.HashSet<string> ();
			foreach (var column in definition.Columns) {
				var field = column.DbField;
				if (null == field) {
					continue;
				}
				var alias = table.GetFieldAlias (field);
				// A second column with an alias already used is dropped, so the SELECT never holds
				// two columns under one name.
				if (string.IsNullOrEmpty (alias) || !aliases.Add (alias)) {
					continue;
				}
				var expression = table.GetFieldFullName (field);
				if (string.IsNullOrEmpty (expression)) {
					continue;
				}
				// Example: sales at 10 bought at 8, qtty 5, plus sales at 20 bought at 20, qtty 1,
				// give 100 * 10 / 70 = 14.3, while averaging the per-line margins 20 and 0 would
				// give 10. NULLIF turns a zero sales total into NULL instead of a division error.
				if (field.StrongField == DataField.ReportValueOperationMarginRate
					&& column.Aggregate != CustomQueryAggregate.None) {
					// the margin over the summed sales amount - a non-linear
					// figure, hence not derived from the two summed columns
					columns.Add ("100 * SUM((operations.PriceOut - operations.PriceIn)"
						+ " * operations.Qtty) / NULLIF(SUM(operations.PriceOut"
						+ " * operations.Qtty), 0) AS " + alias);
					continue;
				}
				switch (column.Aggregate) {
				case CustomQueryAggregate.None:
					group_columns.Add (expression);
					break;
				case CustomQueryAggregate.Count:
					expression = "COUNT(" + expression + ")";
					break;
				default:
					// Any other aggregate is emitted by its enum name in upper case, e.g. Sum
					// becomes SUM(...), so enum names must match SQL functions.
					expression = column.Aggregate.ToString ().ToUpperInvariant () + "(" + expression + ")";
					break;
				}
				columns.Add (expression + " AS " + alias);
			}
			if (0 == columns.Count) {
				throw new System.InvalidOperationException (
					Translator.GetString ("The query has no columns."));
			}
			var sql = new System.Text.StringBuilder ();
			sql.Append ("SELECT ").Append (string.Join (", ", columns.ToArray ()));
			sql.Append (" FROM ").Append (source.From);
			if (!string.IsNullOrEmpty (source.Where)) {
				sql.Append (" WHERE ").Append (source.Where);
			}
			// GROUP BY is added only if some column aggregates; without it plain columns list
			// every row, and with only aggregated columns the whole source folds into one row.
			if (definition.HasAggregates && group_columns.Count > 0) {
				sql.Append (" GROUP BY ").Append (string.Join (", ", group_columns.ToArray ()));
			}
			return sql.ToString ();
		}

		public override DataQueryResult ExecuteReport (DataQuery dataQuery)
		{
			return BusinessDomain.DataAccessProvider.ExecuteDataQuery (
				dataQuery, BuildSql ());
		}
	}
}
