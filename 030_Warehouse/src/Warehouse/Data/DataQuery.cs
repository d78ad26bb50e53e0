using System.Collections.Generic;

namespace Warehouse.Data
{
	public enum DataFilterLogic
	{
		None,
		Equal,
		NotEqual,
		GreaterThanOrEqual,
		ValueGreaterEqual = GreaterThanOrEqual,
		InRange,
		Contains
	}

	/// <summary>
	/// A condition on one or more fields; a row passes when any of the fields meets it.
	/// </summary>
	public class DataFilter
	{
		public DataFilter ()
		{
		}

		public DataFilter (DataFilterLogic logic, params DbField [] fields)
		{
			Logic = logic;
			FilteredFields = fields;
		}

		public DataFilterLogic Logic { get; set; }

		public DbField [] FilteredFields { get; set; } = new DbField [0];

		public object [] Values { get; set; } = new object [0];

		public bool IsValid { get; set; } = true;

		public bool ShowColumns { get; set; }
	}

	/// <summary>
	/// The filters that narrow a query; all of them must pass.
	/// </summary>
	public class DataQuery
	{
		public DataQuery () : this (new DataFilter [0])
		{
		}

		public DataQuery (params DataFilter [] filters)
		{
			Filters = new List<DataFilter> (filters);
		}

		public List<DataFilter> Filters { get; }
	}
}
