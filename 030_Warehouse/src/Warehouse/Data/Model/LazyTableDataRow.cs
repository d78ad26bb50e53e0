namespace Warehouse.Data.Model
{
	/// <summary>
	/// One row of a report's result, its values in the order of the result's columns.
	/// </summary>
	public class LazyTableDataRow
	{
		public LazyTableDataRow (object [] values)
		{
			Values = values;
		}

		public object [] Values { get; }

		public object this [int column] => Values [column];
	}
}
