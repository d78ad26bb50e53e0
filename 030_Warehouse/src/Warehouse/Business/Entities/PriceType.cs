namespace Warehouse.Business.Entities
{
	/// <summary>Which price of a good an amount is.</summary>
	public enum PriceType
	{
		Sale
	}
}
