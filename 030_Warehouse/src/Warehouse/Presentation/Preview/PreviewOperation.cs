/*
 * Shows one document as a header line plus a three-column list of its lines: item, quantity and
 * price, all held as text. LoadOperation replaces whatever was shown. When the document is saved
 * but has no lines loaded, it reads them first. Passing null clears the view. The
 * document-specific subclasses add nothing and share this layout.
 */
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Warehouse.Presentation.Preview
{
	/// <summary>A document shown read-only beside a list of documents: its head and its lines.</summary>
	public class PreviewOperation : Box
	{
		protected readonly Label lblHeader = new Label { Xalign = 0 };
		/// <summary>
		/// All three columns are strings; numbers are formatted before they are stored.
		/// </summary>
		protected readonly ListStore store = new ListStore (typeof (string), typeof (string), typeof (string));

		public PreviewOperation () : base (Orientation.Vertical, 4)
		{
			TreeView view = new TreeView (store) { HeadersVisible = true, Vexpand = true };
			string [] captions = { "Item", "Quantity", "Price" };
			for (int i = 0; i < captions.Length; i++) {
				CellRendererText cell = new CellRendererText ();
				// Only the item column expands to take spare width.
				TreeViewColumn column = new TreeViewColumn { Title = Translator.GetString (captions [i]), Expand = i == 0 };
				column.PackStart (cell, true);
				column.AddAttribute (cell, "text", i);
				view.AppendColumn (column);
			}
			Append (lblHeader);
			Append (view);
		}

		public Operation Operation { get; private set; }

		/// <summary>Shows the document; its lines are read when it has none yet.</summary>
		public virtual void LoadOperation (Operation operation)
		{
			Operation = operation;
			store.Clear ();
			if (operation == null) {
				lblHeader.SetText (string.Empty);
				return;
			}
			// A document with Id zero or below is never read, so an unsaved document with no lines
			// shows an empty list.
			if (operation.DetailsBase.Count == 0 && operation.Id > 0)
				operation.LoadDetails ();
			lblHeader.SetText ($"{Translator.GetOperationTypeGlobalName (operation.OperationType)} {operation.FormattedOperationNumber}  {BusinessDomain.GetFormattedDate (operation.Date)}  {operation.PartnerName}");
			// Quantity keeps up to three decimals and price always two: a quantity of 2.5 shows as
			// 2.5, a price of 3 as 3.00. The document decides for each line whether its purchase
			// or sale price is shown.
			foreach (OperationDetail line in operation.DetailsBase.Cast<OperationDetail> ())
				store.AppendValues (line.ItemName, line.Quantity.ToString ("0.###", CultureInfo.CurrentCulture),
					(operation.ShowsPriceIn (line) ? line.PriceIn : line.PriceOut).ToString ("0.00", CultureInfo.CurrentCulture));
		}
	}

	public class PreviewSale : PreviewOperation
	{
	}

	public class PreviewPurchase : PreviewOperation
	{
	}

	public class PreviewWaste : PreviewOperation
	{
	}

	public class PreviewStockTaking : PreviewOperation
	{
	}

	public class PreviewTransfer : PreviewOperation
	{
	}

	public class PreviewInvoiceReceived : PreviewOperation
	{
	}

	public class PreviewSaleReturn : PreviewOperation
	{
	}

	public class PreviewProduction : PreviewOperation
	{
	}

	public class PreviewTransferOrder : PreviewOperation
	{
	}
}
