using System;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>Which of an item's sale prices a location or partner uses.</summary>
	public enum PriceGroup
	{
		Retail,
		Wholesale
	}

	/// <summary>A currency's flags.</summary>
	[Flags]
	public enum CurrencyOptions
	{
		None = 0
	}

	/// <summary>A group of locations (table objectsgroups).</summary>
	public class LocationsGroup : DbEntity<LocationsGroup>
	{
		protected override string TableName => "objectsgroups";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;
	}
}
