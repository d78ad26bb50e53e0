using System;
using System.Linq;
using App.Localization;
using Buffers;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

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

		protected override bool OnSaving ()
		{
			return PendingConsignment.Link (operation);
		}

		/// <summary>The sales orders that pass the query.</summary>
		public static Warehouse.Data.Model.IListModel A (DataQuery query)
		{
			return BusinessDomain.DataAccessProvider.GetAllOperations (OperationType.SalesOrder, query);
		}
	}
}

namespace CashBookExtensions
{
	/// <summary>The partner's consignment that a consignment sale or return takes from.</summary>
	internal static class PendingConsignment
	{
		/// <summary>
		/// Points the document and each of its lines not pointing at a consignment yet (a line read back or
		/// copied from a consignment keeps its own) at the partner's pending consignment at its location
		/// (028's loader), so that what remains of it goes down; false, with a warning, when there is none.
		/// </summary>
		public static bool Link (Operation operation)
		{
			OperationDetail [] unlinked = operation.DetailsBase.Cast<OperationDetail> ().Where (l => l.ReferenceDocumentId <= 0).ToArray ();
			if (unlinked.Length == 0)
				return true;
			ConsignmentOperation consignment = ConsignmentOperation.LoadPendingConsignment (operation.PartnerId, operation.LocationId);
			if (consignment == null) {
				MessageError.ShowDialog (Translator.GetString ("The partner has no pending consignment at the location."), ErrorSeverity.Warning);
				return false;
			}
			operation.ReferenceDocumentId = consignment.Id;
			foreach (OperationDetail line in unlinked)
				line.ReferenceDocumentId = consignment.Id;
			return true;
		}
	}

	/// <summary>The page of a sale (Operations > Trade screen): its lines at the sale prices, their stock taken out.</summary>
	public class SalePage : WbpOperationBase
	{
		public SalePage (long? id = null) : base (OperationType.Sale, Translator.GetOperationTypeGlobalName (OperationType.Sale), id)
		{
		}
	}

	/// <summary>
	/// The page of a stock-taking: each line's quantity typed is the one counted, and the line books its
	/// difference from what stood at the location (counted 7 where 10 stood books -3).
	/// </summary>
	public class StockTakingPage : WbpOperationBase
	{
		public StockTakingPage (long? id = null) : base (OperationType.AdminRevision, Translator.GetOperationTypeGlobalName (OperationType.AdminRevision), id)
		{
		}

		protected override void SetLineQuantity (OperationDetail line, double quantity)
		{
			if (!(line is StockTakingOperationDetail counted)) {
				base.SetLineQuantity (line, quantity);
				return;
			}
			counted.ExpectedQuantity = Item.GetAvailabilityAtDate (line.ItemId, operation.LocationId, operation.Date);
			counted.EnteredQuantity = Math.Max (quantity, 0);
		}
	}

	/// <summary>
	/// The page of a complex production (026's): the lines added while Products is off are its materials,
	/// taken out of the location's stock; those added while it is on are its products, brought in.
	/// </summary>
	public class ComplexProductionPage : WbpOperationBase
	{
		private readonly CheckButton chkProducts = new CheckButton (Translator.GetString ("Products")) { Name = "chkProducts" };

		public ComplexProductionPage (long? id = null) : base (OperationType.ComplexProducing, Translator.GetOperationTypeGlobalName (OperationType.ComplexProducing), id)
		{
			AppendAdditionalButton (chkProducts);
		}

		protected override void SetLineQuantity (OperationDetail line, double quantity)
		{
			base.SetLineQuantity (line, quantity);
			line.Sign = chkProducts.Active ? 1 : -1;
		}
	}

	/// <summary>The page of a purchase: its lines at the purchase prices, their stock brought in.</summary>
	public class PurchasePage : WbpOperationBase
	{
		public PurchasePage (long? id = null) : base (OperationType.Purchase, Translator.GetOperationTypeGlobalName (OperationType.Purchase), id)
		{
		}
	}

	/// <summary>The page of a waste: its lines' stock taken out.</summary>
	public class WastePage : WbpOperationBase
	{
		public WastePage (long? id = null) : base (OperationType.Waste, Translator.GetOperationTypeGlobalName (OperationType.Waste), id)
		{
		}
	}

	/// <summary>The page of a transfer: its lines leave the document's location for the target location chosen.</summary>
	public class TransferPage : WbpOperationBase
	{
		public TransferPage (long? id = null) : base (OperationType.Transfer, Translator.GetOperationTypeGlobalName (OperationType.Transfer), id)
		{
			Button btnTarget = new Button { Name = "btnTargetLocation", Label = Translator.GetString ("Target location...") };
			btnTarget.Clicked += (o, e) => ChooseTarget (btnTarget);
			AppendAdditionalButton (btnTarget);
		}

		/// <summary>The core's transfer, whose save moves the stock out of the source and into the target (019's transfer order is of the same type).</summary>
		protected override Operation CreateOperation (OperationType type)
		{
			return new Transfer { LocationId = Location.GetAll ().FirstOrDefault ()?.Id ?? 0 };
		}

		private void ChooseTarget (Button button)
		{
			using ChooseEditLocation dialog = new ChooseEditLocation (true, ((Transfer) operation).TargetLocationId);
			if (dialog.Run () != ResponseType.Ok || dialog.SelectedItems.Length == 0)
				return;
			((Transfer) operation).TargetLocationId = dialog.SelectedItems [0].Id;
			button.Label = dialog.SelectedItems [0].Name;
		}

		protected override bool OnSaving ()
		{
			if (!(operation is Transfer transfer) || transfer.TargetLocationId > 0 && transfer.TargetLocationId != transfer.LocationId)
				return true;
			MessageError.ShowDialog (Translator.GetString ("Please choose a target location."), ErrorSeverity.Warning);
			return false;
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
