using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Pango;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Data;
using Box = Gtk.Box;

namespace Kiosk
{
	// One chip of the active ticket's line cart - a product photo, name, its one-line notes,
	// unit price and a -/qty/+ stepper, separated by hairline rules. +, - and x
	// raise StepRequested / DropRequested; the edit button raises EditRequested; -1 / 1 are the
	// steps the StepRequested handler receives.
	public class SaleLineRow : Box
	{
		private readonly Label qty, sum, unitPrice;
		// The cart's lines, kept to re-derive a combo line's childs - which are shown grouped
		// under their parent, not in the cart's flat listing - every time one changes.
		private readonly IEnumerable<SaleDetail> siblings;

		// The line's unit price AND total, each rolled up with its Combo components'.
		private double ItemPrice()
		{
			// The unit price folds in each combo child's price scaled to one parent unit. For
			// example, a parent at qty 2 with a child at qty 4 and price 1.50 adds 1.50 * (4 / 2)
			// = 3.00.
			var price = Detail.UnitPriceOutPlusVAT;
			// A zero parent quantity would make that per-unit share a division by zero, so the row
			// then shows the parent's own price alone.
			if (siblings == null || Number.IsZero(Detail.UnitQuantity))
				return price;

			foreach (var combo in ComboService.Children(siblings, Detail))
				price += combo.UnitPriceOutPlusVAT * (combo.UnitQuantity / Detail.UnitQuantity);

			return price;
		}

		private double ItemSum()
		{
			// The total adds the children's totals as they stand, with no scaling, so it stays
			// right even when the quantity is zero.
			var sum = Detail.TotalPlusVAT;
			if (siblings != null)
				foreach (var combo in ComboService.Children(siblings, Detail))
					sum += combo.TotalPlusVAT;

			return sum;
		}

		protected SaleLineRow(IntPtr i) : base(i) { }

