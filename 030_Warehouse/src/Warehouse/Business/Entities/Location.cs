using System.Linq;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A place that holds stock: a shop, a warehouse, a restaurant table.</summary>
	public partial class Location : DbEntity<Location>
	{
		protected override string TableName => "objects";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("GroupID")]
		public long GroupId { get; set; } = 1;

		[DbColumn ("Name2")]
		public string Name2 { get; set; } = string.Empty;

		[DbColumn ("PriceGroup")]
		public PriceGroup PriceGroup { get; set; }

		[DbColumn ("Type")]
		public LocationType Type { get; set; }

		[DbColumn ("CurrencyID")]
		public long CurrencyId { get; set; }

		public string GroupName => GroupNameOf ("objectsgroups", GroupId);

		/// <summary>The locations, all or those of the group; only the favourites when asked.</summary>
		public static List<Location> GetAll (long? groupId = null, bool showOnlyFavorites = false)
		{
			string favorites = showOnlyFavorites ? " AND IsVeryUsed = 1" : string.Empty;
			return groupId == null ? Load ("1 = 1" + favorites) : Load ("GroupID = @group" + favorites, new DbParam ("group", groupId));
		}

		/// <summary>The location of that name; null when there is none.</summary>
		public static Location GetByName (string name)
		{
			return Load ("Name = @name", new DbParam ("name", name ?? string.Empty)).FirstOrDefault ();
		}
	}
}
