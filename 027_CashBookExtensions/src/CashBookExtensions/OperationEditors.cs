using Warehouse.Data;
using Warehouse.Presentation;

namespace CashBookExtensions
{
	/// <summary>
	/// Editors are picked by SupportedType, so each operation type should be served by one editor
	/// only.
	/// </summary>
	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class PurchaseOrderOperationEditor : IOperationEditor
	{

		public OperationType SupportedType
		{
			get
			{
				return OperationType.PurchaseOrder;
			}
		}

		public WbpOperationBase GetEditorPage(object entityId)
		{
			// A non-long id becomes null through the as-cast, which passes no id to the page.
			return new PurchaseOrderPage(entityId as long?);
		}
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class OperationTypeEditor : IOperationEditor
	{

		public OperationType SupportedType
		{
			get
			{
				return OperationType.PurchaseReturn;
			}
		}

		public WbpOperationBase GetEditorPage(object entityId)
		{
			// Serves purchase returns despite the generic class name.
			return new PurchaseReturnPage(entityId as long?);
		}
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class OfferOperationEditor : IOperationEditor
	{

		public OperationType SupportedType
		{
			get
			{
				return OperationType.Offer;
			}
		}

		public WbpOperationBase GetEditorPage(object entityId)
		{
			return new OfferPage(entityId as long?);
		}
	}
}