		/// <summary>
		/// Without k the row shows no combo components, and both the price and the total leave the
		/// children out.
		/// </summary>
		public SaleLineRow(SaleDetail i, ScreenLayout j, IEnumerable<SaleDetail> k = null) : base(Gtk.Orientation.Horizontal, 0)
		{
			Detail = i;
			siblings = k;
			this.AddCssClass("ks-line");

			var item = Item.Cache.GetById(i.ItemId);

			// photo, its thumbnail width + breathing room
			var photo = new Box(Gtk.Orientation.Vertical, 0) { Valign = Align.Fill };
			photo.AddCssClass("ks-chip-photo");
			// The photo column is the thumbnail size plus 20 scaled units, so the picture keeps a
			// margin on both sides.
			photo.SetSizeRequest(j.CartImage + j.Scaled(20), -1);
			var widget = ItemImages.CreateItemImageWidget(item, j.CartImage, "ks-glyph");
			widget.Valign = Align.Center;
			widget.Vexpand = true;
			photo.Append(widget);
			Append(photo);

			// name (one line) then its components and notes, each on its own row
			int margin = j.Scaled(16);
			var detail = new Box(Gtk.Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center, MarginStart = margin, MarginEnd = margin, MarginTop = j.Scaled(12), MarginBottom = j.Scaled(12) };

			var name = KioskStyles.CreateLabel("ks-chip-name", i.UnitItemName, 0f);
			name.Ellipsize = EllipsizeMode.End;
			detail.Append(name);

			// the line's combo components
			if (k != null)
			{
				// The components text is built from k, the cart's lines, so a child shows under
				// its parent rather than as a line of its own.
				var constituents = ComboService.ComponentsText(k, i, true);
				if (constituents.Length > 0)
				{
					var components = KioskStyles.CreateLabel("ks-chip-notes", constituents, 0f);
					components.Wrap = true;
					components.LineWrapMode = Pango.WrapMode.WordChar;
					detail.Append(components);
				}
			}

			var note = KdsNote.Parse(i.Note);
			// Modifiers are joined with a thin space. The free note follows after an em dash, or
			// stands alone when there are no modifiers.
			var o = string.Join("\u2009", note.Modifiers);
			if (note.Note.Length > 0)
				o = o.Length == 0 ? note.Note : o + " \u2014 " + note.Note;

			if (o.Length > 0)
			{
				var notes = KioskStyles.CreateLabel("ks-chip-notes", o, 0f);
				notes.Ellipsize = EllipsizeMode.End;
				detail.Append(notes);
			}

			// the total lives in its own column, not here
			int priceP = AppHost.AppConfig.CurrencyPrecision;
			// The unit label is kept in a field so RefreshValues can rewrite it after a quantity
			// change.
			unitPrice = KioskStyles.CreateLabel("ks-chip-price", Currency.ToString(ItemPrice(), priceP), 0f);
			detail.Append(unitPrice);
			Append(detail);

			// --- edit ---
			Append(Separator(j));
			var edit = KioskStyles.CreateNamedButton("✎", "ks-icon", "ks-edit");
			edit.Valign = Align.Center;
			edit.MarginStart = edit.MarginEnd = margin;
			edit.TooltipText = Translator.GetString("Edit");
			edit.Clicked += OnEdit;
			Append(edit);
			Append(Separator(j));

			// --- -/qty/+ ---
			var controls = new Box(Gtk.Orientation.Horizontal, j.Scaled(10)) { Valign = Align.Center, MarginStart = margin, MarginEnd = margin };
			var minus = KioskStyles.CreateNamedButton("−", "ks-step", "ks-minus");
			minus.Clicked += OnMinus;
			qty = KioskStyles.CreateLabel("ks-chip-qty", KioskStyles.FormatQuantity(i.UnitQuantity), 0.5f);
			var plus = KioskStyles.CreateNamedButton("+", "ks-step", "ks-plus");
			plus.Clicked += OnPlus;
			controls.Append(minus);
			controls.Append(qty);
			controls.Append(plus);
			Append(controls);

			// --- total ---
			Append(Separator(j));
			// The total column has a fixed minimum width, so the columns of stacked rows line up
			// whatever the amount.
			sum = KioskStyles.CreateLabel("ks-chip-total", Currency.ToString(ItemSum(), priceP), 0.5f);
			sum.Valign = Align.Center;
			sum.MarginStart = sum.MarginEnd = margin;
			sum.SetSizeRequest(j.Scaled(110), -1);
			Append(sum);
			Append(Separator(j));

			// --- x | remove ---
			var remove = KioskStyles.CreateNamedButton("✕", "ks-remove", "ks-remove");
			remove.Valign = Align.Center;
			remove.MarginStart = remove.MarginEnd = margin;
			remove.TooltipText = Translator.GetString("Remove");
			remove.Clicked += OnDrop;
			Append(remove);
		}

		public SaleDetail Detail { get; }

		public event EventHandler<int> StepRequested;
		public event EventHandler DropRequested;
		public event EventHandler EditRequested;

		/// <summary>Re-renders the quantity, unit price and total - the line's quantity was edited.</summary>
		public void RefreshValues()
		{
			// Quantity, unit price and total are all read again from Detail and siblings, so any
			// change to a child line shows here too.
			int p = AppHost.AppConfig.CurrencyPrecision;
			qty.Text = KioskStyles.FormatQuantity(Detail.UnitQuantity);
			unitPrice.Text = Currency.ToString(ItemPrice(), p);
			sum.Text = Currency.ToString(ItemSum(), p);
		}

		// the hairline rule splitting the chip into its columns
		private static Widget Separator(ScreenLayout d)
		{
			var separator = new Box(Gtk.Orientation.Vertical, 0);
			separator.AddCssClass("ks-chip-rule");
			separator.SetSizeRequest(1, -1);
			// The top and bottom margins keep the rule shorter than the row, so it never touches
			// the chip's edges.
			separator.MarginTop = separator.MarginBottom = d.Scaled(18);
			return separator;
		}

		private void OnEdit(object _, EventArgs __) { EditRequested?.Invoke(this, EventArgs.Empty); }
		/// <summary>
		/// The step sent with StepRequested is signed: -1 for minus and 1 for plus. The handler
		/// applies it to the quantity.
		/// </summary>
		private void OnMinus(object _, EventArgs __) { StepRequested?.Invoke(this, -1); }
		private void OnPlus(object _, EventArgs __) { StepRequested?.Invoke(this, 1); }
		private void OnDrop(object _, EventArgs __) { DropRequested?.Invoke(this, EventArgs.Empty); }
	}
}
