namespace Warehouse.Business.Entities
{
	/// <summary>
	/// Which price of a good an amount is. Where the parts name one price by several spellings, the
	/// others point at the first.
	/// </summary>
	public enum PriceType
	{
		None = 0,
		NoPrice = None,
		Unknown = None,
		Sale = 1,
		Sales = Sale,
		SalePrice = Sale,
		PriceSale = Sale,
		Selling = Sale,
		SellPrice = Sale,
		Retail = Sale,
		Price1 = Sale,
		Regular = Sale,
		RetailUc = Sale,
		Purchase = 2,
		Buy = Purchase,
		Costs = Purchase,
		Total = 3,
		SaleTotal = Total,
		Currency = 4,
		// The price type of a value shown without one of its own
		Default = Sale
	}
}
