namespace Warehouse.Business
{
	public abstract partial class ConfigurationHolder
	{
		/// <summary>The largest quantity a line takes (0: no hard limit, the warning quantity is the cap).</summary>
		[ConfigurationMember ("0")]
		public double MaximumAllowedQuantity { get; set; }

		/// <summary>The quantity above which a line warns (0: none).</summary>
		[ConfigurationMember ("0")]
		public double WarningMaximumQuantity { get; set; }
	}
}

namespace Warehouse.Business.Entities
{
	public partial class Item
	{
		/// <summary>A price of this item with VAT, for showing to customers: items carry no VAT group of their own here,
		/// so a price is shown as it is kept.</summary>
		public double GetPriceWithVAT (double price)
		{
			return price;
		}
	}
}
