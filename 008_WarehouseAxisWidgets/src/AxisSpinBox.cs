/*
 * Implements a spin control that is not itself a widget: callers pack Container, which holds up
 * and down buttons, a value label and, for some layouts, a "..." button that opens
 * AxisNumValueDialog for typed entry. Every change goes through the Value setter, which ignores
 * equal values and calls OnValueChanged to clamp or wrap into MinValue..MaxValue, redraw the label
 * and raise ValueChanged. MinReached and MaxReached fire when a button or an assignment runs past
 * a bound.
 */
using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.AxisWidgets
{
	public class AxisSpinBox
	{
		/// <summary>
		/// ValueChanged passes the new value, boxed, as its sender; MinReached and MaxReached pass
		/// a null sender.
		/// </summary>
		public event EventHandler ValueChanged;
		public event EventHandler MinReached;
		public event EventHandler MaxReached;

		bool autoFill, cyclic;
		double step, val, minValue, maxValue;
		Box container;
		Label lblNumber;

		public double Value {
			get { return val; }
			set {
				if (val == value)
					return;
				val = value;
				OnValueChanged ();
			}
		}

		public double MinValue {
			get { return minValue; }
		}

		public double MaxValue {
			get { return maxValue; }
		}

		public int Precision { get; set; }

		public Box Container {
			get { return container; }
		}

		public string Caption { get; set; }

		public AxisSpinBox (double value, double min, double max, double step, int precision = 0,
			bool autoFill = true, bool cyclic = false, AxisOrientation orientation = AxisOrientation.Vertical,
			ValtaTroition position = ValtaTroition.Any)
		{
			Precision = precision;
			// Assigned to the field directly, so the initial value is not clamped, not zero-padded
			// and raises no event.
			val = value;
			minValue = min;
			maxValue = max;
			this.step = step;
			this.autoFill = autoFill;
			this.cyclic = cyclic;
			this.InitializeForm (orientation, position);
		}

		void InitializeForm (AxisOrientation orientation, ValtaTroition position)
		{
			var btnUp = new AxisButton (FormHelper.LoadImage ("Up.png", 24, 24));
			btnUp.DrawBackground = true;
			btnUp.SetSizeRequest (30, 30);
			btnUp.Clicked += on_btnUp_clicked;

			lblNumber = new Label ();
			lblNumber.Xalign = 0.5f;
			lblNumber.Yalign = 0.5f;
			lblNumber.SetSizeRequest (100, 30);
			lblNumber.Text = Number.ToString (Value, Precision);
			CssHelper.SetFontCss (lblNumber, ExtraFonts.FromString ("bold 20"));
			lblNumber.Markup = new PangoStyle () { Bold = true, Text = lblNumber.Text, Color = BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? new Cairo.Color (0.0, 0.0, 0.0) : new Cairo.Color (1.0, 1.0, 1.0) };

			var btnPopup = new AxisButton ("...");
			btnPopup.DrawBackground = true;
			btnPopup.SetSizeRequest (30, 30);
			CssHelper.SetFontCss (btnPopup.GtkLabel, ExtraFonts.FromString ("bold 20"));
			btnPopup.GtkLabel.Markup = new PangoStyle () { Bold = true, Text = "...", Color = BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? new Cairo.Color (0.0, 0.0, 0.0) : new Cairo.Color (1.0, 1.0, 1.0) };
			btnPopup.Clicked += on_btnNumbersPopup_clicked;

			var btnDown = new AxisButton (FormHelper.LoadImage ("Down.png", 24, 24));
			btnDown.DrawBackground = true;
			btnDown.SetSizeRequest (30, 30);
			btnDown.Clicked += on_btnDown_clicked;

			if (orientation == AxisOrientation.Vertical) {
				container = new Box (Gtk.Orientation.Vertical, 5) { Homogeneous = true };
				container.PackStart (btnUp, false, false, 0);
				// Only Right and Left pack the popup button; any other position shows just the
				// label between the arrows.
				switch (position) {

				default:
					container.PackStart (lblNumber, false, false, 0);
					break;
				case ValtaTroition.Right:
					var b2 = new Box (Gtk.Orientation.Horizontal, 0);
					b2.PackStart (lblNumber, false, false, 0);
					b2.PackStart (btnPopup, false, false, 0);
					container.PackStart (b2, true, true, 0);
					break;
				case ValtaTroition.Left:
					var b3 = new Box (Gtk.Orientation.Horizontal, 0);
					b3.PackStart (btnPopup, false, false, 0);
					b3.PackStart (lblNumber, false, false, 0);
					container.PackStart (b3, true, true, 0);
					break;
				}
				container.PackStart (btnDown, false, false, 0);

			} else {
				container = new Box (Gtk.Orientation.Horizontal, 5);
				container.PackStart (lblNumber, false, false, 0);
				container.PackStart (btnDown, false, false, 0);
				container.PackStart (btnUp, false, false, 0);
				container.PackStart (btnPopup, false, false, 0);
			}

			container.ShowAll ();
		}

		/// <summary>
		/// Sizes only the label; the buttons keep their 30x30 request.
		/// </summary>
		public void SetSizeRequest (int width, int height)
		{
			lblNumber.SetSizeRequest (width, height);
		}

		/// <summary>
		/// Out-of-range values are clamped, or wrapped when cyclic, through the Value setter. That
		/// nested call redraws the label and raises ValueChanged.
		/// </summary>
		void OnValueChanged ()
		{
			if (val > maxValue) {
				Value = cyclic ? minValue : maxValue;
				if (MaxReached != null)
					MaxReached (null, EventArgs.Empty);
				return;
			} else if (val < minValue) {
				Value = cyclic ? maxValue : minValue;
				if (MinReached != null)
					MinReached (null, EventArgs.Empty);
				return;
			}

			lblNumber.Text = Number.ToString (val, Precision);
			if (autoFill)
				lblNumber.Text = lblNumber.Text.PadLeft (maxValue.ToString ().Length, '0');
			lblNumber.Markup = new PangoStyle () { Bold = true, Text = lblNumber.Text, Color = BusinessDomain.AppConfiguration.UseClasicIntefaceTheme ? new Cairo.Color (0.0, 0.0, 0.0) : new Cairo.Color (1.0, 1.0, 1.0) };

			if (ValueChanged != null)
				ValueChanged (val, EventArgs.Empty);
		}

		void on_btnNumbersPopup_clicked (object sender, EventArgs e)
		{
			var axisNumValueDialog = new AxisNumValueDialog (Value);
			// Uses Caption as the heading when set, else the translated "Value". The dialog is
			// built without radio buttons, so its Value is a plain number.
			axisNumValueDialog.Window.Heading = String.IsNullOrEmpty (Caption) ? Translator.GetString ("Value") : Caption;

			DialogBase.PushModalDialog (axisNumValueDialog.Window);
			if (axisNumValueDialog.Run () != AxisDialogResult.Accepted)
				return;

			double v = axisNumValueDialog.Value;
			// Out-of-range input shows an error and reopens the dialog through a nested call,
			// repeating until the user enters a value in range or leaves without accepting.
			if (v < MinValue || v > MaxValue) {
				MessageError.ShowDialog (Translator.GetString ("The selected number is out of range. Please try again."));
				this.on_btnNumbersPopup_clicked (sender, e);
				return;
			}

			Value = axisNumValueDialog.Value;
		}

		void on_btnUp_clicked (object sender, EventArgs e)
		{
			// Past the top it jumps to the max, or to the min when cyclic, and raises MaxReached
			// even if the value already sat at the max.
			if (val + step > maxValue) {
				Value = cyclic ? minValue : maxValue;
				if (MaxReached != null)
					MaxReached (null, EventArgs.Empty);
			} else {
				// Snaps up to the next multiple of step: with step 5, 7 becomes 7 + (5 - 2) = 10,
				// and 10 becomes 15.
				Value += step - val % step;
			}
		}

		void on_btnDown_clicked (object sender, EventArgs e)
		{
			if (val - step < minValue) {
				Value = cyclic ? maxValue : minValue;
				if (MinReached != null)
					MinReached (null, EventArgs.Empty);
			} else {
				// Snaps down to the previous multiple of step: with step 5, 7 becomes 7 - 2 = 5
				// and 10 becomes 5; with step 1 it always subtracts 1.
				Value = Value - ((step != 1 && val % step != 0) ? val % step : step);
			}
		}
	}
}
