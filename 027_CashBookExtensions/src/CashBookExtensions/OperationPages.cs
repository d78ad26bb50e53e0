using App.Localization;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation;

namespace CashBookExtensions
{
	/// <summary>The page of a purchase order.</summary>
	public class PurchaseOrderPage : WbpOperationBase
	{
		public PurchaseOrderPage (long? id = null) : base (OperationType.PurchaseOrder, Translator.GetString (StringTable.GetString250 ()), id)
		{
		}
	}

	/// <summary>The page of a purchase return.</summary>
	public class PurchaseReturnPage : WbpOperationBase
	{
		public PurchaseReturnPage (long? id = null) : base (OperationType.PurchaseReturn, Translator.GetString (StringTable.GetString270 ()), id)
		{
		}
	}

	/// <summary>The purchase-return page its menu opens: the editor's page.</summary>
	public class y : PurchaseReturnPage
	{
		public y (long? id = null) : base (id)
		{
		}
	}

	/// <summary>The page of an offer.</summary>
	public class OfferPage : WbpOperationBase
	{
		public OfferPage (long? id = null) : base (OperationType.Offer, Translator.GetString (StringTable.GetString223 ()), id)
		{
		}
	}

	/// <summary>The page of a consignment given in.</summary>
	public class WbpConsignmentIn : WbpOperationBase
	{
		public WbpConsignmentIn (long? id = null) : base (OperationType.ConsignmentIn, Translator.GetString (StringTable.GetString166 ()), id)
		{
		}
	}

	/// <summary>The page of a consignment sale; also the source of the sales orders the sale chooser lists (to edit them).</summary>
	public class MenuIds : WbpOperationBase
	{
		public MenuIds (long? id = null) : base (OperationType.ConsignmentSale, Translator.GetString (StringTable.GetString208 ()), id)
		{
		}

		/// <summary>The sales orders that pass the query.</summary>
		public static Warehouse.Data.Model.IListModel A (DataQuery query)
		{
			return BusinessDomain.DataAccessProvider.GetAllOperations (OperationType.SalesOrder, query);
		}
	}
}

namespace App
{
	/// <summary>The write-off page.</summary>
	public class ConsignmentsReport : WbpOperationBase
	{
		public ConsignmentsReport (long? id = null) : base (OperationType.WriteOff, Translator.GetString (StringTable.GetString337 ()), id)
		{
		}
	}
	/// <summary>The page of a sale return.</summary>
	public class C : WbpOperationBase
	{
		public C (long? id = null) : base (OperationType.SaleReturn, Translator.GetString (StringTable.GetString283 ()), id)
		{
		}
	}

	/// <summary>The page of a sales order.</summary>
	public class SalesOrderPage : WbpOperationBase
	{
		public SalesOrderPage (long? id = null) : base (OperationType.SalesOrder, Translator.GetString (StringTable.GetString295 ()), id)
		{
		}
	}

	/// <summary>The page of a transfer order.</summary>
	public class WbpTransferOrder : WbpOperationBase
	{
		public WbpTransferOrder (long? id = null) : base (OperationType.TransferOrder, Translator.GetString (StringTable.GetString317 ()), id)
		{
		}
	}
}
