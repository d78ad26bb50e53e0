/*
 * Builds a horizontal search bar from a text entry and clear, add, digit, asterisk and shift
 * buttons, plus a dot button outside compact mode, wrapped in a styled group exposed through
 * Container. Digit buttons rebuild the entry text around a separator string. Activating the entry
 * tries a partner card first, then parses a quantity and looks the text up among the items loaded
 * in AppState.WbpRestaurant, raising PartnerSelected or ItemSelected or showing a warning. In
 * compact mode every edit also runs a live item search, and the enabled state of the clear, add
 * and shift buttons follows the entry text and the Shift access right.
 */
using System;
using System.Globalization;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
    public class ItemSearchPanel
    {
		protected Entry txtFilter;
		protected Box mainContainer;
        protected AxisButton btnClear;
        protected AxisButton btnAddItem; 
        protected AxisButton btnShift;
        
		public Box Container { get { return mainContainer; } }

		public event EventHandler ItemSelected;
        public event EventHandler PartnerSelected;
		public event EventHandler ShiftClick;
		
		public string Input { 
			get { return txtFilter.Text; } 
			set { txtFilter.Text = value; }
		}

		public ItemSearchPanel (bool compactMode)
		{		   
			Init (compactMode);
		}
		
		void Init (bool compactMode)
		{						
            // Integer division, so a 1024-pixel screen gives 34-pixel buttons.
            int buttonWidth = AppGlobals.ScreenWidth / 30;

            // Buttons get 2 pixels of spacing only on screens at least 800 wide.
            bool buttonPaddingEnabled = ScreenInfo.Width >= 800;
            int buttonSpacing = buttonPaddingEnabled ? 2 : 0;

            // Outside compact mode the row is homogeneous, so every packed child gets an equal
            // share of the width.
            Box buttonTable = new Box (Orientation.Horizontal, buttonSpacing) { Homogeneous = !compactMode };
			txtFilter = new Entry() { Name = StringTable.GetString259() };
			txtFilter.SetSizeRequest(150, 40);
			CssHelper.SetFontCss (txtFilter, ExtraFonts.FromString(StringTable.GetString172()));
			
			txtFilter.GrabFocus();
			txtFilter.Activated += HandleTxtFilterActivated;
			
			// The on-screen keyboard is attached with 0.8 on compact screens, otherwise 1.
			AxisKeyboard.Attach (txtFilter, AppGlobals.CompactScreen ? 0.8 : 1, false, true);
            //Clear button
            btnClear = new AxisButton(RestaurantSession.LoadImage(StringTable.GetString260(), 24, 24));
            btnClear.SetSizeRequest(buttonWidth, 40);
            btnClear.DrawBackground = true;
            btnClear.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
			// Clear and add start disabled and are enabled by digit presses or, in compact mode,
			// by edits to the entry.
			btnClear.Enabled = false;
            btnClear.TooltipText = Translator.GetString (StringTable.GetString261());
            btnClear.Clicked += delegate {
				txtFilter.Text = string.Empty;
			};

			// Only in compact mode is the entry packed into this row and wired to live searching
			// through ChangedTxtFilter.
			if (compactMode)
			{
				buttonTable.PackStart (txtFilter, true, true, 0);
				txtFilter.Changed += ChangedTxtFilter;
			}
			
			btnAddItem = new AxisButton(RestaurantSession.LoadImage(StringTable.GetString262(), 24, 24));
            btnAddItem.SetSizeRequest(buttonWidth, 40);
            btnAddItem.DrawBackground = true;
            btnAddItem.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
			btnAddItem.Enabled = false;
            btnAddItem.TooltipText = Translator.GetString(StringTable.GetString263());
			// Activating the entry routes the add button through HandleTxtFilterActivated, the
			// same path as pressing Enter.
			btnAddItem.Clicked += delegate {
				txtFilter.Activate ();
			};
			
			buttonTable.PackStart (btnClear, !compactMode, !compactMode, 0);
			buttonTable.PackStart (btnAddItem, !compactMode, !compactMode, 0);
			
			for (int i = 1; i <= 10; i++) {
                // i % 10 makes the tenth button's constructor label "0".
                var btnNumber = new AxisButton((i % 10).ToString());
                btnNumber.SetSizeRequest(buttonWidth, 40);
                btnNumber.DrawBackground = true;
                btnNumber.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
                CssHelper.SetFontCss(btnNumber.GtkLabel, ExtraFonts.FromString(StringTable.GetString264()));
                btnNumber.GtkLabel.Markup = new Warehouse.Component.PangoStyle
                {
                    Bold = true,
                    Text = i == 10 ? StringTable.GetString64() : i.ToString(),
                    Color = AppGlobals.GainsboroColor()
                };
                btnNumber.Clicked += delegate
                {
                    // The digit always lands after a separator, which is inserted if missing: text
                    // "12" with no separator becomes "12", the separator, then "5" when 5 is
                    // pressed, while later presses keep the part after the last separator and
                    // append to it.
                    txtFilter.Text = GetTextBeforeSeparator() + StringTable.GetString38() + GetTextAfterSeparator() + btnNumber.Label;
                    txtFilter.Position = txtFilter.Text.Length;
                    // Chained assignment: clear and add enable when the text is non-empty, which
                    // is always true after a digit, and shift additionally needs the Shift right.
                    btnShift.Enabled = (btnAddItem.Enabled = btnClear.Enabled = !txtFilter.Text.Equals(string.Empty)) && AccessRights.IsGranted(AccessRights.Shift);
                };
                buttonTable.PackStart(btnNumber, !compactMode, true, 0);
            }
			if (!compactMode)
			{
                var btnDot = new AxisButton(StringTable.GetString265());
                btnDot.SetSizeRequest(buttonWidth, 40);
                btnDot.DrawBackground = true;
                btnDot.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
                CssHelper.SetFontCss(btnDot.GtkLabel, ExtraFonts.FromString(StringTable.GetString264()));
                btnDot.Clicked += delegate
				{
					// Unlike digits, the dot is appended to the raw end of the text without
					// separator handling.
					txtFilter.Text += btnDot.Label;
				};
				buttonTable.PackStart(btnDot, true, true, 0);
			}
            
            var btnAsterisk = new AxisButton(StringTable.GetString266());

            btnAsterisk.SetSizeRequest(buttonWidth, 40);
            btnAsterisk.DrawBackground = true;
            btnAsterisk.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
			CssHelper.SetFontCss (btnAsterisk.GtkLabel, ExtraFonts.FromString(StringTable.GetString264()));
			
			btnAsterisk.GtkLabel.Markup = new Warehouse.Component.PangoStyle {Bold = true, Text = StringTable.GetString266(), Color = AppGlobals.GainsboroColor()};
            btnAsterisk.Clicked += delegate {
				txtFilter.Text += btnAsterisk.Label;
			};

			buttonTable.PackStart(btnAsterisk, !compactMode, !compactMode, 0);
			
            // The button's Name is set to the Shift access-right key.
            btnShift = new AxisButton(RestaurantSession.LoadImage(StringTable.GetString267(), 32, 32)) {Name = AccessRights.Shift};
            btnShift.SetSizeRequest(buttonWidth, 40);
            btnShift.DrawBackground = true;
            btnShift.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
			// Shift is enabled only when the access right is granted.
			btnShift.Enabled = AccessRights.IsGranted(AccessRights.Shift);
			btnShift.Clicked += HandleBtnShiftClick;
			
			buttonTable.PackStart(btnShift, !compactMode, !compactMode, 0);			

            AxisGroup mainFrame = new AxisGroup();
			mainFrame.Add (buttonTable);
			
			mainContainer = new Box (Orientation.Horizontal, 0);
			mainContainer.PackStart (mainFrame, true, true, 0);

			AxisSurfaces.Set (mainFrame, AxisSurface.Orders);
			AxisSurfaces.StyleSearch (txtFilter);
		}

        private void HandleBtnShiftClick(object o, EventArgs args)
        {
			// Raises ShiftClick with null sender and args, so a handler must be attached before
			// the button can be clicked.
			ShiftClick.Invoke (null, null);
        }
		
		public bool HasFocus
		{
			get
			{
				// False when the entry has no root; true when the focused widget is the entry or
				// lies inside it.
				var focusedWidget = ((Window)txtFilter?.Root)?.Focus;
				return focusedWidget != null && (focusedWidget == txtFilter || focusedWidget.IsAncestor(txtFilter));
			}
		}
		
		public void FocusInput ()
		{
			// Grabs focus only when the entry does not already hold it.
			if (!txtFilter.IsFocus) {
                txtFilter.GrabFocus();
			}
		}
		
		void HandleTxtFilterActivated(object sender, EventArgs e)
		{
		    string search = txtFilter.Text;
			if (string.IsNullOrWhiteSpace (search))
				return;

			//By CustomerCard
			var partner = Partner.GetByCard (search);
			if (partner != null) {
                // The partner is passed as sender, and the entry is cleared after a match.
                if (PartnerSelected != null)
				    PartnerSelected (partner, EventArgs.Empty);
				txtFilter.Text = string.Empty;
				return;
			}
			
			// Input whose first character appears in this lowercased string is dropped silently,
			// with no warning.
			if (search.Length > 0 && StringTable.GetString268().ToLower(CultureInfo.InvariantCulture).Contains (search.Substring(0,1)))
                return;

		    // Text without the asterisk string is reformatted before quantity parsing.
		    if (!search.Contains(StringTable.GetString266()))
                search = string.Format(StringTable.GetString269(), search);

		    // GetSearchQuantity may rewrite search through ref; the quantity goes into the static
		    // EntityPicker.Quantity, and zero is stored as -1.
		    EntityPicker.Quantity = Item.GetSearchQuantity(ref search);
		    if (EntityPicker.Quantity.Equals(0d))
		        EntityPicker.Quantity = -1;
		    // The entry is overwritten with the quantity, for example "-1" when none was parsed.
		    Input = EntityPicker.Quantity.ToString();

            //check to find item from text entry
		    Item item = AppState.WbpRestaurant.StItems.AllLoadedItems.Find(delegate(Item i) { return i.BarCode.Equals(search); }) ??
		                AppState.WbpRestaurant.StItems.AllLoadedItems.Find(delegate(Item i) { return i.BarCode2.Equals(search); }) ??
		                AppState.WbpRestaurant.StItems.AllLoadedItems.Find(delegate(Item i) { return i.BarCode3.Contains(search); }) ??
		                AppState.WbpRestaurant.StItems.AllLoadedItems.Find(delegate(Item i) { return i.Code.Equals(search); });

			// The match is the first hit, in order, by exact BarCode, exact BarCode2, BarCode3
			// containing the text, then exact Code.
			if (item != null) {
			    // CurrentItem is set before ItemSelected fires so handlers can read it; the item
			    // is the sender.
			    AppGlobals.CurrentItem = item;
			    if (ItemSelected != null)
			        ItemSelected (item, EventArgs.Empty);
				return;
			}
			//If we dont found the item, we show the error and keep the text in the txtFilter
			 MessageError.ShowDialog (string.Format(Translator.GetString (StringTable.GetString270()), search), ErrorSeverity.Warning, null, MessageButtons.OK);
			txtFilter.GrabFocus();
			txtFilter.Text = search;
			txtFilter.SelectRegion(txtFilter.Text.Length, txtFilter.Text.Length);
		}

        private void ChangedTxtFilter(object sender, EventArgs args)
        {
            string subQuantity = GetTextBeforeSeparator();
            // Keeps the caret at the end of the part before the separator, so typing edits that
            // part.
            txtFilter.Position = subQuantity.Length;
            btnShift.Enabled = (btnAddItem.Enabled = btnClear.Enabled = !subQuantity.Equals(string.Empty)) && AccessRights.IsGranted(AccessRights.Shift);
            // The live search runs only when the first character is not in this string.
            if (subQuantity.Length > 0 && !StringTable.GetString271().Contains(subQuantity.Substring(0, 1)))
                AppState.WbpRestaurant.StItems.SearchItems(subQuantity);
        }

        /// <summary>
        /// Has an event-handler signature so it can be attached directly to any event.
        /// </summary>
        public void ClearFilter(object sender, EventArgs e)
        {
            txtFilter.Text = string.Empty;
        }

        public string GetTextBeforeSeparator()
        {
            // Without a separator the whole text is returned, so an empty entry gives an empty
            // string.
            var indexOfQuantity = Input.IndexOf(StringTable.GetString38());
            if (indexOfQuantity >= 0)
                return Input.Substring(0, indexOfQuantity);
            return Input;
        }

        public string GetTextAfterSeparator()
        {
            // Uses the last separator and returns an empty string when none is present.
            var indexOfQuantity = Input.LastIndexOf(StringTable.GetString38());
            if (indexOfQuantity >= 0 && indexOfQuantity < Input.Length)
                return Input.Substring(indexOfQuantity + 1);
            return string.Empty;
        }
    }
}
