namespace Warehouse.Data
{
	/// <summary>What a location is: a store of goods or a cash book (till).</summary>
	public enum LocationType
	{
		Store,
		CashBook
	}
}
