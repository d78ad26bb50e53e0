using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Gtk;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// Collapsible variant of the numeric pad that writes its input into a Gtk.Entry or Label.
	/// </summary>
	public class AxisNumPadExpander : Box
	{
		// Display value and entry configuration
		readonly NumberFormatInfo numberFormat;
		readonly bool allowStrings;
		readonly Widget valueWidget;
		string entryValue;
		bool isIddle;

		// Pad widgets
		Box vboxNumPad;
		AxisButton[] numbers;
		AxisButton okButton;
		AxisButton delButton;
		AxisButton dotButton;
		AxisButton hideNumbers;
		AxisButton clearButton;
		private bool isNumber = true;
		private bool isHidden = true;
		private bool textVisible = true;
		List<AxisButton> numWidgetList = new List<AxisButton>();

		// Required by GTK (marshalled wrapper); the managed ctor handles construction.
		protected AxisNumPadExpander(IntPtr raw) : base(raw)
		{
		}

		private bool ClearEntryOnStart
		{
			get;
			set;
		}

		/// <summary>
		/// When true the value is parsed with numeric formatting; otherwise it is kept as a string.
		/// </summary>
		public bool IsNumber
		{
			get => isNumber;
			set => isNumber = value;
		}

		/// <summary>
		/// The raw entered text.
		/// </summary>
		public string GetString() => entryValue;

		/// <summary>
		/// The entered text parsed with a '.' decimal separator (returns 0 on failure).
		/// </summary>
		public double GetNumber()
		{
			double val;
			// NumberStyles.Any also accepts a currency symbol and thousands separators, which the
			// plain pad's Float parsing does not.
			var success = double.TryParse(entryValue, NumberStyles.Any, numberFormat, out val);
			return success ? val : 0;
		}

		/// <summary>
		/// The entered value rounded to an integer.
		/// </summary>
		public int GetInteger()
		{
			return (int)Math.Round(GetNumber(), MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Replaces the current value with <paramref name="val"/> and refreshes the display.
		/// </summary>
		public void SetValue(double val)
		{
			entryValue = val.ToString(numberFormat);
			FillOutEntry();
		}

		public double MaxQuantity { get; set; }

		/// <summary>
		/// Gets the value widget if it is an Entry; otherwise null.
		/// </summary>
		public Entry Entry => valueWidget as Entry;

		public AxisNumPadExpander(Widget valueWidget, double value = 0, bool allowStrings = true, bool textVisible = true, bool isPercent = false) : base(Orientation.Vertical, 2)
		{
			this.valueWidget = valueWidget;

			this.valueWidget.SetSizeRequest(-1, (int)(50 * PresentationDomain.ScreenRetinaScale));
			CssHelper.SetFontCss(this.valueWidget, ExtraFonts.FromString("bold 20"));

			InitializeForm();
			this.allowStrings = allowStrings;
			this.textVisible = textVisible;

			numberFormat = new NumberFormatInfo {
				NumberDecimalSeparator = ".",
				NumberGroupSeparator = string.Empty
			};

			// Percent values are clamped to the range 0 to 100; for example 150 becomes "100".
			if (isPercent) {
				entryValue = Math.Min(Math.Max(0, Percent.ParseExpression(value.ToString())), 100).ToString(numberFormat);
			} else {
				entryValue = value.ToString(numberFormat);
			}

			// In string mode the initial value is always discarded, so the pad starts empty.
			if (allowStrings) {
				entryValue = string.Empty;
			}

			FillOutEntry();

			ClearEntryOnStart = true;
			// The limit is set after the initial value is built, so the initial value itself is
			// not checked against it.
			MaxQuantity = 999999999999999D;
		}

		/// <summary>
		/// Gets the button that hides/shows the keypad.
		/// </summary>
		public AxisButton HideButton => hideNumbers;

		/// <summary>
		/// Gets the OK (accept) button.
		/// </summary>
		public AxisButton OkButton => okButton;

		/// <summary>
		/// Gets the clear button.
		/// </summary>
		public AxisButton ClearButton => clearButton;

		protected void InitializeForm()
		{
			vboxNumPad = new Box(Orientation.Vertical, 2);

			clearButton = new AxisButton(FormHelper.LoadImage("Clear.png", 24, 24)) { DrawBackground = true };
			clearButton.SetSizeRequest((int)(40 * PresentationDomain.ScreenRetinaScale), (int)(40 * PresentationDomain.ScreenRetinaScale));
			hideNumbers = new AxisButton(FormHelper.LoadImage("Up.png", 24, 24)) { DrawBackground = true, OpaqueBackground = false };
			hideNumbers.SetSizeRequest((int)(40 * PresentationDomain.ScreenRetinaScale), (int)(40 * PresentationDomain.ScreenRetinaScale));
			hideNumbers.Clicked += HideNumbers;
			clearButton.Clicked += (a, b) => {
				isIddle = false;
				entryValue = "";
				FillOutEntry();
			};
			okButton = new AxisButton(FormHelper.LoadImage("Ok.png", 24, 24));
			okButton.DrawBackground = true;
			okButton.SetSizeRequest((int)(40 * PresentationDomain.ScreenRetinaScale), (int)(40 * PresentationDomain.ScreenRetinaScale));

			// The collapsed row holds the value widget with the OK, clear and toggle buttons; the
			// keypad is packed only when it is shown.
			var hboxCollapsed = new Box(Orientation.Horizontal, 2);
			Gtk.BoxPacking.PackStartClassic(hboxCollapsed, valueWidget, true, true, 2);
			Gtk.BoxPacking.PackStartClassic(hboxCollapsed, okButton, false, false, 2);
			Gtk.BoxPacking.PackStartClassic(hboxCollapsed, clearButton, false, false, 2);
			Gtk.BoxPacking.PackStartClassic(hboxCollapsed, hideNumbers, false, false, 2);

			// 1-9 in rows of three; dot, 0 and backspace on the last row.
			var hbox1 = new Box(Orientation.Horizontal, 2);
			var hbox2 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };
			var hbox3 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };
			var hbox4 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };
			numbers = new AxisButton[10];
			for (int i = 0; i < 10; i++) {
				numbers[i] = new AxisButton(i.ToString());
				CssHelper.SetFontCss(numbers[i].lbl, ExtraFonts.FromString("Bold 24"));
				numbers[i].lbl.Markup = new PangoStyle {
					Bold = true,
					Size = PangoStyle.TextSize.L,
					Text = i.ToString(),
					Color = !Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme
						? new Cairo.Color(1, 1, 1)
						: new Cairo.Color(0, 0, 0)

				};
				numbers[i].DrawBackground = true;
				numbers[i].CustomData = i;
				numbers[i].Clicked += AddNumber;
				numbers[i].SetSizeRequest((int)(65 * PresentationDomain.ScreenRetinaScale), (int)(65 * PresentationDomain.ScreenRetinaScale));
				numWidgetList.Add(numbers[i]);
			}
			Gtk.BoxPacking.PackStartClassic(hbox1, numbers[1], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox1, numbers[2], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox1, numbers[3], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox2, numbers[4], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox2, numbers[5], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox2, numbers[6], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox3, numbers[7], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox3, numbers[8], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox3, numbers[9], true, true, 1);
			delButton = new AxisButton(FormHelper.LoadImage("Left.png", 24, 24));
			delButton.DrawBackground = true;
			delButton.Clicked += btnBackspace_Clicked;

			dotButton = new AxisButton(".");
			CssHelper.SetFontCss(dotButton.lbl, ExtraFonts.FromString("Bold 30"));
			dotButton.DrawBackground = true;
			dotButton.Clicked += btnDot_Clicked;
			dotButton.lbl.Markup = new PangoStyle {
				Bold = true,
				Size = PangoStyle.TextSize.M,
				Text = ((CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone()).NumberFormat.NumberDecimalSeparator,
				Color = !Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme
					? AxisTheme.DefaultTheme.ColorScheme.PrettyGray
					: new Cairo.Color(0, 0, 0)

			};
			numWidgetList.Add(delButton);
			numWidgetList.Add(dotButton);
			Gtk.BoxPacking.PackStartClassic(hbox4, dotButton, true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox4, numbers[0], true, true, 1);
			Gtk.BoxPacking.PackStartClassic(hbox4, delButton, true, true, 1);

			vboxNumPad.PackStart(hbox1, false, false, 0);
			vboxNumPad.PackStart(hbox2, false, false, 0);
			vboxNumPad.PackStart(hbox3, false, false, 0);
			vboxNumPad.PackStart(hbox4, false, false, 0);

			vboxNumPad.ShowAll();

			// Only the collapsed row is packed here; hideNumbers adds or removes the keypad.
			PackStart(hboxCollapsed, false, false, 0);
			ShowAll();
		}
		/// <summary>
		/// Runs every 3 s while the keypad is open. The first idle tick only arms isIddle, and the
		/// next tick hides the pad, so with no input it closes after about 6 s. A pad whose toggle
		/// button was taken away (as the number dialog does) stays open.
		/// </summary>
		private bool HideOnIddle()
		{
			if (isHidden || hideNumbers.Parent == null) {
				return false;
			}

			// Any key press or display refresh clears isIddle, so activity pushes the hide back.
			if (isIddle) {
				HideNumbers(this, EventArgs.Empty);
				return false;

			} else {
				isIddle = !isIddle;
				return true;
			}

		}

		protected void HideNumbers(object sender, EventArgs e)
		{
			// The idle timer starts as the pad opens; it stops once the pad is hidden again.
			if (isHidden) {
				GLib.Timeout.Add(3000, HideOnIddle);
			}
			if (isHidden) {
				Box hbox = new Box(Orientation.Horizontal, 0);
				hbox.PackStart(FormHelper.LoadImage("Up.png", 24, 24), true, true, 0);
				hbox.ShowAll();
				hideNumbers.CustomWidget = hbox;
				// Packing vboxNumPad again after Remove keeps the same widget, so the digit grid
				// is reused and not rebuilt.
				PackStart(vboxNumPad, false, false, 0);
			} else {
				Box hbox = new Box(Orientation.Horizontal, 0);
				hbox.PackStart(FormHelper.LoadImage("Up.png", 24, 24), true, true, 0);
				hbox.ShowAll();
				hideNumbers.CustomWidget = hbox;
				Remove(vboxNumPad);
			}
			isHidden = !isHidden;
			valueWidget.GrabFocus();
		}

		void AddNumber(object sender, EventArgs e)
		{
			isIddle = false;

			if (ClearEntryOnStart) {
				entryValue = "";
				ClearEntryOnStart = false;
			}

			if (!allowStrings && !entryValue.Contains(".")) {
				entryValue = entryValue.TrimStart('0');
			}

			// double.Parse throws if the text cannot be parsed, unlike the TryParse used in
			// AxisNumPad.
			if (double.Parse(entryValue + ((AxisButton)sender).CustomData?.ToString(), NumberStyles.Float, numberFormat) <= MaxQuantity) {
				entryValue += ((AxisButton)sender).CustomData.ToString();
			}

			FillOutEntry();
		}

		void btnDot_Clicked(object sender, EventArgs e)
		{
			isIddle = false;
			ClearEntryOnStart = false;
			if (entryValue.Contains(".")) {
				return;
			}

			entryValue += ".";
			FillOutEntry();
		}

		void btnBackspace_Clicked(object sender, EventArgs e)
		{
			isIddle = false;
			ClearEntryOnStart = false;
			// Numeric mode uses "" as its floor here, not "0" as in AxisNumPad.
			if (!allowStrings && entryValue == "") {
				return;
			}

			if ((!allowStrings && entryValue.Length > 1) || (allowStrings && entryValue.Length > 0)) {
				entryValue = entryValue.Substring(0, entryValue.Length - 1);
			} else if (allowStrings) {
				entryValue = string.Empty;
			} else {
				entryValue = "";
			}
			FillOutEntry();
		}

		void FillOutEntry()
		{
			isIddle = false;

			// The display uses '.' as stored, with no conversion to the culture's separator.
			valueWidget.ShowAll();
			if (valueWidget is Label label) {
				label.Markup = new PangoStyle {
					Bold = true,
					Size = PangoStyle.TextSize.L,
					Text = textVisible ? entryValue : string.Empty.PadRight(entryValue.Length, '￭')
				};
			} else if (valueWidget is Entry entry) {
				entry.Visibility = textVisible;
				entry.Text = entryValue;
				entry.GrabFocus();
				entry.SelectRegion(entryValue.Length, entryValue.Length);
			}
		}

		protected override void OnShown()
		{
			base.OnShown();
			// Focus moves to the value widget as soon as the pad is shown, so typing goes there
			// straight away.
			valueWidget.GrabFocus();
		}
	}
}
