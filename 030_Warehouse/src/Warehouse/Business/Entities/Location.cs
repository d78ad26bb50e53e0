using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A place that holds stock: a shop, a warehouse, a restaurant table.</summary>
	public class Location : DbEntity<Location>
	{
		protected override string TableName => "objects";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("GroupID")]
		public long GroupId { get; set; } = 1;

		/// <summary>The locations, all or those of the group.</summary>
		public static List<Location> GetAll (long? groupId = null)
		{
			return groupId == null ? Load ("1 = 1") : Load ("GroupID = @group", new DbParam ("group", groupId));
		}
	}
}
