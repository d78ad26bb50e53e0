using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>Which of an item's sale prices a location or partner uses.</summary>
	public enum PriceGroup
	{
		Retail,
		Wholesale,
		/// <summary>The price to the public (016's name for the retail price).</summary>
		Public = Retail,
		/// <summary>The first price group (018 locks a table at it).</summary>
		Alpha = Retail
	}

	/// <summary>A currency's flags.</summary>
	[Flags]
	public enum CurrencyOptions
	{
		None = 0
	}

	/// <summary>A group of locations (table objectsgroups).</summary>
	public partial class LocationsGroup : DbEntity<LocationsGroup>, IEntityGroup<LocationsGroup>
	{
		protected override string TableName => "objectsgroups";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		public bool HasMembers () => GroupHolds ("objects", Id);

		/// <summary>All the groups, as one list.</summary>
		public static List<LocationsGroup> GetAllFlat ()
		{
			return Load ("1 = 1");
		}
	}

	/// <summary>A group of items (table goodsgroups).</summary>
	public partial class ItemsGroup : DbEntity<ItemsGroup>, IEntityGroup<ItemsGroup>
	{
		protected override string TableName => "goodsgroups";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		public bool HasMembers () => GroupHolds ("goods", Id);

		/// <summary>All the groups, as one list.</summary>
		public static List<ItemsGroup> GetAllFlat ()
		{
			return Load ("1 = 1");
		}
	}
}
