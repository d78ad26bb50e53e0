using Warehouse.Business.Entities;

// What 013's combo dialog calls on the combo definitions and items.
namespace Warehouse.Business.Restaurant.Combo
{
	public partial class ComboSelection
	{
		/// <summary>Whether the option is picked.</summary>
		public bool Contains (long optionId)
		{
			return CountOf (optionId) > 0;
		}
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Item
	{
		/// <summary>The item's sale price in the price group.</summary>
		public double GetPriceGroupPrice (PriceGroup priceGroup)
		{
			return priceGroup == PriceGroup.Wholesale ? WholesalePrice : RetailPrice;
		}

		/// <summary>A price of the item with VAT in the price type (see <see cref="GetPriceWithVAT(double)"/>).</summary>
		public double GetPriceWithVAT (double price, PriceType priceType)
		{
			return GetPriceWithVAT (price);
		}
	}
}
