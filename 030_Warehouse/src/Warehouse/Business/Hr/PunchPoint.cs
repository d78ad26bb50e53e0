using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Hr
{
	/// <summary>A place where employees punch in and out (table punchpoints).</summary>
	public class PunchPoint : DbEntity<PunchPoint>
	{
		protected override string TableName => "punchpoints";

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		/// <summary>Punches here are always entries.</summary>
		[DbColumn ("EntryOnly")]
		public bool EntryOnly { get; set; }

		[DbColumn ("RequireLocation")]
		public bool RequireLocation { get; set; }

		[DbColumn ("RequirePhoto")]
		public bool RequirePhoto { get; set; }

		/// <summary>A unique mark given to the point when it is made, by which it is found again.</summary>
		[DbColumn ("Token")]
		public string Token { get; set; } = Guid.NewGuid ().ToString ("N");

		public static List<PunchPoint> GetAll ()
		{
			return Load ("1 = 1");
		}

		public static PunchPoint GetByToken (string token)
		{
			return Load ("Token = @token", new DbParam ("token", token)).FirstOrDefault ();
		}
	}
}
