using System;
using System.Globalization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Preview;

namespace CashBookExtensions
{
	/// <summary>The preview of a consignment; also the source of the documents the purchase-order chooser lists.</summary>
	public class ConsignmentPreview : PreviewOperation
	{
		/// <summary>The purchase orders that pass the query.</summary>
		public static IListModel GetAll (DataQuery query)
		{
			return BusinessDomain.DataAccessProvider.GetAllOperations (OperationType.PurchaseOrder, query);
		}
	}

	public class ConsignmentReturnPreview : PreviewOperation
	{
	}

	public class OfferPreview : PreviewOperation
	{
	}

	public class PurchaseOrderPreview : PreviewOperation
	{
	}
}

namespace App
{
	using System;
	using System.Globalization;
	using Gtk;
	using Warehouse.Business;
	using Warehouse.Business.Entities;
	using Warehouse.Presentation.Dialogs;
	using Warehouse.Presentation.Preview;

	/// <summary>
	/// The cash order of a cash-book entry: shown in a dialog to be printed (OK), its document
	/// <see cref="GetDocument"/>; beside a document list it previews the document.
	/// </summary>
	public class CashBookPrintDialog : PreviewOperation, IDisposable
	{
		private readonly CashBookEntry entry;
		private Dialog dialog;

		public CashBookPrintDialog ()
		{
		}

		public CashBookPrintDialog (CashBookEntry entry)
		{
			this.entry = entry;
		}

		protected virtual string TitleText => Translator.GetString (App.Localization.StringTable.GetString109 ());

		public ResponseType Run ()
		{
			dialog = new Dialog { Name = "dlgCashOrder", Title = TitleText, Modal = true, TransientFor = DialogBase.TopWindow };
			Buffers.ReceiptDocument document = GetDocument ();
			Box box = new Box (Orientation.Vertical, 4) { MarginTop = 8, MarginBottom = 8, MarginStart = 8, MarginEnd = 8 };
			box.Append (new Label (TitleText + " " + entry.Number.ToString ("D10")) { Xalign = 0 });
			box.Append (new Label (document.Date) { Xalign = 0 });
			box.Append (new Label (document.For) { Xalign = 0 });
			box.Append (new Label (document.ReceivedBy) { Xalign = 0 });
			dialog.ContentArea.Append (box);
			dialog.AddButton (Translator.GetString (App.Localization.StringTable.GetString36 ()), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString (App.Localization.StringTable.GetString58 ()), ResponseType.Ok);
			DialogBase.PushModalDialog (dialog);
			try {
				return dialog.Run ();
			} finally {
				DialogBase.PopModalDialog (dialog);
				dialog.Hide ();
			}
		}

		/// <summary>The cash order: the date, what the money is for and its amount, and who paid or took it.</summary>
		public Buffers.ReceiptDocument GetDocument ()
		{
			return new Buffers.ReceiptDocument {
				Date = BusinessDomain.GetFormattedDate (entry.Date),
				For = entry.Description + " " + entry.Amount.ToString ("0.00", CultureInfo.CurrentCulture),
				AcceptedBy = BusinessDomain.LoggedUser?.Name ?? string.Empty,
				ReceivedBy = entry.LocationId > 0 ? Location.Cache.GetById (entry.LocationId)?.Name ?? string.Empty : string.Empty
			};
		}

		public void Dispose ()
		{
			dialog?.Destroy ();
		}
	}

	/// <summary>The cash order of money paid out.</summary>
	public class CashBookEntryExpenseDialog : CashBookPrintDialog
	{
		public CashBookEntryExpenseDialog (CashBookEntry entry) : base (entry)
		{
		}
	}
}
