namespace Warehouse.Business.Operations
{
	/// <summary>Which detail a document made from another one carries: none, or the response of a service.</summary>
	public enum OperationDetailsType
	{
		None,
		ResponseFromService
	}
}
