namespace Warehouse.Data
{
	/// <summary>
	/// The kind of a document, kept in operations.OperType.
	/// </summary>
	public enum OperationType
	{
		Purchases = 1,
		Sales = 2
	}
}
