/*
 * Builds a modal numeric-entry dialog: an entry with an on-screen numpad inside an AxisWindow,
 * optionally topped by three radio buttons that choose a discount mode. The constructor assembles
 * the widgets and wires Enter in the entry to the window's OptionsButton. Run focuses the entry
 * and blocks on the window, after which Value parses the entry text according to the selected
 * mode.
 */
using System;
using Gtk;
using Warehouse.Component;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.AxisWidgets
{
	public class AxisNumValueDialog
	{
		AxisGroup containerWidget = new AxisGroup ();
		Entry valueWidget = new Gtk.Entry ();
		public readonly AxisWindow Window;

		/// <summary>
		/// These are null unless the constructor ran with showCheckBox true, so the three discount
		/// properties below may only be used on such a dialog.
		/// </summary>
		readonly RadioButton rbtnValueDiscount;
		readonly RadioButton rbtnValueDiscountByTotal;
		readonly RadioButton rbtnPercentDicount;

		public bool PercentDiscount { get { return rbtnPercentDicount.Active; } set { rbtnPercentDicount.Active = value; } }
		public bool ValueDiscount { get { return rbtnValueDiscount.Active; } set { rbtnValueDiscount.Active = value; } }
		public bool ValueDiscountByTotal { get { return rbtnValueDiscountByTotal.Active; } set { rbtnValueDiscountByTotal.Active = value; } }

		public AxisNumValueDialog (double initialValue = 0, bool showCheckBox = false, float alignment = 1)
		{
			valueWidget.Alignment = alignment;
			valueWidget.SetSizeRequest (80, -1);

			Gtk.Box containerBox = new Gtk.Box (Gtk.Orientation.Vertical, 0);

			if (showCheckBox) {
				Gtk.Box vbox = new Gtk.Box (Gtk.Orientation.Vertical, 5);
				Gtk.Box hbox = new Gtk.Box (Gtk.Orientation.Horizontal, 0);
				rbtnPercentDicount = new Gtk.RadioButton ("");
				rbtnPercentDicount.Child = new Gtk.Label ();
				((Gtk.Label)rbtnPercentDicount.Child).Markup = new PangoStyle () {
					Bold = true,
					Text = Translator.GetString ("Percent discount"),
					Color = BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? new Cairo.Color (0.0, 0.0, 0.0) : new Cairo.Color (1.0, 1.0, 1.0)
				};
				hbox.PackStart (rbtnPercentDicount, false, false, 0);

				// Created with rbtnPercentDicount as its group, like the next button, so the three
				// choices are mutually exclusive.
				rbtnValueDiscount = new RadioButton (rbtnPercentDicount, "");
				rbtnValueDiscount.Child = new Gtk.Label ();
				((Gtk.Label)rbtnValueDiscount.Child).Markup = new PangoStyle () {
					Bold = true,
					Text = Translator.GetString ("Value discount"),
					Color = BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? new Cairo.Color (0.0, 0.0, 0.0) : new Cairo.Color (1.0, 1.0, 1.0)
				};

				rbtnValueDiscountByTotal = new RadioButton (rbtnPercentDicount, "");
				rbtnValueDiscountByTotal.Child = new Gtk.Label ();
				((Gtk.Label)rbtnValueDiscountByTotal.Child).Markup = new PangoStyle () {
					Bold = true,
					Text = Translator.GetString ("Adjust total to a specified amount"),
					Color = BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? new Cairo.Color (0.0, 0.0, 0.0) : new Cairo.Color (1.0, 1.0, 1.0)
				};
				Gtk.Box hbox1 = new Gtk.Box (Gtk.Orientation.Vertical, 0);
				hbox1.PackStart (rbtnValueDiscount, false, false, 0);
				hbox1.PackStart (rbtnValueDiscountByTotal, false, false, 0);
				vbox.PackStart (hbox, true, true, 0);
				vbox.PackStart (hbox1, true, true, 0);
				containerBox.PackStart (vbox, true, true, 0);
			}

			CssHelper.SetFontCss (valueWidget, (ScreenInfo.Height < 600) ? ExtraFonts.FromString ("bold 16") : ExtraFonts.FromString ("bold 20"));

			var numpad = new AxisNumPadExpander (valueWidget, initialValue, false, true, true);
			// The hide button is clicked once before it is destroyed, so whatever its click sets
			// on the numpad takes effect before the button goes away.
			numpad.HideButton.Click ();
			numpad.ShowAll ();
			numpad.HideButton.Destroy ();

			containerBox.PackStart (numpad, true, true, 0);

			containerWidget.Add (containerBox);

			containerWidget.ShowAll ();

			Window = new AxisWindow (containerWidget, "");
			Window.SetSizeRequest (350, -1);

			// These are hidden after ShowAll has run. NoShowAll on the clear button and on the
			// numpad keeps later ShowAll calls from revealing them again.
			numpad.OkButton.Hide ();
			numpad.NoShowAll = true;
			numpad.ClearButton.Hide ();
			numpad.ClearButton.NoShowAll = true;
			// A released key whose name contains Return and entry activation both click the
			// window's OptionsButton.
			valueWidget.KeyReleaseEvent += (o, args) => {
				if (args.Event.Key.ToString ().Contains ("Return")) {
					Window.OptionsButton.Click ();
				}
			};

			valueWidget.Activated += (a, b) => {
				Window.OptionsButton.Click ();
			};
		}

		public double Value {
			get {
				// Percent mode clamps to 0..100, so text 150 gives 100 and -5 gives 0. The other
				// two modes parse a sale-price currency amount, and a dialog without radio buttons
				// parses a plain number.
				if (rbtnPercentDicount != null) {
					if (rbtnPercentDicount.Active) {
						return Math.Min (Math.Max (0, Percent.ParseExpression (valueWidget.Text)), 100);
					} else {
						return Currency.ParseExpression (valueWidget.Text, PriceType.Sale);
					}
				} else {
					return Number.ParseExpression (valueWidget.Text);
				}
			}
			// Always formats a plain number, whichever mode is selected.
			set {
				valueWidget.Text = Number.ToString (value);
			}
		}

		public AxisDialogResult Run ()
		{
			valueWidget.GrabFocus ();
			return Window.Run ();
		}
	}
}
