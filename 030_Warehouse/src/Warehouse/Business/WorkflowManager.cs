namespace Warehouse.Business
{
	/// <summary>
	/// The rules of the sales workflow, which a program can replace with its own.
	/// </summary>
	public class WorkflowManager
	{
		/// <summary>A sale can be closed without printing a receipt.</summary>
		public virtual bool AllowSaleWithoutReceipt => true;
	}
}
