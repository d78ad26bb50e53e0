using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Sales
{
	/// <summary>The items the hotel's settings offer to pin for charging to rooms.</summary>
	public static class Stock
	{
		/// <summary>The items that can be charged to a room, by name.</summary>
		public static List<Item> ItemsForHotel ()
		{
			return Item.GetAll ().OrderBy (i => i.Name).ToList ();
		}
	}
}

// 013's namespace of widgets, which the hotel's settings page imports and uses nothing of.
namespace ValtaTro.Widgets
{
	internal static class NamespaceMarker
	{
	}
}
