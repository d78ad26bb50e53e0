using System;

namespace Warehouse.Data
{
	/// <summary>
	/// Maps a property to a column of a query result or table ("Name" or "table.Name").
	/// </summary>
	[AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
	public class DbColumnAttribute : Attribute
	{
		public DbColumnAttribute (string columnName)
		{
			ColumnName = columnName;
		}

		public string ColumnName { get; }

		/// <summary>The column name without the table.</summary>
		public string Column => ColumnName.Substring (ColumnName.LastIndexOf ('.') + 1);
	}
}
