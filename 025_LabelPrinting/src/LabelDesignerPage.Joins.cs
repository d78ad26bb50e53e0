using Warehouse.Business.Operations;

namespace LabelPrinting
{
	/// <summary>What the launcher's stock-in/out button calls: the document's lines as the label rows, as for any other operation.</summary>
	public partial class LabelDesignerPage
	{
		public void LoadStockInOperation(Operation operation) => ApplyOperationSource(operation);
	}
}
