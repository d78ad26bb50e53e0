using System;
using System.Collections.Generic;
using System.Linq;
using App.ItemImages;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Retail.Sales
{
	/// <summary>The cashier's shift dialog (open, close, count, its receipt reports): the front office's (013) under 019's name.</summary>
	public class DlgShiftCntrl : ShiftReceiptReportsDialog
	{
		public DlgShiftCntrl (long cashbookLocationId, long discountLocationId, List<ReceiptReport> reports)
			: base (cashbookLocationId, discountLocationId, reports, null)
		{
		}
	}

	/// <summary>The customers to pick the sale's from (the front office's partner picker, 013), of a group.</summary>
	public class PartnerList : PartnerSelector
	{
		public PartnerList (long groupId) : base (groupId)
		{
		}

		/// <summary>The customer picked; null when the picker is closed.</summary>
		public Partner Choose () => ShowDialog ();
	}

	/// <summary>The page's shared buttons and the summary of partner, discount and totals (the front office's, 013).</summary>
	public static class OperationFormBase
	{
		/// <summary>The value the fiscal printer is opened with on the next sale; emptied when the page starts a new one.</summary>
		public static string openFiscalParameter = string.Empty;

		/// <summary>A wide toolbar button (clear all the lines).</summary>
		public static AxisButton CreateWideButton ()
		{
			return new AxisButton (FormHelper.LoadImage ("Cancel.png", AppContext.ToolbarIconSize, AppContext.ToolbarIconSize)) { DrawBackground = true };
		}

		public static AxisGroup CreateSummaryGroup (AxisButton btnPartner, AxisButton btnDiscount, AxisToggleButton btnVATExempt, Label lblDiscountValue, Label lblSubtotalValue, Label lblAmountValue, string strTaxVAT)
		{
			return SalesPage.CreatePartnerGroup (btnPartner, btnDiscount, btnVATExempt, lblDiscountValue, lblSubtotalValue, lblAmountValue, strTaxVAT);
		}
	}

	/// <summary>The items panel's buttons as the retail page asks for them (013's item grid).</summary>
	public static class ItemsPanelExtensions
	{
		/// <summary>The bar under the tiles: the sort and page buttons (also added to the page's buttons).</summary>
		public static Widget GetPageButtons (this ItemsGridView items, List<AxisBaseButton> buttons)
		{
			return items.BuildSortBar (buttons);
		}

		/// <summary>The buttons of the item groups.</summary>
		public static List<AxisButton> GetDelegateButtons (this ItemsGridView items, int width, int height)
		{
			return items.BuildGroupButtons (width, height);
		}

		/// <summary>The tiles of the items whose name or code has the text.</summary>
		public static void FilterItems (this ItemsGridView items, string text)
		{
			items.SearchItems (text);
		}
	}

	/// <summary>A plug-in of the retail page (at <c>/Warehouse/Presentation/RetailPlugin</c>): its widget shows in the summary row.</summary>
	public interface IRetailPlugin
	{
		Widget StatusWidget { get; }
	}

	/// <summary>
	/// The invoice made after a sale: its customer, number and date, saved as the sale's invoice (the sale's state
	/// becomes Invoiced) and printed.
	/// </summary>
	public class EditNewInvoice : IDisposable
	{
		private readonly Sale sale;
		private readonly Dialog dialog;
		private readonly Entry txtRecipient;

		public EditNewInvoice (Sale sale)
		{
			this.sale = sale;
			dialog = new Dialog { Title = Translator.GetString ("Invoice"), Name = "dlgEditNewInvoice", DefaultWidth = 420 };
			Box box = new Box (Orientation.Vertical, 6) { MarginTop = 8, MarginBottom = 8, MarginStart = 8, MarginEnd = 8 };
			box.Append (new Label (string.Format (Translator.GetString ("Invoice of sale No. {0}, {1}"), sale.Id, BusinessDomain.GetFormattedDate (sale.Date))) { Xalign = 0 });
			txtRecipient = new Entry { Text = sale.PartnerName, Name = "txtRecipient" };
			box.Append (txtRecipient);
			box.Append (new Label (Currency.ToString (sale.TotalPlusVAT)) { Xalign = 1 });
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			dialog.ContentArea.Append (box);
		}

		public ResponseType Run ()
		{
			ResponseType response = dialog.Run ();
			if (response == ResponseType.Ok) {
				sale.SetState (OperationState.Invoiced);
				sale.Commit ();
				SaleReceipt receipt = new SaleReceipt (sale) { RecipientName = txtRecipient.Text, ReceiptTitle = Translator.GetString ("Invoice") };
				FormHelper.PrintPreviewObject (receipt);
			}
			dialog.Hide ();
			return response;
		}

		public void Dispose ()
		{
			dialog.Destroy ();
		}
	}
}

