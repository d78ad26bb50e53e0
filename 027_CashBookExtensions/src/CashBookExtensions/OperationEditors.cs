/*
 * Registers editor pages at the operation-editor extension point. Each class reports the one
 * OperationType it handles and builds the matching page for a given entity id. Every GetEditorPage
 * converts the id with "as long?", so a null id passes null to the page constructor. A value boxed
 * as another type, such as an int, also yields null rather than throwing. The classes hold no
 * state, so the host can call them in any order.
 */
using Warehouse.Data;
using Warehouse.Presentation;

namespace CashBookExtensions
{
	/// <summary>
	/// Handles PurchaseOrder. The chosen document id from the menu launcher arrives here as the
	/// entityId.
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
			return new PurchaseOrderPage(entityId as long?);
		}
	}

	/// <summary>
	/// Reports PurchaseReturn and opens a PurchaseReturnPage for the given id.
	/// </summary>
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
			return new PurchaseReturnPage(entityId as long?);
		}
	}

	/// <summary>
	/// Handles Offer operations with an OfferPage.
	/// </summary>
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

namespace CashBookExtensions
{
	/// <summary>The sale's page (Operations > Trade screen, a transformation into a sale).</summary>
	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class SaleEditor : IOperationEditor
	{
		public OperationType SupportedType => OperationType.Sale;

		public WbpOperationBase GetEditorPage (object entityId) => new SalePage (entityId as long?);
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class StockTakingEditor : IOperationEditor
	{
		/// <summary>
		/// AdminRevision operations are edited through StockTakingPage.
		/// </summary>
		public OperationType SupportedType => OperationType.AdminRevision;

		public WbpOperationBase GetEditorPage (object entityId) => new StockTakingPage (entityId as long?);
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class ComplexProductionEditor : IOperationEditor
	{
		/// <summary>
		/// ComplexProducing operations open a ComplexProductionPage.
		/// </summary>
		public OperationType SupportedType => OperationType.ComplexProducing;

		public WbpOperationBase GetEditorPage (object entityId) => new ComplexProductionPage (entityId as long?);
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class PurchaseEditor : IOperationEditor
	{
		public OperationType SupportedType => OperationType.Purchase;

		public WbpOperationBase GetEditorPage (object entityId) => new PurchasePage (entityId as long?);
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class WasteEditor : IOperationEditor
	{
		public OperationType SupportedType => OperationType.Waste;

		public WbpOperationBase GetEditorPage (object entityId) => new WastePage (entityId as long?);
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class TransferEditor : IOperationEditor
	{
		public OperationType SupportedType => OperationType.Transfer;

		public WbpOperationBase GetEditorPage (object entityId) => new TransferPage (entityId as long?);
	}

	[ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/OperationEditor")]
	public class ConsignmentReturnEditor : IOperationEditor
	{
		/// <summary>
		/// ConsignmentReturn operations open a ConsignmentReturnPage.
		/// </summary>
		public OperationType SupportedType => OperationType.ConsignmentReturn;

		public WbpOperationBase GetEditorPage (object entityId) => new ConsignmentReturnPage (entityId as long?);
	}
}
