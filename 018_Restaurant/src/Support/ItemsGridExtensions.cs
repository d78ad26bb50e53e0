using System.Collections.Generic;
using App.ItemImages;
using Warehouse.Business.Entities;

namespace Restaurant
{
	/// <summary>What the restaurant asks of 013's item grid beyond its own members.</summary>
	public static class ItemsGridExtensions
	{
		/// <summary>Reads the items of an order (with their prices) into the items' cache before their lines are edited.</summary>
		public static void PreloadItemPrices (this ItemsGridView grid, List<Item> items, bool reload)
		{
			foreach (Item item in items) {
				if (reload)
					Item.Cache.Clear ();
				Item.Cache.GetById (item.Id);
			}
		}
	}
}
