using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A good or service that is bought and sold.</summary>
	public partial class Item : DbEntity<Item>
	{
		protected override string TableName => "goods";

		[DbColumn ("Code")]
		public string Code { get; set; } = string.Empty;

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("BarCode1")]
		public string BarCode { get; set; } = string.Empty;

		[DbColumn ("Measure1")]
		public string MUnit { get; set; } = string.Empty;

		[DbColumn ("PriceIn")]
		public double PriceIn { get; set; }

		[DbColumn ("PriceOut1")]
		public double PriceOut { get; set; }

		[DbColumn ("GroupID")]
		public long GroupId { get; set; } = 1;

		[DbColumn ("Name2")]
		public string Name2 { get; set; } = string.Empty;

		[DbColumn ("BarCode2")]
		public string BarCode2 { get; set; } = string.Empty;

		[DbColumn ("BarCode3")]
		public string BarCode3 { get; set; } = string.Empty;

		[DbColumn ("Catalog1")]
		public string Catalog { get; set; } = string.Empty;

		[DbColumn ("Catalog2")]
		public string Catalog2 { get; set; } = string.Empty;

		[DbColumn ("Catalog3")]
		public string Catalog3 { get; set; } = string.Empty;

		[DbColumn ("Description")]
		public string Description { get; set; } = string.Empty;

		public double RetailPrice { get => PriceOut; set => PriceOut = value; }

		public double Cost { get => PriceIn; set => PriceIn = value; }

		[DbColumn ("PriceOut2")]
		public double WholesalePrice { get; set; }

		[DbColumn ("PriceOut3")]
		public double PriceGroup1 { get; set; }

		[DbColumn ("PriceOut4")]
		public double PriceGroup2 { get; set; }

		[DbColumn ("PriceOut5")]
		public double PriceGroup3 { get; set; }

		[DbColumn ("PriceOut6")]
		public double PriceGroup4 { get; set; }

		[DbColumn ("PriceOut7")]
		public double PriceGroup5 { get; set; }

		[DbColumn ("PriceOut8")]
		public double PriceGroup6 { get; set; }

		[DbColumn ("PriceOut9")]
		public double PriceGroup7 { get; set; }

		[DbColumn ("PriceOut10")]
		public double PriceGroup8 { get; set; }

		public string GroupName => GroupNameOf ("goodsgroups", GroupId);

		/// <summary>Saves the item; one without a code gets the next free one (SelveTor's sync sends items by code).</summary>
		public override Item CommitChanges ()
		{
			if (string.IsNullOrWhiteSpace (Code))
				Code = NextCode ();
			return base.CommitChanges ();
		}

		/// <summary>
		/// The items of the group (all without one): only those in stock or only the favourites when asked,
		/// without zero-priced ones unless included, and with the deleted ones when included.
		/// </summary>
		public static List<Item> GetAll (long? groupId = null, bool onlyAvailable = false, bool onlyFavorites = false,
			bool includeZeroPriced = true, bool includeDeleted = false)
		{
			string where = (includeDeleted ? "1 = 1" : "Deleted = 0") +
				(groupId == null ? string.Empty : " AND GroupID = @group") +
				(onlyAvailable ? " AND ID IN (SELECT GoodID FROM store WHERE Qtty > 0)" : string.Empty) +
				(onlyFavorites ? " AND IsVeryUsed = 1" : string.Empty) +
				(includeZeroPriced ? string.Empty : " AND PriceOut1 <> 0");
			return BusinessDomain.DataAccessProvider.ExecuteList<Item> ($"SELECT * FROM {Table} WHERE {where} ORDER BY ID",
				new DbParam ("group", groupId ?? 0));
		}

		/// <summary>The item's place among the quick items; -1 (026's "use state") for an item shown in its group.</summary>
		[DbColumn ("Ordinal")]
		public long Order { get; set; } = -1;

		/// <summary>The item of the code; with includeDeleted also a deleted one.</summary>
		public static Item GetByCode (string code, bool includeDeleted)
		{
			return includeDeleted
				? BusinessDomain.DataAccessProvider.ExecuteObject<Item> ("SELECT * FROM goods WHERE Code = @code ORDER BY ID LIMIT 1", new DbParam ("code", code))
				: GetByCode (code);
		}

		/// <summary>The quantity of the item at the location after the documents up to the date.</summary>
		public static double GetAvailabilityAtDate (long itemId, long locationId, DateTime date)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT IFNULL(SUM(Sign * Qtty), 0) FROM operations " +
				"WHERE GoodID = @item AND ObjectID = @loc AND Date <= @date", new DbParam ("item", itemId), new DbParam ("loc", locationId), new DbParam ("date", date));
		}

		public static Item GetByBarCode (string barCode)
		{
			return string.IsNullOrEmpty (barCode) ? null : Load ("@code IN (BarCode1, BarCode2, BarCode3)", new DbParam ("code", barCode)).FirstOrDefault ();
		}
	}
}
