using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Hr
{
	/// <summary>An employee (table employees).</summary>
	public class Employee : DbEntity<Employee>
	{
		protected override string TableName => "employees";

		protected override string NameColumn => "FullName";

		[DbColumn ("FullName")]
		public string FullName { get; set; } = string.Empty;

		public static List<Employee> GetAll ()
		{
			return Load ("1 = 1");
		}
	}
}
