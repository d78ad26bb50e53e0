using System;
using System.Globalization;
using Warehouse.Component;
using Warehouse.Presentation;
using Gtk;
using Warehouse.Business.Entities;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// Touch numeric pad with a large display: digits, decimal point, backspace and OK/delete.
	/// Digit grid/button sizes are scaled through the platform screen-retina factor.
	/// </summary>
	public class AxisNumPad : Box
	{
		// Display value and entry configuration
		readonly NumberFormatInfo numberFormat;
		/// <summary>
		/// When true, an empty value is allowed and leading zeros are kept; when false, the value
		/// falls back to "0".
		/// </summary>
		readonly bool allowStrings;
		readonly bool allowOkButton;
		readonly Widget valueWidget;
		string entryValue;
		private bool isNumber = true;
		private bool textVisible = true;

		// Pad widgets
		Box vboxNumPad;
		AxisButton[] numbers;
		AxisButton okButton;
		AxisButton delButton;
		AxisButton dotButton;

		/// <summary>
		/// The base size is scaled by the retina factor in the constructor and again in
		/// SetSizeRequest, so the height request uses the factor twice.
		/// </summary>
		int BUTTONS_SIZE = 70;
		string buttonFontDesc = "Bold 40";

		private ComboBoxText userComboBox;

		// Required by GTK (marshalled wrapper); the managed ctor handles construction.
		protected AxisNumPad(IntPtr raw) : base(raw)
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
			var success = double.TryParse(entryValue, NumberStyles.Float, numberFormat, out val);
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

		/// <summary>
		/// With allowOkButton the last row holds an OK button (see OkButton) instead of the dot.
		/// </summary>
		public AxisNumPad(double? value, Widget valueWidget, bool allowOkButton, bool allowStrings = false, bool textVisible = true) : base(Orientation.Vertical, 2)
		{
			Homogeneous = true;
			BUTTONS_SIZE = (int)(BUTTONS_SIZE * PresentationDomain.ScreenRetinaScale);

			this.valueWidget = valueWidget;
			this.valueWidget.SetSizeRequest(-1, (int)(35 * PresentationDomain.ScreenRetinaScale));

			// Short screens below 600 px get a smaller display font, smaller buttons and a smaller
			// digit font.
			if (ScreenInfo.Height < 600) {
				CssHelper.SetFontCss(this.valueWidget, ExtraFonts.FromString("bold 16"));
				BUTTONS_SIZE = (int)(55 * PresentationDomain.ScreenRetinaScale);
				buttonFontDesc = "Bold 30";
			} else {
				CssHelper.SetFontCss(this.valueWidget, ExtraFonts.FromString("bold 20"));
			}

			SetSizeRequest(-1, (int)(BUTTONS_SIZE * PresentationDomain.ScreenRetinaScale));
			this.allowStrings = allowStrings;
			this.allowOkButton = allowOkButton;
			this.textVisible = textVisible;
			InitializeForm();

			numberFormat = new NumberFormatInfo {
				NumberDecimalSeparator = ".",
				NumberGroupSeparator = string.Empty
			};

			// A given value is rounded with Quantity.Round and stored with '.' as separator;
			// without a value, string mode starts empty and numeric mode starts at "0".
			if (value.HasValue) {
				entryValue = Business.Entities.Quantity.Round(value.Value).ToString(numberFormat);
			} else if (allowStrings) {
				entryValue = string.Empty;
			} else {
				entryValue = "0";
			}

			FillOutEntry();
			// The first digit press replaces the initial value instead of appending to it.
			ClearEntryOnStart = true;
		}

		/// <summary>
		/// Gets the OK button in the pad.
		/// </summary>
		public AxisButton OkButton => okButton;

		/// <summary>
		/// Setting this packs the combo at the top of the pad; each assignment packs another combo
		/// and adds another handler.
		/// </summary>
		public ComboBoxText UserComboBox
		{
			get {
				return userComboBox;
			}
			set {
				userComboBox = value;
				PackStart(userComboBox, true, false, 0);
				ReorderChild(userComboBox, 0);
				// Changing the selection returns focus to the value widget so further key presses
				// go there.
				userComboBox.Changed += (a, b) => {
					valueWidget.GrabFocus();
				};
				Show();
			}
		}

		protected void InitializeForm()
		{
			// Display area on top; digit grid + button row below
			vboxNumPad = new Box(Orientation.Vertical, 2);
			vboxNumPad.PackStart(valueWidget, true, true, 0);

			var hbox1 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };
			var hbox2 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };
			var hbox3 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };
			var hbox4 = new Box(Orientation.Horizontal, 2) { Homogeneous = true };

			// 1-9 in rows; 0 plus OK/dot on the last row
			numbers = new AxisButton[10];
			for (int i = 0; i < 10; i++) {
				numbers[i] = new AxisButton(i.ToString());
				CssHelper.SetFontCss(numbers[i].lbl, ExtraFonts.FromString(buttonFontDesc));
				numbers[i].DrawBackground = true;
				numbers[i].CustomData = i;
				numbers[i].Clicked += AddNumber;
				numbers[i].lbl.Markup = new PangoStyle {
					Bold = true,
					Size = PangoStyle.TextSize.M,
					Text = i.ToString(),
					Color = !Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme
						? new Cairo.Color(1, 1, 1)
						: new Cairo.Color(0, 0, 0)

				};
			}

			hbox1.PackStart(numbers[1], true, true, 0);
			hbox1.PackStart(numbers[2], true, true, 0);
			hbox1.PackStart(numbers[3], true, true, 0);

			hbox2.PackStart(numbers[4], true, true, 0);
			hbox2.PackStart(numbers[5], true, true, 0);
			hbox2.PackStart(numbers[6], true, true, 0);

			hbox3.PackStart(numbers[7], true, true, 0);
			hbox3.PackStart(numbers[8], true, true, 0);
			hbox3.PackStart(numbers[9], true, true, 0);

			delButton = new AxisButton(FormHelper.LoadImage("Left.png", 24, 24));
			delButton.DrawBackground = true;
			delButton.Clicked += btnBackspace_Clicked;
			delButton.SetSizeRequest(BUTTONS_SIZE, BUTTONS_SIZE);

			if (allowOkButton) {
				okButton = new AxisButton("OK");
				CssHelper.SetFontCss(okButton.lbl, ExtraFonts.FromString(buttonFontDesc));
				okButton.DrawBackground = true;
				hbox4.PackStart(okButton, true, true, 0);
				okButton.SetSizeRequest(BUTTONS_SIZE, BUTTONS_SIZE);
			} else {
				dotButton = new AxisButton(".");
				CssHelper.SetFontCss(dotButton.lbl, ExtraFonts.FromString(buttonFontDesc));
				dotButton.DrawBackground = true;
				dotButton.lbl.Markup = new PangoStyle {
					Bold = true,
					Size = PangoStyle.TextSize.M,
					Text = ((CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone()).NumberFormat.NumberDecimalSeparator,
					Color = !Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme
						? new Cairo.Color(1, 1, 1)
						: new Cairo.Color(0, 0, 0)

				};
				dotButton.CustomData = ((CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone()).NumberFormat.NumberDecimalSeparator;
				dotButton.Clicked += btnDot_Clicked;
				hbox4.PackStart(dotButton, true, true, 0);
				dotButton.SetSizeRequest(BUTTONS_SIZE, BUTTONS_SIZE);
			}
			hbox4.PackStart(numbers[0], true, true, 0);
			hbox4.PackStart(delButton, true, true, 0);

			var vboxNumbers = new Box(Orientation.Vertical, 2) { Homogeneous = true };
			vboxNumbers.PackStart(hbox1, true, true, 0);
			vboxNumbers.PackStart(hbox2, true, true, 0);
			vboxNumbers.PackStart(hbox3, true, true, 0);
			vboxNumbers.PackStart(hbox4, true, true, 0);
			vboxNumPad.PackStart(vboxNumbers, true, true, 0);
			PackStart(vboxNumPad, true, true, 2);
			ShowAll();
		}
		void AddNumber(object sender, EventArgs e)
		{
			// Presses are ignored while the pad is insensitive.
			if (!Sensitive) {
				return;
			}
			if (ClearEntryOnStart) {
				entryValue = "";
				ClearEntryOnStart = false;
			}

			// Leading zeros are stripped only before a decimal point exists, so "0" plus 5 gives
			// "5", while "0." plus 5 stays "0.5".
			if (!allowStrings && !entryValue.Contains(".")) {
				entryValue = entryValue.TrimStart('0');
			}

			double val = 1;
			try {
				// The digit is appended only if the resulting number stays within MaxQuantity;
				// a MaxQuantity of 0 (the callers' "no limit set") caps nothing.
				double.TryParse(entryValue + ((AxisButton)sender).CustomData?.ToString(), NumberStyles.Float, numberFormat, out val);

				if (MaxQuantity <= 0 || val <= MaxQuantity) {
					entryValue += ((AxisButton)sender).CustomData.ToString();
				}
			} catch {
				// Silenciar Excepción
			}
			FillOutEntry();
		}

		void btnDot_Clicked(object sender, EventArgs e)
		{
			ClearEntryOnStart = false;
			// Only one decimal point is allowed in the value.
			if (entryValue.Contains(".")) {
				return;
			}

			entryValue += ".";
			FillOutEntry();
		}

		void btnBackspace_Clicked(object sender, EventArgs e)
		{
			ClearEntryOnStart = false;
			// In numeric mode, deleting the last character resets the value to "0" instead of
			// leaving it empty.
			if (!allowStrings && entryValue == "0") {
				return;
			}

			if ((!allowStrings && entryValue.Length > 1) || (allowStrings && entryValue.Length > 0)) {
				entryValue = entryValue.Substring(0, entryValue.Length - 1);
			} else if (allowStrings) {
				entryValue = string.Empty;
			} else {
				entryValue = "0";
			}
			FillOutEntry();
		}

		void FillOutEntry()
		{
			valueWidget.ShowAll();
			// The value is stored with '.' and shown with the current culture's separator, for
			// example "1.5" shown as "1,5".
			string val = allowStrings ? entryValue : entryValue.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			if (valueWidget is Label label) {
				label.Markup = new PangoStyle {
					Bold = true,
					Size = PangoStyle.TextSize.XM,
					Text = textVisible ? val : string.Empty.PadRight(entryValue.Length, '￭'),
					Color = !Business.BusinessDomain.AppConfiguration.UseClasicIntefaceTheme
						? AxisTheme.DefaultTheme.ColorScheme.PrettyGray
						: new Cairo.Color(0, 0, 0)
				};
			} else if (valueWidget is Entry entry) {
				entry.Visibility = textVisible;
				entry.Text = val;
				// Focus is grabbed and the caret placed after the last character, so the text is
				// not left selected.
				entry.GrabFocus();
				entry.SelectRegion(val.Length, val.Length);
			}
		}
	}
}
