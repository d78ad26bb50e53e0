/*
 * Builds a modal editor for one order item and returns what the user entered. The editor has a
 * quantity keypad, a modifier editor and two note entries, and can also show a sale price box, a
 * price group combo and linked percent and value discount boxes. Both constructors set the
 * starting quantity and the ModifierEditor, then call Initialize to build the widget tree and the
 * AxisWindow. The caller runs ShowDialog, reads the result properties, then calls CloseWindow.
 * When a detail is given, price and discount edits are written into the object Clone returned,
 * held in detail.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Business.Operations;
using Warehouse.AxisWidgets;
using Warehouse.Component;
using Warehouse.Presentation;
using Localization;

namespace Restaurant
{
	public class OrderItemDialog
	{
		/// <summary>
		/// Only seeds the keypad; SelectedQuantity's getter reads the keypad, not this field.
		/// </summary>
		private double selectedQuantity;

		/// <summary>
		/// Null for a new item; when set, it enables the price group combo and the discount
		/// editors, and the price and discount handlers write into it.
		/// </summary>
		public RestaurantOrderDetail detail;

		protected ModifierEditor modifiersWidget;

		protected Gtk.Entry entryNote,entryNoteLog;

		protected AxisSpinBox priceOut;

		protected AxisSpinBox valueDiscount,percentDiscount;

		protected AxisNumPad axisNumPad;

		protected AxisWindow window;

		protected ComboBox cboPriceGroup;

		/// <summary>
		/// The getter returns what the keypad currently shows, so typed input wins over any value
		/// set here; the setter needs axisNumPad, which Initialize creates.
		/// </summary>
		public double SelectedQuantity {  get{ return axisNumPad.GetNumber(); } set { selectedQuantity = value; axisNumPad.SetValue(selectedQuantity); } }
		/// <summary>
		/// Returns -1 when no price row was built; -1 is also the key of the leading entry inserted
		/// into the combo list.
		/// </summary>
		public int SelectedPriceGroup { get { return cboPriceGroup != null ? ( int ) cboPriceGroup.GetSelectedValue() : -1; } }
		/// <summary>
		/// Falls back to the current item's retail price when the price box was not built.
		/// </summary>
		public double Price { get { return priceOut != null ? priceOut.Value : RestaurantSession.CurrentItem.RetailPrice; } }
		/// <summary>
		/// The default group's items get no modifier editor (ModifierEditor builds none for group 1), so no modifiers.
		/// </summary>
		public string SelectedModifiers { get { return modifiersWidget.Container == null ? string.Empty : modifiersWidget.GetSelectedNamesText(); } }
		public string Note { get { return this.entryNote.Text;} }
		public string NoteLog { get { return this.entryNoteLog.Text;} }

        /// <summary>
        /// New-item form: quantity 1, no preselected modifiers and no detail, so no discount
        /// editors; jumpToDiscount is passed as true, which leaves the keypad enabled.
        /// </summary>
        public OrderItemDialog(ItemsGroup itemsGroup ,string title="")
        {
			this.selectedQuantity = 1;

			modifiersWidget = new ModifierEditor(itemsGroup, null, false, title);

			Initialize(false, true);
		}

		/// <summary>
		/// Edit form for an existing line; discounts can be shown only if the admin login user may
		/// change discounts, a detail exists and the reservations widget is inactive.
		/// </summary>
		public OrderItemDialog(double selectedQuantity, List<string> selectedModifiers, string note, ItemsGroup itemsGroup, RestaurantOrderDetail detail = null, bool jumpToDiscount = false, string title = "")
		{
			this.selectedQuantity = selectedQuantity;

			this.detail = ( ( OperationDetail ) detail )?.Clone<RestaurantOrderDetail>(false, false);

			modifiersWidget = new ModifierEditor(itemsGroup, selectedModifiers, false, title);

			bool allowChange = AccessRights.IsActionAllowed(AccessRights.ChangeDiscount, AccessRights.AdminLoginUserId);

			Initialize(allowChange && this.detail != null && !AppState.ReservationsWidget.IsActive, jumpToDiscount);

			// import data
			this.entryNote.Text = note;
			// Notes are assigned after Initialize because the entries are created there; the
			// change note comes from the passed detail, or is empty without one.
			this.entryNoteLog.Text = detail != null ? detail.ChangeNote : string.Empty;
		}

		void Initialize(bool showDiscounts, bool jumpToDiscount = false)
        {
			Gtk.Label lblValue = new Gtk.Label()
			{
				Xalign = 1,
				Yalign = 0.5f
			};

			int currencyPrecision = RestaurantSession.AppConfig.CurrencyPrecision;

			// A zero MaximumAllowedQuantity counts as unset, so the warning limit caps the keypad
			// instead: maximum 0 with warning 50 gives a cap of 50, and maximum 20 gives 20.
			double warningMaximumQuantity = RestaurantSession.AppConfig.MaximumAllowedQuantity.Equals(0)
				? RestaurantSession.AppConfig.WarningMaximumQuantity
				: RestaurantSession.AppConfig.MaximumAllowedQuantity;

			axisNumPad = new AxisNumPad(Warehouse.Business.Entities.Quantity.Round(this.selectedQuantity), lblValue, false, false, true)
			{
				
			};

			axisNumPad.MaxQuantity = warningMaximumQuantity;

			// The keypad accepts input only when jumpToDiscount is true.
			axisNumPad.Sensitive = jumpToDiscount;

			Gtk.Box frmItem = new Gtk.Box(Gtk.Orientation.Vertical, 0);

			// A null Container means the modifier editor built nothing, so no modifier area is
			// packed.
			if (modifiersWidget.Container != null)
				frmItem.PackStart(modifiersWidget.Container,true,true,0);

			this.entryNote = new Gtk.Entry()
			{

			};

			if ( Warehouse.Component.ScreenInfo.Height < 600 )
				CssHelper.SetFontCss(this.entryNote, Warehouse.Component.ExtraFonts.FromString(StringTable.GetString171()));
			else
				CssHelper.SetFontCss(this.entryNote, Warehouse.Component.ExtraFonts.FromString(StringTable.GetString172()));

			// The height request of 40 is scaled by the retina factor; a factor of 2.0 gives 80
			// pixels.
			this.entryNote.SetSizeRequest(-1, (int)( 40 * PresentationDomain.ScreenRetinaScale ) );
			this.entryNote.TooltipText = Translator.GetString( StringTable.GetString173() );


			this.entryNoteLog = new Gtk.Entry()
			{

			};
			if ( Warehouse.Component.ScreenInfo.Height < 600 )
				CssHelper.SetFontCss(this.entryNoteLog, Warehouse.Component.ExtraFonts.FromString(StringTable.GetString171()));
			else
				CssHelper.SetFontCss(this.entryNoteLog, Warehouse.Component.ExtraFonts.FromString(StringTable.GetString172()));

			this.entryNoteLog.SetSizeRequest(-1, (int)( 40 * PresentationDomain.ScreenRetinaScale ) );
			this.entryNoteLog.TooltipText = Translator.GetString( StringTable.GetString174() );


            Gtk.Box frmNote = new Gtk.Box(Gtk.Orientation.Horizontal,1) { Homogeneous =true};

			frmNote.PackStart(this.entryNote, true, true, 0);
			frmNote.PackStart(this.entryNoteLog, true, true, 0);

			frmItem.PackStartClassic(frmNote, false, false, 2);

			// The price row appears for any product, or for any item type when a detail is edited,
			// the user may change the sale price and reservations are inactive.
			if ((RestaurantSession.CurrentItem.Type & ItemType.Product) != 0 || (this.detail != null && AccessRights.IsActionAllowed(AccessRights.ChangeSalePrice, AccessRights.AdminLoginUserId) && !AppState.ReservationsWidget.IsActive))
            {
				// Editing starts from the line's original price; a new item starts from its retail
				// price.
				double initValue = this.detail == null ? RestaurantSession.CurrentItem.RetailPrice : this.detail.OriginalPrice;

				Gtk.Separator separator = new Gtk.Separator(Gtk.Orientation.Horizontal);
				separator.SetSizeRequest(-1,2);

				frmItem.PackStartClassic(separator, false, false, 2);

				priceOut = new AxisSpinBox(0, 0.0, 1000000.0, 1, currencyPrecision, false, false, AxisOrientation.Horizontal)
				{
					Caption = Translator.GetString( StringTable.GetString175() ),
				};

				// The initial value is assigned before the handler is attached, so seeding the box
				// does not flag the price as manual.
				priceOut.Value = initValue;
				// New items ignore price changes here, because callers read Price instead.
				// Otherwise the price is evaluated first, and only then are the discount handlers
				// re-run, so their totals reflect the new price.
				priceOut.ValueChanged += (sender,e) => {
					
					if ( this.detail == null )
						return;

					this.detail.OriginalPriceOutEvaluate(priceOut.Value);

					this.detail.ManualSalePrice = true;
					this.detail.IsDirty = true;

					if ( this.percentDiscount != null )
					{
						this.percentDiscount_ValueChanged(this, EventArgs.Empty);
					}
					if ( this.valueDiscount != null )
					{
						this.valueDiscount_ValueChanged(this, EventArgs.Empty);
					}
				};

				Gtk.Box frmPriceOut = new Gtk.Box(Gtk.Orientation.Horizontal, 0);

				Gtk.Label lblPriceUp = new Gtk.Label()
				{
					UseMarkup = true,
					Markup = RestaurantSession.CreatePangoStyle( Translator.GetString( StringTable.GetString176() ), PangoStyle.TextSize.Normal )
				};
				lblPriceUp.Xalign = 0f;
				lblPriceUp.Yalign = 0.5f;

				frmPriceOut.PackStartClassic(lblPriceUp, false, false, 2);
				frmPriceOut.PackStartClassic(priceOut.Container, false, false, 2);

				cboPriceGroup = new Gtk.ComboBox();

				Currency.GetAllSalePriceGroups();

				// The combo is loaded and packed only when editing a detail, with a leading entry
				// whose key is -1 ahead of all sale price groups.
				if (this.detail != null)
				{
					var priceGroupsItems = new List<KeyValuePair<int, string>>(Currency.GetAllSalePriceGroups());
					priceGroupsItems.Insert( 0, new KeyValuePair<int, string>( -1, StringTable.GetString159() ) );

					cboPriceGroup.Load(priceGroupsItems.ToArray(), StringTable.GetString177(), StringTable.GetString178(),true);

					frmPriceOut.PackStartClassic(cboPriceGroup, false, false, 2);
				}

				frmItem.PackStartClassic(frmPriceOut, false, false, 2);
			}

			Gtk.Box middleFrame = new Gtk.Box(Gtk.Orientation.Horizontal, 5);

			middleFrame.PackStartClassic(frmItem, false, false, 5);

			#region KEYPAD
			Gtk.Box frmNumpad = new Gtk.Box(Gtk.Orientation.Vertical, 0);

			Gtk.Label lblKeypadUp = new Gtk.Label()
			{
				UseMarkup = true,
				Markup = RestaurantSession.CreatePangoStyle(Translator.GetString( StringTable.GetString179() ), PangoStyle.TextSize.Normal)
			};

			frmNumpad.PackStart(lblKeypadUp, false, false, 0);

			frmNumpad.PackStartClassic(axisNumPad,true,true,2);

			middleFrame.PackStartClassic(frmNumpad, true, true, 2);
			#endregion

			Gtk.Box mainFrame = new Gtk.Box(Gtk.Orientation.Vertical, 3);

			Gtk.Box discountsFrame = new Gtk.Box(Gtk.Orientation.Horizontal, 5) ;
			mainFrame.PackStart(middleFrame, true,true,0);

			// The discount editors need a detail, permission (showDiscounts) and jumpToDiscount
			// together.
			if ( this.detail != null  && showDiscounts && jumpToDiscount)
			{
				// currencyPrecision is reused here for percent precision and restored to currency
				// precision before the value box is built.
				currencyPrecision = RestaurantSession.AppConfig.PercentPrecision;

				Gtk.Label lblPercent = new Gtk.Label()
				{
					UseMarkup = true,
					Markup = RestaurantSession.CreatePangoStyle( Translator.GetString( StringTable.GetString180() ) + StringTable.GetString181(), PangoStyle.TextSize.Normal )
				};

				percentDiscount = new AxisSpinBox(0, 0.0, 100.0, 1, currencyPrecision, false, false, AxisOrientation.Horizontal)
				{
					Caption = Translator.GetString( StringTable.GetString182() )
				};

				percentDiscount.Precision = RestaurantSession.AppConfig.PercentPrecision;
				percentDiscount.ValueChanged += percentDiscount_ValueChanged;
				// Unlike the price box, the handler is attached before the initial value is
				// assigned.
				percentDiscount.Value = this.detail.Discount;

				discountsFrame.PackStartClassic(lblPercent, false, false, 5);
				discountsFrame.PackStartClassic(percentDiscount.Container, false, false, 5);

				if (RestaurantSession.AppConfig.AllowValueDiscounts)
				{
					currencyPrecision = RestaurantSession.AppConfig.CurrencyPrecision;

					Gtk.Label lblValueDiscount = new Gtk.Label()
					{
						UseMarkup = true,
						Markup = RestaurantSession.CreatePangoStyle( Translator.GetString( StringTable.GetString178() ) + StringTable.GetString181(), PangoStyle.TextSize.Normal )
					};

					valueDiscount = new AxisSpinBox(0, 0.0, 100000.0, 1, currencyPrecision, false, false, AxisOrientation.Horizontal)
					{
						Precision = RestaurantSession.AppConfig.CurrencyPrecision,
						Caption = Translator.GetString( StringTable.GetString183() )
					};

					valueDiscount.ValueChanged += valueDiscount_ValueChanged;
					// Value discount = percent × base total / 100; the base includes VAT when
					// BaseDiscountOnPricePlusVAT is set. Example: 10% of 50.00 gives 5.00.
					valueDiscount.Value = this.detail.Discount * (this.detail.BaseDiscountOnPricePlusVAT ? this.detail.OriginalTotalPlusVAT : this.detail.OriginalTotal) / 100;

					discountsFrame.PackStartClassic(lblValueDiscount, false, false, 5);
					discountsFrame.PackStartClassic(valueDiscount.Container, false, false, 5);
				}

				lblKeypadUp = new Gtk.Label()
				{
					UseMarkup = true,
					Markup = RestaurantSession.CreatePangoStyle(Translator.GetString(StringTable.GetString184()), PangoStyle.TextSize.Normal)
				};
				lblKeypadUp.Xalign = 0f;
				lblKeypadUp.Yalign = 0.5f;

				frmItem.PackStartClassic(lblKeypadUp, false, false, 2);
				frmItem.PackStartClassic(discountsFrame, false, false, 12);
			}
			else if ( this.detail != null && this.detail.Discount > 0)
			{
				this.detail.DiscountEvaluate(this.detail.Discount);
				this.detail.ManualDiscount = true;
			}

			// The default size is 860×500, or 900×600 when both discount kinds are allowed.
			// Screens wider than 950 set the width to 950, screens 800 or narrower use their full
			// width, and the height is capped to the screen. Example: a 1024×768 screen with
			// defaults gives 950×500, before retina scaling.
			int width = 860;
			int height = 500;

			if ( showDiscounts && RestaurantSession.AppConfig.AllowPercentDiscounts  && RestaurantSession.AppConfig.AllowValueDiscounts ) 
			{
				width = 900;
				height = 600;
			}

			if ( ScreenInfo.Width > 950 )
				width = 950;

			if ( ScreenInfo.Width <= 800 )
				width = ScreenInfo.Width;

			if ( ScreenInfo.Height < height )
				height = ScreenInfo.Height;

			window = new AxisWindow(mainFrame, StringTable.GetString159(), Gtk.WindowType.Toplevel, false, (int)( width * PresentationDomain.ScreenRetinaScale ), (int)( height * PresentationDomain.ScreenRetinaScale ))
			{
				Heading = string.IsNullOrEmpty(modifiersWidget.Title) ? Warehouse.Business.Translator.GetString( StringTable.GetString185() ) : modifiersWidget.Title
			};

			// OkButton is the window's OptionsButton, so this labels the same button whose click
			// is handled below.
			OkButton.GtkLabel.Markup =	RestaurantSession.CreatePangoStyle( Translator.GetString( StringTable.GetString186() ), PangoStyle.TextSize.Normal );
			HideButton.GtkLabel.Markup = RestaurantSession.CreatePangoStyle( Translator.GetString( StringTable.GetString187() ), PangoStyle.TextSize.Normal );

			window.OptionsButton.Clicked += OptionsButton_Clicked;

		}

		/// <summary>
		/// Percent edits drive the detail; the value box is then recomputed from the evaluated
		/// discount. Its handler is detached while writing, so the two boxes do not retrigger each
		/// other.
		/// </summary>
		void percentDiscount_ValueChanged(object sender, EventArgs e)
		{
			this.detail.DiscountEvaluate(this.percentDiscount.Value);

			this.detail.ManualDiscount = true;

			if ( this.valueDiscount != null )
			{
				this.valueDiscount.ValueChanged -= valueDiscount_ValueChanged;
				this.valueDiscount.Value = this.detail.Discount * (this.detail.BaseDiscountOnPricePlusVAT ? this.detail.OriginalTotalPlusVAT : this.detail.OriginalTotal) / 100;
				this.valueDiscount.ValueChanged += valueDiscount_ValueChanged;
			}
		}

		/// <summary>
		/// Converts the amount back to a percent of the base total, so 5.00 on a 50.00 total gives
		/// 10. The percent box is then written with its handler detached.
		/// </summary>
		void valueDiscount_ValueChanged(object sender, EventArgs e)
		{
			this.detail.DiscountEvaluate(this.valueDiscount.Value * 100 / (this.detail.BaseDiscountOnPricePlusVAT ? this.detail.OriginalTotalPlusVAT : this.detail.OriginalTotal));
			this.detail.ManualDiscount = true;

			if ( this.percentDiscount != null )
			{
				this.percentDiscount.ValueChanged -= percentDiscount_ValueChanged;
				this.percentDiscount.Value = this.detail.Discount;
				this.percentDiscount.ValueChanged += percentDiscount_ValueChanged;
			}
		}

		AxisButton OkButton
		{
			get{ return window.OptionsButton;}
		}
		
		AxisButton HideButton
		{
			get{ return window.HideButton;}
		}
				
		/// <summary>
		/// Returns whatever window.Run returns; read the result properties before CloseWindow,
		/// because they read the widgets.
		/// </summary>
		public AxisDialogResult ShowDialog() 
		{
			return window.Run(true);
		}

		public void CloseWindow()
		{
			window.Destroy();
		}

		/// <summary>
		/// Forwards the click to the modifier editor's add button; nothing happens when that editor
		/// has no such button.
		/// </summary>
		void OptionsButton_Clicked(object sender, EventArgs e)
		{
			modifiersWidget.BtnAddModifiers?.Click(true);
		}
	}
}
