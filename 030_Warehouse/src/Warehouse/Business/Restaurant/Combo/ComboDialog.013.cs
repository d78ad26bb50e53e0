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
		/// <summary>A price of the item with VAT in the price type (see <see cref="GetPriceWithVAT(double)"/>).</summary>
		public double GetPriceWithVAT (double price, PriceType priceType)
		{
			return GetPriceWithVAT (price);
		}
	}
}
