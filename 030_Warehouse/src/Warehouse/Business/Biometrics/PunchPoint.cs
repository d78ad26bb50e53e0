using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Biometrics
{
	/// <summary>A place where employees punch in and out (table punchpoints).</summary>
	public class PunchPoint : DbEntity<PunchPoint>
	{
		protected override string TableName => "punchpoints";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		public static List<PunchPoint> GetAll ()
		{
			return Load ("1 = 1");
		}
	}
}
