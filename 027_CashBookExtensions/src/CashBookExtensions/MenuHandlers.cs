/*
 * Routes document menu items to shared handlers that pick a document with ChooseSale and then open
 * or print it, and adds small approval, storage and licence helpers. Edit asks for a performed
 * document and opens an editor page, either from the caller's factory or from the editor
 * registered for the type. Reprint asks for a document directly and previews its receipt. Open
 * reuses a page of the same type already in the workbook. Each launcher method only passes its
 * operation type; the consignment return has its own page, which links the pending consignment
 * while saving.
 */
using System;
using App.Localization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace CashBookExtensions
{
	/// <summary>What the edit and reprint menu items of the documents do: pick a document of the type, then open or print it.</summary>
	internal static class DocumentMenus
	{
		/// <summary>Opens the page of the document picked, read-only when it is closed for editing.</summary>
		public static void Edit (OperationType type, Func<long?, WbpOperationBase> page = null)
		{
			using ChooseSale choose = new ChooseSale (true, DocumentChoiceType.Performed, type);
			// Cancel, or OK with nothing selected, returns without opening anything.
			if (choose.Run () != ResponseType.Ok || choose.SelectedItem == null)
				return;
			try {
				// A caller's factory takes precedence over the registered editor. A null editor or
				// an OperationNotFoundException opens nothing, and ReadOnlyView from the chooser
				// decides whether the page is read-only.
				WbpOperationBase editor = page != null ? page (choose.SelectedItem.Id) : WbpOperationFactory.GetEditor (type)?.GetEditorPage (choose.SelectedItem.Id);
				if (editor != null)
					PresentationDomain.MainForm.AddNewPage (editor.SetReadOnly (choose.ReadOnlyView));
			} catch (OperationNotFoundException) {
			}
		}

		/// <summary>Shows the document picked as it prints.</summary>
		public static void Reprint (OperationType type)
		{
			using ChooseSale choose = new ChooseSale (true, DocumentChoiceType.Direct, type);
			if (choose.Run () != ResponseType.Ok || choose.SelectedItem == null)
				return;
			try {
				// When reloading by type and ID gives null, the row from the chooser is printed as
				// it is. Any exception from loading or preview is shown in an error dialog and
				// goes no further.
				Operation operation = DocumentOperation.GetById (type, choose.SelectedItem.Id) ?? choose.SelectedItem;
				FormHelper.PrintPreviewObject (new SaleReceipt (operation));
			} catch (Exception ex) {
				MessageError.ShowDialog (Translator.GetString (StringTable.GetString154 ()), ErrorSeverity.Error, ex);
			}
		}

		/// <summary>Brings an open page of the type to the front, else opens a new one.</summary>
		public static void Open<T> (Func<T> create) where T : WbpBase
		{
			// Pages match on the exact runtime type, so a page of a derived type does not count.
			// create runs only when nothing matches, so a second click focuses the first page.
			for (int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
				if (PresentationDomain.MainForm.WorkBook.GetPageAt (i).GetType () == typeof (T)) {
					PresentationDomain.MainForm.WorkBook.CurrentPage = PresentationDomain.MainForm.WorkBook.GetPageAt (i);
					return;
				}
			PresentationDomain.MainForm.AddNewPage (create ());
		}
	}

	/// <summary>The page of a consignment return.</summary>
	public class ConsignmentReturnPage : WbpOperationBase
	{
		public ConsignmentReturnPage (long? id = null) : base (OperationType.ConsignmentReturn, Translator.GetString (StringTable.GetString188 ()), id)
		{
		}

		protected override bool OnSaving ()
		{
			// The result of PendingConsignment.Link becomes the result of saving.
			return PendingConsignment.Link (operation);
		}
	}

	public partial class ConsignmentMenuLauncher
	{
		private void mnuSale_Activated (object sender, EventArgs e) => DocumentMenus.Open (() => new MenuIds ());

		private void MnuReturn_Activated (object sender, EventArgs e) => DocumentMenus.Open (() => new ConsignmentReturnPage ());

		private void mnuEditConsignment_Activated (object sender, EventArgs e) => DocumentMenus.Edit (OperationType.ConsignmentIn);

		/// <summary>
		/// The return passes its own factory so that an edited return opens in
		/// ConsignmentReturnPage rather than in the registered editor.
		/// </summary>
		private void mnuEditReturn_Activated (object sender, EventArgs e) => DocumentMenus.Edit (OperationType.ConsignmentReturn, id => new ConsignmentReturnPage (id));

		private void mnuPrintConsignment_Actived (object sender, EventArgs e) => DocumentMenus.Reprint (OperationType.ConsignmentIn);

		private void mnuRepintReturn_Actived (object sender, EventArgs e) => DocumentMenus.Reprint (OperationType.ConsignmentReturn);
	}

	public partial class PurchaseOrderMenuLauncher
	{
		public void ReprintPurchaseOrder (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.PurchaseOrder);
	}

	public partial class OfferMenuLauncher
	{
		public void EditOffer (object sender, EventArgs args) => DocumentMenus.Edit (OperationType.Offer);

		public void ReprintOffer (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.Offer);
	}

	public partial class PurchaseReturnMenuLauncher
	{
		public void HandleMnuEditPurchaseReturnActivated (object sender, EventArgs args) => DocumentMenus.Edit (OperationType.PurchaseReturn);

		public void HandleMnuReprintPurchaseReturnActivated (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.PurchaseReturn);
	}
}

namespace App
{
	using CashBookExtensions;

	public partial class SaleReturnMenuLauncher
	{
		public void HandleMnuEditSaleReturnActivated (object sender, EventArgs args) => DocumentMenus.Edit (OperationType.SaleReturn);

		public void HandleMnuReprintSaleReturnActivated (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.SaleReturn);
	}

	public partial class TransferOrderMenuLauncher
	{
		public void EditTransferOrder_Activated (object sender, EventArgs args) => DocumentMenus.Edit (OperationType.TransferOrder);

		public void ReprintTransferOrder_Activated (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.TransferOrder);
	}

	public partial class SalesOrderMenuLauncher
	{
		public void ReprintSalesOrder_Activated (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.SalesOrder);
	}

	public partial class WriteOffMenuLauncher
	{
		public void OnMnuEditRequest_Activated (object sender, EventArgs args) => DocumentMenus.Edit (OperationType.WriteOff);

		public void OnMnuPrintRequest_Activated (object sender, EventArgs args) => DocumentMenus.Reprint (OperationType.WriteOff);

		/// <summary>A write-off approved stays; one rejected is annulled, its stock coming back.</summary>
		internal static void ApplyWriteOffApproval (long documentId, Warehouse.Business.Approvals.ApprovalStatus status)
		{
			// Only Rejected does anything. A write-off that cannot be found (null) is skipped, and
			// Annul is passed true.
			if (status != Warehouse.Business.Approvals.ApprovalStatus.Rejected)
				return;
			DocumentOperation.GetById (OperationType.WriteOff, documentId)?.Annul (true);
		}
	}

	public static partial class OperationApprovals
	{
		/// <summary>The kind of approval the document needs: write-offs need one, other documents none (null).</summary>
		internal static string ResolveApprovalType (Operation operation)
		{
			// A null operation also gives null, since the null-conditional comparison is then
			// false.
			return operation?.OperationType == OperationType.WriteOff ? StringTable.GetString343 () : null;
		}
	}

	internal static class OperationTransformationStore
	{
		/// <summary>Saves the transformation as a row of the table transformations, stamped now.</summary>
		internal static void A (this OperationTransformation transformation)
		{
			// The time stamp is set before the save, so the saved row carries the time of saving.
			transformation.TimeStamp = BusinessDomain.Now;
			BusinessDomain.DataAccessProvider.AddUpdateObject ("transformations", transformation);
		}
	}

	internal static class LicenseConsumerStatusOf
	{
		/// <summary>
		/// The extension block gives LicenseConsumer a read-only Status property that reads through
		/// its ILicenseConsumer implementation.
		/// </summary>
		extension (global::CashBookExtensions.LicenseConsumer consumer)
		{
			/// <summary>The licence state of the part, as the core tells it for its licence consumers.</summary>
			public Warehouse.Business.Licensing.LicenseConsumerStatus Status =>
				((ILicenseConsumer) consumer).Status;
		}
	}
}