namespace Warehouse.Business.Entities
{
	/// <summary>The printout of a payment: its number, date, partner, type and amount.</summary>
	public class PaymentReceipt : Receipt
	{
		public PaymentReceipt (Payment payment)
		{
			DocumentNumber = payment.OperationId.ToString ();
			ReceiptNumber = payment.Id.ToString ();
			ReceiptDate = BusinessDomain.GetFormattedDate (payment.Date);
			ReceiptTitle = Translator.GetString ("Payment");
			RecipientName = payment.PartnerName;
			Note = string.Format ("{0}: {1}", payment.Type?.Name, Currency.ToString (payment.Quantity));
		}

		public override string Name => ReceiptTitle;

		public override string FormName => "PaymentReceipt";
	}
}

namespace Warehouse.Presentation.Suggestion
{
	using ValtaTro.Addins;

	/// <summary>
	/// What to offer for a code that finds no item: the widgets of the providers of <see cref="AddinPath"/> that
	/// take the value, in a window; the item one suggests is returned. Null when none takes it or the window is
	/// closed, and the page goes on to its own look-up (a customer card, the item chooser).
	/// </summary>
	public static class EntityMissing
	{
		public const string AddinPath = "/Warehouse/Presentation/EntityMissing";

		public static Item [] ShowItemMissing (string value, Operation operation, OperationDetail detail)
		{
			ISuggestionProvider [] providers = AddinManager.GetExtensionObjects<ISuggestionProvider> (AddinPath)
				.Where (p => p.SupportedEntities.HasFlag (SuggestionEntityType.Items) && p.CheckAvailableFor (value, detail)).OrderBy (p => p.Order).ToArray ();
			if (providers.Length == 0)
				return null;

			Item [] items = null;
			Dialog dialog = new Dialog { Name = "dlgEntityMissing", Title = Translator.GetString ("Item not found") };
			EventHandler<EntitySuggestedEventArgs> suggested = (o, e) => {
				items = e.Entity as Item [] ?? (e.Entity is Item item ? new [] { item } : null);
				dialog.Respond (ResponseType.Ok);
			};
			dialog.ContentArea.Append (new Label (value) { MarginTop = 6 });
			foreach (ISuggestionProvider provider in providers) {
				provider.EntitySuggested += suggested;
				foreach (Widget widget in provider.GetWidget (value, operation, detail))
					dialog.ContentArea.Append (widget);
			}
			dialog.AddButton (Translator.GetString ("Close"), ResponseType.Cancel);
			DialogBase.PushModalDialog (dialog);
			dialog.Run ();
			DialogBase.PopModalDialog (dialog);
			foreach (ISuggestionProvider provider in providers)
				provider.EntitySuggested -= suggested;
			dialog.Destroy ();
			return items;
		}
	}
}

namespace Warehouse.Business.BarcodeGenerators
{
	/// <summary>The barcodes of the world's numbering (EAN-8, EAN-13, UPC-A, GTIN-14): digits with a right check digit.</summary>
	public static class BarcodeGenerator
	{
		public static bool IsValidGlobalBarcode (string code)
		{
			if (string.IsNullOrEmpty (code) || !code.All (char.IsDigit) || !(code.Length == 8 || code.Length == 12 || code.Length == 13 || code.Length == 14))
				return false;
			int sum = 0;
			// From the right, leaving out the check digit, the digits weigh 3, 1, 3...
			for (int i = code.Length - 2, weight = 3; i >= 0; i--, weight = 4 - weight)
				sum += (code [i] - '0') * weight;
			return (10 - sum % 10) % 10 == code [code.Length - 1] - '0';
		}
	}
}
