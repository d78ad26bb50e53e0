using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Component;
using Warehouse.Data;

namespace Retail.Sales
{
	/// <summary>
	/// What joins the page's parts: its constructor (the highlights, the shop's location, the labels, a new
	/// sale, the layout), the finish button's handler, the quantity pad's keys, the end of a line and combos.
	/// </summary>
	public partial class RetailSalePage
	{
		public RetailSalePage ()
		{
			insufficiencyHighlight = new PangoStyle { Color = Colors.Red, Bold = true };
			invalidItemHighlight = new PangoStyle { Color = Colors.Red, Strikethrough = true };
			duplicatedItemHighlight = new PangoStyle { Color = Colors.Blue };
			noteHighlight = new PangoStyle { Italic = true };
			canUseLocationIdWarning = new Dictionary<long, bool> ();
			retailProfile = AppContext.RetailProfile;
			DiscountLocation = Location.Cache.GetById (retailProfile.DiscountFromLocation.Key) ?? Location.GetAll ().First ();
			lblDetailSummary = new Label { Name = "lblDetailSummary" };
			lblOperationSummary = new Label { Name = "lblOperationSummary" };
			lblLastOperationTotal = new Label { Name = "lblLastOperationTotal" };

			LoadSale (null);
			BuildLayout ();
			RebindBarcodeHandler (this, EventArgs.Empty);
		}

		/// <summary>Pays the sale with the payment type of the button (the finish button's own, or one of its list).</summary>
		protected override void OnFinishOperationClicked (object sender, EventArgs e)
		{
			// A sale is paid in an open shift: without one the shift dialog opens first.
			if (!IsShiftOpen ()) {
				OnShiftClicked (sender, e);
				if (!IsShiftOpen ())
					return;
			}
			TryFinalizeSale (PaymentTypeOf (sender));
			FocusRetailGrid ();
		}

		private void BtnNumber_Clicked (object sender, EventArgs e)
		{
			new NumberButtonHandler { btnNumber = (AxisButton) sender, DotContext = new DotButtonHandlers { Owner = this } }.AppendNumber (sender, e);
		}

		private void BtnDot_Clicked (object sender, EventArgs e)
		{
			new DotButtonHandlers { Owner = this, btnDot = (AxisButton) sender }.AppendDot (sender, e);
		}

		private void btnClear_Clicked (object sender, EventArgs e)
		{
			new DotButtonHandlers { Owner = this }.ClearEntry (sender, e);
		}

		/// <summary>Past the last cell of a line: on to the item of the next line (a new line at the end).</summary>
		private void NavigateForwardFromLotLocation (int row, Gdk.Key move)
		{
			if (saleOperation.Details [row].ItemId <= 0) {
				BeginCellEditAt (row, colItem.Index);
				return;
			}
			if (saleOperation.Details.Count <= row + 1)
				saleOperation.AddNewDetail ();
			BeginCellEditAt (row + 1, colItem.Index);
		}

		/// <summary>A combo's line, then a line of each option its groups take by default, on the lines at the end.</summary>
		protected override void AddComboItem (Item item)
		{
			int row = saleOperation.Details.Count - 1;
			if (row < 0 || saleOperation.Details [row].ItemId >= 0) {
				saleOperation.AddNewDetail ();
				row = saleOperation.Details.Count - 1;
			}
			if (!EvaluateItemForRow (row, item, false))
				return;
			SaleDetail parent = saleOperation.Details [row];
			if (!TryChangeQuantity (ref row, 1))
				return;
			ComboDefinition combo = ComboDefinition.Cache.Get (item.Id);
			foreach (ComboOption option in combo?.Groups.SelectMany (g => g.Options.Where (o => o.IsDefault)) ?? Enumerable.Empty<ComboOption> ()) {
				Item optionItem = option.Item;
				if (optionItem == null)
					continue;
				SaleDetail child = saleOperation.AddNewDetail ();
				child.ItemEvaluate (optionItem, ResolvePriceGroup (), false);
				child.Quantity = option.Quantity * parent.Quantity;
				child.OriginalPriceOutEvaluate (option.PriceFor (ResolvePriceGroup ()));
				child.ComboParent = parent;
			}
			saleOperation.AddNewDetail ();
			BeginCellEditAt (saleOperation.Details.Count - 1, colItem.Index);
		}
	}
}
