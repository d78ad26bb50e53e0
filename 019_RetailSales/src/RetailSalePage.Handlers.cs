/*
 * Small nested helper classes of RetailSalePage hold a few state fields and expose methods used as
 * callbacks and event handlers. The helpers cover Yes/Cancel confirmations, payment and
 * sale-detail checks, keypad edits of the quantity entry, price-rule resolution and cell-style row
 * matching. Each handler reads fields such as Owner, the button fields or DotContext, so these
 * must be assigned before it runs.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Warehouse.AxisWidgets;
using App.Text;

namespace Retail.Sales
{
	public partial class RetailSalePage : PageBase
	{
		private sealed partial class Confirmations
		{
			/// <summary>
			/// The callback runs only on Yes; Cancel or closing the dialog drops it.
			/// </summary>
			internal void ShowConfirmDialog (string promo, System.Action callback)
			{
				var response = Message.ShowQuestionDialog (Translator.GetString (TextTable.GetString197 ()), promo, TextTable.GetString40 (), TextTable.GetString56 (), MessageButtons.YesCancel);

				if (response == ResponseType.Yes)
					callback ();
			}

			internal void ConfirmIfRequired (string msg, System.Action t)
			{
				// With the ConfirmPriceRules setting off, t runs at once with no dialog.
				if (BusinessDomain.AppConfiguration.ConfirmPriceRules) {
					var response = Message.ShowQuestionDialog (Translator.GetString (TextTable.GetString197 ()), msg, TextTable.GetString40 (), TextTable.GetString56 (), MessageButtons.YesCancel);
					if (response == ResponseType.Yes)
						t ();
				} else {
					t ();
				}
			}

			internal bool IsSimplePayment (Payment item)
			{
				// Only payments whose type has Cash as its base type count as simple.
				return item.Type.BaseType == BasePaymentType.Cash;
			}

			internal PaymentReceipt CreateReceipt (Payment item)
			{
				return new PaymentReceipt (item);
			}

			internal bool IsItemIdPositive (SaleDetail d)
			{
				// Ids of 0 or less fail this check; IsItemIdValid applies the same test.
				return d.ItemId > 0;
			}

			internal bool HasItemName2 (SaleDetail d)
			{
				// A null, empty or whitespace-only name counts as missing.
				return !string.IsNullOrWhiteSpace (d.ItemName);
			}

			internal bool IsItemIdValid (SaleDetail d)
			{
				return d.ItemId > 0;
			}
		}

		private sealed class RuleFilterContext
		{
			public RetailSalePage Owner;
			public bool priceWithVat;

			internal List<PriceRule> ResolveSaleRules (IEnumerable<PriceRule> rules, Operation<SaleDetail> operation)
			{
				// Rules are resolved against the owner's saleOperation field, using the
				// priceWithVat flag.
				return ConfirmPriceRules<SaleDetail>.GetRulesToApply<SaleDetail> (rules, Owner.saleOperation, priceWithVat);
			}
		}

		private sealed class DotButtonHandlers
		{
			public RetailSalePage Owner;
			public AxisButton btnDot;

			internal void ClearEntry (object s, EventArgs t)
			{
				Owner.entryQtty.Text = string.Empty;
				Owner.entryQtty.GrabFocus ();
			}

			internal void AppendDot (object s, EventArgs t)
			{
				// The button's label text is appended to whatever the entry already holds.
				Owner.entryQtty.Text += btnDot.Label;
			}
		}

		private sealed class NumberButtonHandler
		{
			public AxisButton btnNumber;
			public DotButtonHandlers DotContext;

			internal void AppendNumber (object sender, EventArgs e)
			{
				var owner = DotContext.Owner;

				// The entry is rebuilt from the owner's quantity text, a TextTable string, the
				// trailing quantity and the pressed digit, in that order.
				owner.entryQtty.Text = $"{owner.GetQuantityText ()}{TextTable.GetString115 ()}{owner.GetTrailingQuantity ()}{btnNumber.Label}";
				// The caret moves to the end so the next key press continues after the new digit.
				owner.entryQtty.Position = owner.entryQtty.Text.Length;

				owner.btnClear.Enabled = !owner.entryQtty.Text.Equals (string.Empty);
			}
		}

		private sealed class ExitButtonHandler
		{
			public AxisButton btnExit;

			internal void OnExitClick (object sender, EventArgs s)
			{
				btnExit.Click (true);
			}
		}

		private sealed class PriceRuleResolver
		{
			public bool priceWithVAT;

			internal List<PriceRule> ResolvePriceRules (IEnumerable<PriceRule> rules, Operation<SaleDetail> operation)
			{
				// The operation passed in is used here, with the priceWithVAT flag.
				return ConfirmPriceRules<SaleDetail>.GetRulesToApply<SaleDetail> (rules, operation, priceWithVAT);
			}
		}

		private sealed class CellStyleHandler
		{
			public RetailSalePage Owner;
			public CellStyleQueryEventArgs args;

			internal bool IsStyledRow (SaleDetail detail)
			{
				// Matching is left to the owner, using the row of the queried cell.
				return Owner.MatchesDetailAt (detail, args.Cell.Row);
			}
		}
	}
}
