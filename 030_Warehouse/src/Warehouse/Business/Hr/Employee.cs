using System;
using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Hr
{
	/// <summary>An employee (table employees).</summary>
	public partial class Employee : DbEntity<Employee>
	{
		protected override string TableName => "employees";

		protected override string NameColumn => "FullName";

		[DbColumn ("FullName")]
		public string FullName { get; set; } = string.Empty;

		/// <summary>The code the employee types at the time clock.</summary>
		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("FirstName")]
		public string FirstName { get; set; } = string.Empty;

		[DbColumn ("LastName")]
		public string LastName { get; set; } = string.Empty;

		/// <summary>The program user the employee signs in as, if any.</summary>
		[DbColumn ("UserID")]
		public long? UserId { get; set; }

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		[DbColumn ("HireDate")]
		public DateTime? HireDate { get; set; }

		public static List<Employee> GetAll ()
		{
			return Load ("1 = 1");
		}

		/// <summary>Saves the employee; a first or last name makes the full name.</summary>
		public override Employee CommitChanges ()
		{
			string name = $"{FirstName} {LastName}".Trim ();
			if (name.Length > 0)
				FullName = name;
			return base.CommitChanges ();
		}
	}
}
