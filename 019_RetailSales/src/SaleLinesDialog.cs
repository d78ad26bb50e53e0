/*
 * Builds a window for choosing how much of each named line of an existing sale to select, with
 * each line capped at the quantity not yet returned. The constructor makes one SaleRow per line
 * and keeps them in rows. A row gets a spin box only when something remains, and a label
 * otherwise. Spin changes and the All/None buttons update each row's Quantity and then call
 * UpdateTotals, which refreshes the subtotals, the total and the options button. GetSelectedLines
 * runs the window modally and returns (line, quantity) pairs, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;
namespace Retail.Sales;

public class SaleLinesDialog
{
	/// <summary>
	/// Max is the quantity still available for the line; Quantity is the current choice and always
	/// stays between 0 and Max.
	/// </summary>
	private sealed class SaleRow
	{
		public SaleDetail Line;

		public double Max;

		public double Quantity;

		public Label Subtotal;

		public AxisSpinBox Spin;
	}

	private sealed class RowSpinHandler
	{
		public SaleRow row;

		public SaleLinesDialog Owner;

		public AxisSpinBox spin;

		internal void OnSpinValueChanged(object sender, EventArgs e)
		{
			// Clamps whatever the spin reports, so with Max 3 a value of 5 becomes 3 and -1
			// becomes 0.
			row.Quantity = Math.Min(row.Max, Math.Max(0.0, spin.Value));
			Owner.UpdateTotals();
		}
	}

	private readonly Sale sale;

	private readonly AxisWindow window;

	private readonly List<SaleRow> rows = new List<SaleRow>();

	private readonly Label lblTotal = new Label
	{
		Xalign = 1f,
		Hexpand = true
	};

	public SaleLinesDialog(Sale sale, Dictionary<long, double> returnedQuantities)
	{
		this.sale = sale;
		Box child = new Box(Orientation.Vertical, 6);
		// Lines with a blank item name get no row, so they can never be selected.
		foreach (SaleDetail item in sale.Details.Where((SaleDetail v) => !string.IsNullOrWhiteSpace(v.ItemName)))
		{
			// A missing key leaves returned at 0; the lookup is by ItemId, so two lines of one
			// item each subtract the full returned amount.
			returnedQuantities.TryGetValue(item.ItemId, out var returned);
			// Sold 5 with 2 returned gives 3; with 7 returned it gives 0, not -2.
			double available = Math.Max(0.0, item.Quantity - returned);
			SaleRow row = new SaleRow
			{
				Line = item,
				Max = available,
				Quantity = available
			};
			rows.Add(row);
			child.Append(BuildRow(row, returned));
		}
		ScrolledWindow content = new ScrolledWindow
		{
			Child = child,
			Vexpand = true,
			MinContentHeight = 200
		};
		content.SetPolicy(PolicyType.Never, PolicyType.Automatic);
		AxisButton btnAll = new AxisButton(Translator.GetString(TextTable.GetString38()))
		{
			DrawBackground = true
		};
		btnAll.SetSizeRequest(90, 40);
		btnAll.Clicked += OnAllClicked;
		AxisButton btnNone = new AxisButton(Translator.GetString(TextTable.GetString39()))
		{
			DrawBackground = true
		};
		btnNone.SetSizeRequest(90, 40);
		btnNone.Clicked += OnNoneClicked;
		Box box = new Box(Orientation.Horizontal, 8)
		{
			MarginTop = 8
		};
		box.Append(btnAll);
		box.Append(btnNone);
		box.Append(lblTotal);
		Box mainBox = new Box(Orientation.Vertical, 6);
		mainBox.Append(content);
		mainBox.Append(box);
		// Caps the window at 720 by 600 and leaves a 40-pixel margin on smaller screens.
		int widthRequest = Math.Min(Workstation.ScreenWidth - 40, 720);
		int heightRequest = Math.Min(ScreenInfo.Height - 40, 600);
		window = new AxisWindow(mainBox, TextTable.GetString40(), WindowType.Toplevel, false, widthRequest, heightRequest)
		{
			Heading = string.Format(Translator.GetString(TextTable.GetString41()), sale.Id)
		};
		window.OptionsButton.Label = Translator.GetString(TextTable.GetString42());
		window.OptionsButton.GtkLabel.Markup = Workstation.A(Translator.GetString(TextTable.GetString42()), PangoStyle.TextSize.Small);
		window.HideButton.GtkLabel.Markup = Workstation.A(Translator.GetString(TextTable.GetString43()), PangoStyle.TextSize.Small);
		// Must run after window is assigned, because UpdateTotals sets window.OptionsButton.
		UpdateTotals();
	}

	private Widget BuildRow(SaleRow row, double returned)
	{
		RowSpinHandler handler = new RowSpinHandler();
		handler.row = row;
		handler.Owner = this;
		SaleDetail line = handler.row.Line;
		Box box = new Box(Orientation.Horizontal, 8);
		Box box2 = new Box(Orientation.Vertical, 2)
		{
			Hexpand = true,
			Valign = Align.Center
		};
		Label label = new Label
		{
			Xalign = 0f,
			Ellipsize = Pango.EllipsizeMode.End,
			UseMarkup = true
		};
		label.Markup = TextTable.GetString44() + GLib.Markup.EscapeText(line.ItemName) + TextTable.GetString45();
		string text = string.Format(TextTable.GetString46(), FormatQuantity(line.Quantity), Currency.ToString(line.PriceOutPlusVAT));
		// The 0.0001 tolerance treats floating-point leftovers as zero here and elsewhere.
		if (returned > 0.0001)
		{
			text = text + TextTable.GetString47() + string.Format(Translator.GetString(TextTable.GetString48()), FormatQuantity(returned));
		}
		Label widget = new Label
		{
			Xalign = 0f,
			UseMarkup = true,
			Markup = TextTable.GetString49() + GLib.Markup.EscapeText(text) + TextTable.GetString50()
		};
		box2.Append(label);
		box2.Append(widget);
		box.Append(box2);
		// Rows with nothing left show a label instead, and their Spin stays null.
		if (handler.row.Max > 0.0001)
		{
			// A fractional Max such as 2.5 gets 3 decimal places, while a whole Max such as 4 gets
			// none.
			int decimalDigits = ((Math.Abs(handler.row.Max - Math.Round(handler.row.Max)) > 0.0001) ? 3 : 0);
			handler.spin = new AxisSpinBox(handler.row.Max, 0.0, handler.row.Max, 1.0, decimalDigits, false, false, AxisOrientation.Horizontal)
			{
				Caption = line.ItemName
			};
			handler.spin.SetSizeRequest(70, 40);
			handler.spin.ValueChanged += handler.OnSpinValueChanged;
			handler.row.Spin = handler.spin;
			box.Append(handler.spin.Container);
		}
		else
		{
			Label widget2 = new Label
			{
				Xalign = 1f,
				UseMarkup = true,
				Markup = TextTable.GetString49() + GLib.Markup.EscapeText(Translator.GetString(TextTable.GetString51())) + TextTable.GetString50()
			};
			box.Append(widget2);
		}
		// Every row gets a subtotal label, because UpdateTotals writes to all of them.
		handler.row.Subtotal = new Label
		{
			Xalign = 1f,
			WidthRequest = 100
		};
		box.Append(handler.row.Subtotal);
		return box;
	}

	private static string FormatQuantity(double value)
	{
		return value.ToString(TextTable.GetString52());
	}

	private void SetAllQuantities(bool all)
	{
		// Rows without a spin are skipped and keep their quantity.
		foreach (SaleRow item in rows.Where((SaleRow v) => v.Spin != null))
		{
			item.Spin.Value = (all ? item.Max : 0.0);
		}
		UpdateTotals();
	}

	private void UpdateTotals()
	{
		double total = 0.0;
		foreach (SaleRow row in rows)
		{
			// Each subtotal is rounded before it is added, so the total matches the sum of the
			// shown subtotals.
			double subtotal = Currency.Round(row.Quantity * row.Line.PriceOutPlusVAT);
			total += subtotal;
			row.Subtotal.Text = ((row.Quantity > 0.0001) ? Currency.ToString(subtotal) : string.Empty);
		}
		lblTotal.UseMarkup = true;
		lblTotal.Markup = TextTable.GetString53() + GLib.Markup.EscapeText(string.Format(Translator.GetString(TextTable.GetString54()), Currency.ToString(total))) + TextTable.GetString55();
		// The options button is enabled only while at least one row has a quantity above the
		// tolerance.
		window.OptionsButton.Enabled = rows.Any((SaleRow v) => v.Quantity > 0.0001);
	}

	public List<KeyValuePair<SaleDetail, double>> GetSelectedLines()
	{
		// This is also true when rows is empty, so a sale with no named lines only shows the
		// message.
		if (rows.All((SaleRow v) => v.Max <= 0.0001))
		{
			Message.ShowDialog(Translator.GetString(TextTable.GetString42()), TextTable.GetString56(), string.Format(Translator.GetString(TextTable.GetString57()), sale.Id), TextTable.GetString56());
			return null;
		}
		// Any result other than OK returns null, the same value as the nothing-left case.
		if (window.Run(true) != AxisDialogResult.OK)
		{
			return null;
		}
		// Keeps rows in display order and drops those with a zero quantity.
		return (from v in rows
			where v.Quantity > 0.0001
			select new KeyValuePair<SaleDetail, double>(v.Line, v.Quantity)).ToList();
	}

	private void OnAllClicked(object sender, EventArgs e)
	{
		SetAllQuantities(true);
	}

	private void OnNoneClicked(object sender, EventArgs e)
	{
		SetAllQuantities(false);
	}
}
