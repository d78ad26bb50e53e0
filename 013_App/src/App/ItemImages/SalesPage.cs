/*
 * Builds the touch-style sales page's controls and handles their actions. Static factories produce
 * the save, cancel and cash-drawer buttons, the logout drop-down menu and the
 * partner/discount/subtotal group. Instance code builds the payment button, whose drop-down lists
 * the shift's payment types, advance payment, tips, electronic-payment options and fiscal-printer
 * parameters. Buttons that should answer keyboard shortcuts are added to the buttons list, where
 * HandleKeyPress matches their Name against shortcut entries, so that list must exist before
 * CreatePaymentButton or CreateMainButtons run. The tip, advance-payment, report and shift
 * handlers first pass restriction checks or IsShiftReady, which may open a shift dialog; tip
 * recording happens inside a DbTransaction that is completed only after any receipt print
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Gdk;
using Cairo;
using AccessRestrictions;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.WorkBook;
using Warehouse.Data;
using Warehouse.Data.DataBinding;
using Warehouse.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Presentation.Dialogs;
using Warehouse.Business.Reporting;
using Warehouse.Business.Devices;

namespace App.ItemImages
{
	
	public partial class SalesPage : WbpBase
	{
		/// <summary>
		/// Returns a save button that starts disabled and shows no popup while disabled, so it
		/// cannot be clicked until something sets Enabled. No Clicked handler is attached here.
		/// </summary>
		public static AxisButton CreateSaveButton ()
		{
			AxisButton btnSaveOperation = new AxisButton(ShellState.LoadImage("gtk-ok", ShellState.ToolbarIconSize, ShellState.ToolbarIconSize));
			btnSaveOperation.DrawBackground =true;
			btnSaveOperation.OpaqueBackground =false;
			btnSaveOperation.Enabled = false;
			btnSaveOperation.ShowPopupOnDisable =  false;
			btnSaveOperation.TooltipText = Translator.GetString("Salve the operation");
			// The foreground is black in the Selected state and white in the Normal state, applied
			// to the button's child so the icon/label contrast follows selection.
			CssHelper.SetForegroundCss(btnSaveOperation.Child, StateType.Selected, new Gdk.Color(0, 0, 0));
			CssHelper.SetForegroundCss(btnSaveOperation.Child, StateType.Normal, new Gdk.Color(255, 255, 255));

			// The restriction key is used as the widget Name, the value HandleKeyPress looks up
			// shortcuts by when a button sits in the buttons list.
			btnSaveOperation.Name = RestrictionChecks.SaveOperation;

			return btnSaveOperation;
		}
		 
		/// <summary>
		/// Returns a plain cancel button with only an icon, tooltip and restriction Name; the
		/// caller must wire Clicked.
		/// </summary>
		public static AxisButton CreateCancelButton ()
		{

			AxisButton btnCancelOperation = new AxisButton(ShellState.LoadImage("gtk-close", ShellState.ToolbarIconSize, ShellState.ToolbarIconSize));
			btnCancelOperation.TooltipText = Translator.GetString("Cancel the operation");
			btnCancelOperation.Name = RestrictionChecks.CancelOperation ;
			return btnCancelOperation;
		}
		
		/// <summary>
		/// Turns btnMenu into a drop-down whose popup items wrap the other buttons. Activating an
		/// item forwards to the wrapped button's Click(true), so that button's own Clicked handlers
		/// run. Items appear in this order: Help, Fiscal (only if the printer driver supports
		/// FiscalReport), Reports and Shift (each only if its restriction call returns true), and
		/// Close last. btnHelp and btnClose are used without null checks; btnShift may be null and
		/// is then left out.
		/// </summary>
		public static void BuildLogoutMenu(AxisButton btnMenu,AxisButton btnHelp , AxisButton btnReports , AxisButton btnClose , AxisButton btnFiscal , AxisButton btnShift    ){
			btnMenu.DrawBackground = true;
			btnMenu.OpaqueBackground =!BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
			btnMenu.TooltipText = Translator.GetString("More options");
			// Width 60 pixels; -1 keeps the natural height.
			btnMenu.SetSizeRequest(60, -1);
			btnMenu.Name = RestrictionChecks.LogoOut;
			// The items draw the touch theme's background behind their light labels (the popover itself is light).
			foreach (AxisButton item in new [] { btnHelp, btnReports, btnClose, btnFiscal, btnShift }.Where (b => b != null))
				item.DrawBackground = item.OpaqueBackground = true;
			btnHelp.TooltipText = Translator.GetString("Help");
			// Xalign 0.05 puts the label text near the left edge, and Yalign 0.5 centres it
			// vertically; the same pair is used for every menu entry below.
			btnHelp.GtkLabel.Xalign = 0.05f;
			btnHelp.GtkLabel.Yalign = 0.5f;
			// The markup is rebuilt from the button's current Label text in the small text size,
			// so the label must already be set when this runs.
			btnHelp.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnHelp.Label, PangoStyle.TextSize.Small, null, true, false, false, false);

			btnClose.TooltipText  = Translator.GetString("Close");
			btnClose.GtkLabel.Xalign = 0.05f;
			btnClose.GtkLabel.Yalign = 0.5f;
			btnClose.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnClose.Label, PangoStyle.TextSize.Small, null, true, false, false, false);

			Menu popupMenu = new Menu ();

			MenuItem itemBtnHelp = new  MenuItem();
			// Each menu item gets a fixed 200 by 64 request so entries are large enough to tap.
			itemBtnHelp.SetSizeRequest(200, 64);
			itemBtnHelp.Child = btnHelp;

			// A menu item's activation does not reach its child button on its own, so it is
			// forwarded as a click.
			itemBtnHelp.Activated += delegate(object sender, EventArgs e) {
                                 		btnHelp.Click(true);
			};

			popupMenu.Append(itemBtnHelp);

			// The fiscal entry is added only when a receipt printer driver exists and lists
			// FiscalReport among its supported commands; otherwise btnFiscal is not placed in the
			// menu at all.
			if(BusinessDomain.DeviceManager.CashReceiptPrinterDriver is not null && BusinessDomain.DeviceManager.CashReceiptPrinterDriver.SupportedCommands.Contains(DeviceCommands.FiscalReport) ){
				btnFiscal.TooltipText = Translator.GetString("Fiscal Operations");
				if(btnFiscal is not null){
					btnFiscal.GtkLabel.Xalign = 0.05f;
					btnFiscal.GtkLabel.Yalign = 0.5f;
				}
				btnFiscal.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnFiscal.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
				MenuItem itemBtnFiscal = new  MenuItem();
				itemBtnFiscal.SetSizeRequest(200, 64);
				itemBtnFiscal.Child = btnFiscal;

				itemBtnFiscal.Activated += delegate(object sender, EventArgs e) {
					btnFiscal.Click(true);
				};

				popupMenu.Append(itemBtnFiscal);
			}

			// The close item is created here but appended only after the optional Reports and
			// Shift entries, which keeps it at the bottom of the menu.
			MenuItem itemBtnClose = new  MenuItem();
			itemBtnClose.SetSizeRequest(200, 64);
			itemBtnClose.Child = btnClose;

			itemBtnClose.Activated += delegate(object sender, EventArgs e) {
                                 		btnClose.Click(true);
			};
			#region BtnReports
			// The Reports entry is appended only when IsRestrictionDenied returns true for
			// Reports, and its Enabled flag is then set from the same call.
			if(RestrictionChecks.IsRestrictionDenied(RestrictionChecks.Reports)){
				btnReports.TooltipText = Translator.GetString("Reports");
				btnReports.GtkLabel.Xalign = 0.05f;
				btnReports.GtkLabel.Yalign = 0.5f;
				btnReports.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnReports.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
				btnReports.Name = RestrictionChecks.Reports;
				
				btnReports.Enabled = RestrictionChecks.IsRestrictionDenied(RestrictionChecks.Reports);
				
				MenuItem itemReports = new  MenuItem();
				itemReports.SetSizeRequest(200, 64);
				itemReports.Child = btnReports;
	
				itemReports.Activated += delegate(object sender, EventArgs e) {
	                                 		btnReports.Click(true);
				};	
				popupMenu.Append(itemReports);
			}
			#endregion BtnReports
			#region BtnShift
			// btnShift is null when shifts are disabled (see CreateMainButtons), so the null test
			// keeps the entry out in that case before the restriction call is made.
			if(btnShift is not null && RestrictionChecks.IsRestrictionDenied(RestrictionChecks.Shift)){
				btnShift.TooltipText = Translator.GetString("Cashier Shift");
				btnShift.GtkLabel.Xalign = 0.05f;
				btnShift.GtkLabel.Yalign = 0.5f;
				btnShift.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnShift.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
				btnShift.Name = RestrictionChecks.Shift;			
				btnShift.Enabled = RestrictionChecks.IsRestrictionDenied(RestrictionChecks.Shift);
				MenuItem itemShift = new  MenuItem();
				itemShift.SetSizeRequest(200, 64);
				itemShift.Child  = btnShift;
	
				itemShift.Activated  += delegate(object sender, EventArgs e) {
	                                 		btnShift.Click(true);
				};	
				popupMenu.Append(itemShift);
			}
			#endregion BtnShift

			// Appending Close after every conditional block makes it the last item whatever subset
			// of entries was added.
			popupMenu.Append(itemBtnClose);

			btnMenu.DropDownMenu = popupMenu;
			
		}
		
		/// <summary>
		/// Lays out a two-column group: the left column stacks the partner and discount buttons at
		/// equal heights, and the right column stacks the subtotal label, the VAT toggle and the
		/// amount label, each right-aligned. The label arguments are restyled from their current
		/// Text, so they should already hold text when passed in.
		/// </summary>
		public static AxisGroup CreatePartnerGroup ( AxisButton btnChangePartner , AxisButton btnChangeDiscount, AxisToggleButton btnVATExempt,Label lblDiscountValue, Label lblSubtotalValue, Label lblAmountValue, string strTaxVAT)
		{
			btnChangePartner.DrawBackground = true;
			btnChangePartner.OpaqueBackground = true;
			btnChangePartner.GtkLabel.Wrap = true;
			btnChangePartner.GtkLabel.LineWrapMode = Pango.WrapMode.Word;
			btnChangePartner.GtkLabel.Xalign = 0.05f;
			btnChangePartner.GtkLabel.Yalign = 0.5f;
			// Word wrapping lets long customer names break across lines inside the button instead
			// of widening it.
			btnChangePartner.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnChangePartner.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
			btnChangePartner.TooltipText = Translator.GetString("Set or change the current customer");
			btnChangePartner.Name = RestrictionChecks.ChangePartner;
			
			// Enabled is first taken from IsRestrictionDenied; the RequireRestriction branch
			// further down can force it to true.
			btnChangeDiscount.Enabled = RestrictionChecks.IsRestrictionDenied(RestrictionChecks.ChangeDiscount);
			btnChangeDiscount.DrawBackground = true;
			btnChangeDiscount.OpaqueBackground = true;
			btnChangeDiscount.CustomData = null;
			btnChangeDiscount.TooltipText = Translator.GetString("Set or change the current discount");
			btnChangeDiscount.Name = RestrictionChecks.ChangeDiscount;

			// A vertical box despite its name: the "Discount:" caption sits above the value label.
			Box hbDiscount = new Box( Orientation.Vertical, 0 );
			Gtk.Label lblDiscount = new Gtk.Label(Translator.GetString("Discount") + ":");
			lblDiscount.Xalign = 0.05f;
			lblDiscount.Yalign = 0.5f;
			lblDiscount.Markup = (string) ShellState.CreatePangoStyle(lblDiscount.Text, PangoStyle.TextSize.Small, null, true, false, false, false);

			lblDiscountValue.Xalign = 0.95f;
			lblDiscountValue.Yalign = 0.5f;
			lblDiscountValue.Markup = (string) ShellState.CreatePangoStyle(lblDiscountValue.Text, PangoStyle.TextSize.Medium, null, true, false, false, false);

			hbDiscount.PackStart(lblDiscount, true, true, 0);
			hbDiscount.PackStart(lblDiscountValue, true, true, 0);
			Box hb2 = new Box( Orientation.Horizontal, 0 );
			// A 24x24 icon is placed left of the caption/value column to form the discount
			// button's content.
			hb2.PackStart( ShellState.LoadImage("search.svg",24,24), false,false,0);
			hb2.PackStart(hbDiscount, true,true, 0);

			// When RequireRestriction for ChangeDiscount returns true, the discount button's
			// content becomes a single image button that opens the About dialog, and the discount
			// button is forced enabled and sensitive. Otherwise the icon-plus-caption layout hb2
			// is used; hb2 is built in both cases but only attached here.
			if (RestrictionChecks.RequireRestriction(RestrictionChecks.ChangeDiscount, false, false)){
				Box hb3 = new Box( Orientation.Horizontal, 0 );
				AxisButton searchDiscount = new AxisButton(ShellState.LoadImage("gtk-apply.svg",150,35));
				searchDiscount.ImagePosition = PositionType.Left;
				hb3.Add(searchDiscount);
				searchDiscount.Clicked +=	new EventHandler(delegate(object sender, EventArgs e) {
				                  							// The using block disposes the dialog once Run
				                  							// returns.
				                  							using (About about = new About()) {
				                    							((DialogBase)about).Run();
				                 							}
				             							});
				btnChangeDiscount.CustomWidget = hb3;
				btnChangeDiscount.Enabled = true ;
				btnChangeDiscount.Sensitive = true;
				btnChangeDiscount.ShowAll();
			}else{
				btnChangeDiscount.CustomWidget = hb2;
			}

			// A fixed 30-pixel height keeps the three right-hand rows aligned with the 30-pixel
			// VAT toggle.
			lblSubtotalValue.SetSizeRequest(-1, 30);
			lblSubtotalValue.Xalign = 1.0f;
			lblSubtotalValue.Yalign = 0.5f;
			lblSubtotalValue.Markup = (string) ShellState.CreatePangoStyle(lblSubtotalValue.Text, PangoStyle.TextSize.Small, null, true, false, false, false);

			lblAmountValue.SetSizeRequest(-1, 30);
			lblAmountValue.Xalign = 1.0f;
			lblAmountValue.Yalign = 0.5f;
			lblAmountValue.Markup = (string) ShellState.CreatePangoStyle(lblAmountValue.Text, PangoStyle.TextSize.Small, null, true, false, false, false);

			btnVATExempt.ImagePosition = PositionType.Left;
			// Two trailing spaces are appended after the translated tax label, which pads the text
			// away from the toggle's edge.
			btnVATExempt.Label = Translator.GetString(strTaxVAT) +"  ";
			Warehouse.Component.CssHelper.SetFontCss(btnVATExempt.GtkLabel, Warehouse.Component.ExtraFonts.FromString("Bold 16.75"));
			btnVATExempt.SetSizeRequest(-1, 30);
			// The toggle starts in the toggled state.
			btnVATExempt.Toggled =  true;
			btnVATExempt.DrawBackground = true;
			btnVATExempt.TooltipText = String.Format(Translator.GetString("Switch between {0} and exempt"), strTaxVAT);
			btnVATExempt.Name = RestrictionChecks.ChangeVATExempt;
			// This chained assignment also overwrites lblAmountValue's markup with the VAT label's
			// markup, replacing what was set for it a few lines above.
			btnVATExempt.GtkLabel.Markup = lblAmountValue.Markup = (string) ShellState.CreatePangoStyle(btnVATExempt.Label, PangoStyle.TextSize.Small, null, true, false, false, false);

			// Homogeneous makes the three rows the same height.
			Box hbLabelSubtotal = new Box( Orientation.Vertical, 0 ){Homogeneous = true };
			Box container;

			// Each value is put in its own horizontal box with PackEnd so it sits at the right
			// edge of its row.
			container = new Box(Orientation.Horizontal, 0);
			container.PackEnd(lblSubtotalValue, false, false, 0);
			hbLabelSubtotal.PackStart(container, false, false, 0);

			container = new Box(Orientation.Horizontal, 0);
			container.PackEnd(btnVATExempt, false, false, 0);
			hbLabelSubtotal.PackStart(container, false, false, 0);

			container = new Box(Orientation.Horizontal, 0);
			container.PackEnd(lblAmountValue, false, false, 0);
			hbLabelSubtotal.PackStart(container, false, false, 0);

			AxisGroup agrSubtotal = new AxisGroup ();
			// Homogeneous gives the left (buttons) and right (totals) columns equal width.
			Box mainContainer = new Box(Orientation.Horizontal, 0) { Homogeneous = true };
			// Left
			Box leftContainer = new Box(Orientation.Vertical, 2) { Homogeneous = true };
			leftContainer.PackStart(btnChangePartner, true, true, 0);
			leftContainer.PackStart(btnChangeDiscount, true, true, 0);
			mainContainer.PackStartClassic(leftContainer, true, true, 3);
			// Right
			mainContainer.PackEndClassic(hbLabelSubtotal, true, true, 3);

			agrSubtotal.Add(mainContainer);
			return agrSubtotal;
		}
		/// <summary>
		/// With tiny set, the button has a 32x32 icon and no label; otherwise it has a 48x48 icon,
		/// a label and the white-normal/black-selected foreground. In both cases no background is
		/// drawn.
		/// </summary>
		public static AxisButton CreateOpenCashDrawerButton(bool tiny = false)
		{
			AxisButton btnOpenCashDrawer ;
			if(tiny)
				btnOpenCashDrawer = new AxisButton(ShellState.LoadImage(StringTable.GetString111(),32,32));
			else{
				btnOpenCashDrawer = new AxisButton(ShellState.LoadImage(StringTable.GetString111(),48,48), Translator.GetString("Off Cash Drawer"));
				CssHelper.SetForegroundCss(btnOpenCashDrawer.Child, StateType.Selected, new Gdk.Color(0, 0, 0));
				CssHelper.SetForegroundCss(btnOpenCashDrawer.Child, StateType.Normal, new Gdk.Color(255, 255, 255));
				btnOpenCashDrawer.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnOpenCashDrawer.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
			}

			btnOpenCashDrawer.DrawBackground= false ;
			btnOpenCashDrawer.OpaqueBackground = false;
			btnOpenCashDrawer.Name = RestrictionChecks.OpenCashDrawer;
			btnOpenCashDrawer.TooltipText = Translator.GetString("Off Cash Drawer");

			return btnOpenCashDrawer;
		}

		/// <summary>
		/// Commits the current transaction context if there is one. It returns true when there is
		/// no context or the commit succeeds, and false after reporting and logging a failed
		/// commit.
		/// </summary>
		public static bool TryCommitTransaction(){
			if(TransactionContext.Current != null) {
				try {
					// The began flag is reset before committing, so the context no longer counts
					// as having begun a transaction even if the commit then throws.
					TransactionContext.Current.ResetBeganTransaction();
					//Permite terminar la venta activa
					BusinessDomain.DataAccessProvider.CommitTransaction();
				}
				catch (Exception ex) {
					// The user sees a warning with support contact details while the full details
					// go to the error log.
					MessageError.ShowDialog(
						Translator.GetString("An error has occurred trying to do this operation, please contact the support team at: " +
						DataHelper.CompanyPhone + " " + DataHelper.ProductSupportEmail),
						ErrorSeverity.Warning, null, MessageButtons.OK);
					// The context's history is logged before the exception message, so both are
					// kept for the failure.
					ErrorHandling.LogError(TransactionContext.Current.GetHistory(), ErrorSeverity.Error);
					ErrorHandling.LogError(ex.Message, ErrorSeverity.Error);
					return false;
				}
			}
			return true;
		}         

		/// <summary>
		/// This page always reports touch style to the base class.
		/// </summary>
		public override bool UsesTouchStyle { get { return true; } }
		/// <summary>
		/// Empty by default; derived pages can return their own help file.
		/// </summary>
		public virtual string HelpFile {get{return string.Empty;}}
		protected Box mainWidget;
		protected Box itemsContainer;
		protected string strTaxVAT ;
		protected Box itemsGroupTabs;
		protected Box itemsGroupRail;
		protected ScrolledWindow itemsGroupScroll ;
		/// <summary>
		/// Buttons listed here take part in keyboard shortcut matching in HandleKeyPress, matched
		/// by Name in insertion order.
		/// </summary>
		protected List<AxisBaseButton> buttons;
		/// <summary>
		/// Passed to the advance-payment dialog as the partner group.
		/// </summary>
		protected long partnersGroupId ;
		public ItemsGridView stItems;
		protected Sale saleOperation;
		/// <summary>
		/// When true, IsShiftReady runs its shift-owner and 24-hour checks; a successful pass
		/// clears it, so those checks run once.
		/// </summary>
		protected bool warnShift;
		protected bool menuVisible;

		/// <summary>
		/// Only sets up event masks through ConfigureEvents; derived pages can override that step.
		/// </summary>
		protected void InitializeControl()
		{
			ConfigureEvents();
		}

		protected virtual void ConfigureEvents()
		{
			// Pointer motion and button press/release must be in the event mask, or the widget
			// does not receive those events.
			AddEvents((int)(EventMask.PointerMotionMask | EventMask.ButtonPressMask | EventMask.ButtonReleaseMask));
			Widget child = new Box(Orientation.Vertical, 0);
			child.AddEvents((int)(EventMask.PointerMotionMask | EventMask.ButtonPressMask | EventMask.ButtonReleaseMask));
		}
		/// <summary>
		/// Static, so it is shared by every instance: each fiscal parameter dialog writes its
		/// accepted text here, the last accepted entry wins, and ResetSaleView resets it.
		/// </summary>
		protected static string openFiscalParameter =string.Empty;
		protected AxisToggleButton btnTaxVAT;
		protected AxisButton btnPartner;
		protected AxisButton btnDiscount;
		protected AxisButton btnFinishOperation;

		/// <summary>
		/// Builds the main payment button. Its icon follows the payment's base type, CustomData
		/// carries the payment Id, and it starts disabled. With tiny set it is returned with no
		/// drop-down; otherwise a popup is built from the shift's payment types plus the optional
		/// advance-payment, tips, e-payment and fiscal-parameter entries.
		/// </summary>
		public AxisButton CreatePaymentButton(PaymentType payment, bool tiny = false){
			 string svgButton;

			 // Base types not listed fall back to the dollar icon.
			 switch(payment.BaseType){
			 	case BasePaymentType.Cash: svgButton = "icon_dollar.svg";
 					break;
			 	case BasePaymentType.Bank: svgButton = StringTable.GetString241();
					break;
				case BasePaymentType.Card: svgButton = "icon_card.svg";
					break;
				case BasePaymentType.Voucher: svgButton = "icon_voucher.svg";
					break;
				default: svgButton = "icon_dollar.svg";
					break;
			}

			// This local hides the field of the same name, so the field is not assigned by this
			// method.
			AxisButton btnFinishOperation = new AxisButton(ShellState.LoadImage(svgButton ,ShellState.ToolbarIconSize , ShellState.ToolbarIconSize));

			btnFinishOperation.CustomData = payment.Id;
			btnFinishOperation.DrawBackground = true;
			btnFinishOperation.OpaqueBackground = false;
			btnFinishOperation.Enabled = false;
			// The tiny button takes its tooltip from the string table rather than the
			// payment-method text.
			btnFinishOperation.TooltipText = tiny ? Translator.GetString(StringTable.GetString245()) : Translator.GetString("Selects the payment method");
			CssHelper.SetForegroundCss(btnFinishOperation.Child, StateType.Selected, new Gdk.Color(0, 0, 0));
			CssHelper.SetForegroundCss(btnFinishOperation.Child, StateType.Normal, new Gdk.Color(255, 255, 255));
			btnFinishOperation.Name = RestrictionChecks.SalesTouchFinishOperation;
			btnFinishOperation.Kind = AxisButtonKind.Primary;

			if(tiny){
				return btnFinishOperation;

			}


			Menu popup = new Menu();
			// run_testing is true only when the receipt printer is connected and supports
			// SetPaymentName; it decides whether each label includes the printer's own name for
			// the payment type.
			bool run_testing = false;
			DeviceManagerBase deviceManager = BusinessDomain.DeviceManager;
			if(deviceManager.CashReceiptPrinterConnected &&
				deviceManager.CashReceiptPrinterDriver.SupportedCommands.Contains(DeviceCommands.SetPaymentName))
			{
				run_testing = true;
			}

			string paymentTicketName = null;
			// There is one popup entry per payment type enabled in the current shift profile, and
			// null entries are skipped.
			foreach(PaymentType pType in ShiftSettingsProfileDB.CurrentProfile(false).ShiftPaymentsTypesEnableCache.Where(item => item != null)){

				if (run_testing){
					// GetPaymentName fills paymentTicketName by reference. If its translation is
					// empty the plain type name is used; otherwise the label combines both, e.g.
					// type "Card" with printer name "T2" gives "Card [T2]". The variable carries
					// the previous iteration's value into each call.
					deviceManager.CashReceiptPrinterDriver.GetPaymentName(pType.BaseType,ref paymentTicketName);
					paymentTicketName =string.IsNullOrEmpty(Translator.GetString(paymentTicketName)) ?
						pType.Name :
						Translator.GetString(pType.Name) + " [" + Translator.GetString(paymentTicketName) + "]"  ;
				}
				else
				{
					// Without printer names the label is just the translated payment type name.
					paymentTicketName = Translator.GetString(pType.Name);
				}

				string buttonName;
				// Picks the icon and the restriction Name per base type; unknown types get the
				// dollar icon and the generic finish-operation name.
				switch(pType.BaseType){
					case BasePaymentType.Cash: svgButton = "icon_dollar.svg";
						buttonName = RestrictionChecks.SaleTouchFinishInCash;
						break;
				    case BasePaymentType.Bank: svgButton = StringTable.GetString241();
						buttonName = RestrictionChecks.SaleTouchFinishByBank;
						break;
					case BasePaymentType.Card: svgButton = "icon_card.svg";
						buttonName = RestrictionChecks.SaleTouchFinishWithCard;
						break;
					case BasePaymentType.Voucher: svgButton = "icon_voucher.svg";
						buttonName = RestrictionChecks.SaleTouchFinishByVoucher;
						break;
					default: svgButton = "icon_dollar.svg";
						buttonName = RestrictionChecks.SalesTouchFinishOperation;
						break;
				}

				AxisButton itemBtnFinishOperation = new AxisButton(ShellState.LoadImage(svgButton , 48, 48) , Translator.GetString(paymentTicketName));
				// The tooltip repeats the visible label.
				itemBtnFinishOperation.TooltipText = itemBtnFinishOperation.Label;
				// The entry's payment type Id is stored in CustomData; apart from the label and
				// Name, this is the only per-type value on the button.
				itemBtnFinishOperation.CustomData = pType.Id;
			    itemBtnFinishOperation.GtkLabel.Xalign = 0.05f;
				itemBtnFinishOperation.GtkLabel.Yalign = 0.5f;
				itemBtnFinishOperation.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(itemBtnFinishOperation.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
			    itemBtnFinishOperation.Name = buttonName;


				// Every payment-type entry shares OnPaymentClick as its click handler.
				itemBtnFinishOperation.Clicked += this.OnPaymentClick;

				MenuItem namepaymentsItems = new MenuItem();
				namepaymentsItems.SetSizeRequest(-1,64);
				namepaymentsItems.Child = itemBtnFinishOperation;
				// The anonymous delegate forwards menu activation to the wrapped button so
				// OnPaymentClick runs.
				namepaymentsItems.Activated += delegate {itemBtnFinishOperation.Click(true);};

				popup.Append(namepaymentsItems);
			}

			#region Pagos Adelantados
			// The advance-payment entry is added only when IsRestrictionDenied returns true for
			// AddAdvancedPayment. It is also registered in buttons and given an accelerator path,
			// so both the shortcut and the menu can trigger it.
			if(RestrictionChecks.IsRestrictionDenied(RestrictionChecks.AddAdvancedPayment)) {
				AxisButton btnAdvancedPayment= new AxisButton(ShellState.LoadImage("icon_advancedpayment.svg",48,48), Translator.GetString("Advanced Payment"));
				btnAdvancedPayment.TooltipText = btnAdvancedPayment.Label;
				// CustomData holds the base-type enum value here instead of a payment type Id.
				btnAdvancedPayment.CustomData = BasePaymentType.AdvancedPayment;
				btnAdvancedPayment.GtkLabel.Xalign = 0.05f;
				btnAdvancedPayment.GtkLabel.Yalign = 0.5f;
				btnAdvancedPayment.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnAdvancedPayment.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
				btnAdvancedPayment.Name	 = RestrictionChecks.AddAdvancedPayment;
				// Adds the shortcut bound to this Name in the main accelerator group to the
				// tooltip.
				ShellState.SetShortcutTooltip(btnAdvancedPayment, FrmMain.AccelGroup, btnAdvancedPayment.Name);
				btnAdvancedPayment.Clicked +=
					new EventHandler(OnAdvancedPaymentClick);
				buttons.Add(btnAdvancedPayment);
				MenuItem itemAdvancedPayment = new MenuItem();
				itemAdvancedPayment.SetSizeRequest(-1, 64);
				itemAdvancedPayment.Child = btnAdvancedPayment;
				itemAdvancedPayment.Activated += delegate { btnAdvancedPayment.Click(true); };
				Gtk.WidgetCompat.SetAccelPath(itemAdvancedPayment, btnAdvancedPayment.Name,
					FrmMain.AccelGroup);
				popup.Append(itemAdvancedPayment);
			}

			#endregion Pagos Adelantados

			#region Tips
			// The tips entry exists only when tips are enabled globally. It is wired to
			// OnFinishOperationClick with the button as sender, so that handler's EditNewPayment
			// cast yields null and the tip amount is asked for in a dialog.
			if(ShellState.ShiftSettingsGlobal.IsTipsEnable) {
				AxisButton btnTipPayment = new AxisButton(ShellState.LoadImage("icon_advancedpayment.svg",48,48), Translator.GetString("Tips"));
				btnTipPayment.TooltipText = btnTipPayment.Label;
				btnTipPayment.CustomData = BasePaymentType.Tips;
				btnTipPayment.GtkLabel.Xalign = 0.05f;
				btnTipPayment.GtkLabel.Yalign = 0.5f;
				btnTipPayment.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnTipPayment.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
				btnTipPayment.Name = RestrictionChecks.AddTipPayment;
				ShellState.SetShortcutTooltip(btnTipPayment, FrmMain.AccelGroup, btnTipPayment.Name);
				btnTipPayment.Clicked +=
					new EventHandler(OnFinishOperationClick);
				buttons.Add(btnTipPayment);
				MenuItem itemAddTip = new MenuItem();
				itemAddTip.SetSizeRequest(-1, 64);
				itemAddTip.Child = btnTipPayment;
				itemAddTip.Activated += delegate { btnTipPayment.Click(true); };
				WidgetCompat.SetAccelPath(itemAddTip, RestrictionChecks.AddTipPayment, FrmMain.AccelGroup);
				popup.Append(itemAddTip);
			}
			#endregion Tips

			#region ePayment
			// One entry is added per electronic-payment manager that offers an option menu;
			// clicking it calls that manager's ShowOptionMenuClick.
			foreach(var paymentManager in PresentationDomain.ePaymentsManagers.Where(pm => pm.HasOptionMenu()))
			{
				AxisButton btnVoidPayment = new AxisButton(ShellState.LoadImage(StringTable.GetString241(),48,48), paymentManager.OptionMenuName());
				btnVoidPayment.TooltipText = btnVoidPayment.Label;
				btnVoidPayment.CustomData = BasePaymentType.Tips;
				btnVoidPayment.GtkLabel.Xalign = 0.05f;
				btnVoidPayment.GtkLabel.Yalign = 0.5f;
				btnVoidPayment.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(btnVoidPayment.Label, PangoStyle.TextSize.Small, null, true, false, false, false);
				// This shares the tip entry's Name, so shortcut matching in HandleKeyPress treats
				// them alike and clicks whichever enabled one was added to buttons first.
				btnVoidPayment.Name = RestrictionChecks.AddTipPayment;
				ShellState.SetShortcutTooltip(btnVoidPayment, FrmMain.AccelGroup, btnVoidPayment.Name);
				btnVoidPayment.Clicked +=
					new EventHandler(delegate(object sender, EventArgs e)
					                 {
					                 	paymentManager.ShowOptionMenuClick();
					                 });
				buttons.Add(btnVoidPayment);
				MenuItem itemVoidPayment = new MenuItem();
				itemVoidPayment.SetSizeRequest(-1, 64);
				itemVoidPayment.Child = btnVoidPayment;
				itemVoidPayment.Activated += delegate { btnVoidPayment.Click(true); };
				popup.Append(itemVoidPayment);
			}
			#endregion ePayment

			#region Additional menus
			//start fiscal additional menus
			if(BusinessDomain.DeviceManager.CashReceiptPrinterConnected){
				// The fiscal parameter entries are built only while a receipt printer is
				// connected, one for each of the three commands the driver lists as supported.
				ICashReceiptPrinterController onlyPrinter = BusinessDomain.DeviceManager.CashReceiptPrinterDriver;
				if (onlyPrinter.SupportedCommands.Contains(DeviceCommands.ChangeVATValue)){
					AxisButton fiscalParameter = new AxisButton(ShellState.LoadImage(StringTable.GetString198(),32,32), Translator.GetString("Fiscal Percentage Value") );
					// The same CustomData value is set on all three fiscal parameter buttons.
					fiscalParameter.CustomData = 100;
					fiscalParameter.GtkLabel.Xalign = 0.05f;
					fiscalParameter.GtkLabel.Yalign = 0.5f;
					fiscalParameter.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(fiscalParameter.Label, PangoStyle.TextSize.Small, null, true, false, false, false);

					MenuItem itemFiscalParameter = new MenuItem();
					itemFiscalParameter.SetSizeRequest(-1, 64);
					itemFiscalParameter.Child = fiscalParameter;
					itemFiscalParameter.Activated += delegate {fiscalParameter.Click(true);};
					popup.Append(itemFiscalParameter);
					// Opens an entry dialog; the typed text is stored in openFiscalParameter only
					// when it is non-empty and the response is OK, so cancelling keeps the
					// previous value.
					fiscalParameter.Clicked += delegate{
								using (AxisMessageEntry dia = new AxisMessageEntry(
									Translator.GetString("Write the new Fiscal Percentage Value."),
									StringTable.GetString198(),
									Translator.GetString("Set"),
									StringTable.GetString80(),
									false)) {
										ResponseType response = ((DialogBase)dia).Run();
										if (dia.Text.Length > 0 && response == ResponseType.Ok){
											openFiscalParameter = dia.Text;
										}
									}
						};
				}

				// Same pattern as the entry above for the second percentage command, writing to
				// the same static field.
				if (onlyPrinter.SupportedCommands.Contains(DeviceCommands.ChangeVATValue2)){
					AxisButton fiscalParameter = new AxisButton(ShellState.LoadImage(StringTable.GetString198(),32,32), Translator.GetString("Fiscal Percentage 2 Value") );
					fiscalParameter.CustomData = 100;
					fiscalParameter.GtkLabel.Xalign = 0.05f;
					fiscalParameter.GtkLabel.Yalign = 0.5f;
					fiscalParameter.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(fiscalParameter.Label, PangoStyle.TextSize.Small, null, true, false, false, false);

					MenuItem itemFiscalParameter = new MenuItem();
					itemFiscalParameter.SetSizeRequest(-1, 64);
					itemFiscalParameter.Child = fiscalParameter;
					itemFiscalParameter.Activated += delegate {fiscalParameter.Click(true);};
					popup.Append(itemFiscalParameter);
					fiscalParameter.Clicked += delegate{
								using (AxisMessageEntry dia = new AxisMessageEntry(
									Translator.GetString("write the new Fical Percentage 2 Value."),
									StringTable.GetString198(),
									Translator.GetString("Set"),
									StringTable.GetString80(),
									false)) {
										ResponseType response = ((DialogBase)dia).Run();
										if (dia.Text.Length > 0 && response == ResponseType.Ok){
											openFiscalParameter = dia.Text;
										}
									}
						};
				}

				// Same pattern for the tax regime command, again writing to openFiscalParameter.
				if (onlyPrinter.SupportedCommands.Contains(DeviceCommands.ChangeTaxRegimeType)){
					AxisButton fiscalParameter = new AxisButton(ShellState.LoadImage(StringTable.GetString198(),32,32), Translator.GetString("Fiscal Regimen Type") );
					fiscalParameter.CustomData = 100;
					fiscalParameter.GtkLabel.Xalign = 0.05f;
					fiscalParameter.GtkLabel.Yalign = 0.5f;
					fiscalParameter.GtkLabel.Markup = (string) ShellState.CreatePangoStyle(fiscalParameter.Label, PangoStyle.TextSize.Small, null, true, false, false, false);

					MenuItem itemFiscalParameter = new MenuItem();
					itemFiscalParameter.SetSizeRequest(-1, 64);
					itemFiscalParameter.Child = fiscalParameter;
					itemFiscalParameter.Activated += delegate {fiscalParameter.Click(true);};
					popup.Append(itemFiscalParameter);
					fiscalParameter.Clicked += delegate{
								using (AxisMessageEntry dia = new AxisMessageEntry(
									Translator.GetString("Write the Fiscal Regimen Type."),
									StringTable.GetString198(),
									Translator.GetString("Set"),
									StringTable.GetString80(),
									false)) {
										ResponseType response = ((DialogBase)dia).Run();
										if (dia.Text.Length > 0 && response == ResponseType.Ok){
											openFiscalParameter = dia.Text;
										}
									}
						};
				}
			}

			// The items draw the touch theme's background behind their light labels, as the page's menu does.
			foreach (AxisButton item in popup.Children.OfType<MenuItem> ().Select (i => i.Child).OfType<AxisButton> ())
				item.DrawBackground = item.OpaqueBackground = true;
			// The popup is attached only after the background loop above has styled every item's
			// button.
			btnFinishOperation.DropDownMenu = popup;
			#endregion Additional menus

			return btnFinishOperation;
		}
		/// <summary>
		/// Empty hook that derived pages can override to clear their payment state.
		/// </summary>
		protected virtual void ResetPayments()
		{

		}

		/// <summary>
		/// Resets the shared fiscal parameter to its string-table default and refreshes the items
		/// grid.
		/// </summary>
		protected  void ResetSaleView()
		{
			openFiscalParameter = StringTable.GetString80();
			stItems.Refresh();
		}

		/// <summary>
		/// When RequireRestriction returns true, the handler returns without opening the drawer;
		/// otherwise it opens the drawer and then writes a log entry.
		/// </summary>
		protected void OnOpenCashDrawerClick(object sender, EventArgs e)
		{
			if(RestrictionChecks.RequireRestriction(RestrictionChecks.OpenCashDrawer, true, false))
				return;

			BusinessDomain.DeviceManager.OpenCashDrawer(null);

			ApplicationLogEntry.AddNew(Translator.GetString("OPEN_CASHDRAWER"));
		}

		/// <summary>
		/// Records a tip payment. If sender is an EditNewPayment, the tip is its received minus its
		/// total, e.g. 50 received on a 42.5 total gives 7.5. Otherwise the user enters the amount
		/// in an advance-payment dialog. The payment, an optional cash-book entry and an optional
		/// printed receipt all happen inside one DbTransaction.
		/// </summary>
		protected void OnFinishOperationClick(object sender, EventArgs e)
		{
			if (!IsShiftReady())
				return;

			EditNewPayment paymentDialog = sender as EditNewPayment;
			long userId = BusinessDomain.LoggedUser.Id;
			// The partner defaults to Id 1 unless the SelectUser path below picks a sale from
			// PartnerSalesScreen.
			long partnerId = 1;
			SaleRow saleRow = new SaleRow();
			// The location comes from the restaurant profile for restaurant pages and from the
			// retail profile otherwise.
			long locationId = stItems.WbpType == SaleChannel.Restaurant ? ShellState.RestaurantProfile.DiscountFromLocation.Key : ShellState.RetailProfile.DiscountFromLocation.Key;

			// With SelectUser on, saleRow is built from the payment dialog's operation when there
			// is one; there userId and partnerId stay at the logged user and 1. Otherwise the user
			// picks a sale, and a null result aborts.
			if (ShellState.ShiftSettingsGlobal.SelectUser) {
				PartnerSalesScreen salesScreen = new PartnerSalesScreen(locationId);
				if (paymentDialog != null) {
					saleRow = new SaleRow {
						Id = paymentDialog.Operation.Id,
						UserId = paymentDialog.Operation.UserId,
						Note = paymentDialog.Operation.Note,
						PartnerId = paymentDialog.Operation.PartnerId,
						Tips = paymentDialog.TotalReceived - paymentDialog.Total,
						PartnerName = paymentDialog.Operation.PartnerName,
						Total = paymentDialog.Operation.Total,
						UserName = paymentDialog.Operation.UserName
					};
				} else {
					saleRow = salesScreen.ShowDialog();
					if (saleRow == null)
						return;

					userId = saleRow.UserId;
					partnerId = saleRow.PartnerId;
				}
			}

			// The advance dialog is always constructed, because its Payments list supplies the
			// payment record even when the tip comes from a payment dialog and the advance dialog
			// is never shown.
			EditNewAdvancePaymentDialog advanceDialog = new EditNewAdvancePaymentDialog(PaymentType.Cache.GetById(ShellState.ShiftSettingProfile.ShiftDefaultPaymentType));
			double tipAmount;
			if (paymentDialog == null) {
				ResponseType response = ((DialogBase)advanceDialog).Run();
				// Cancel or closing the window aborts before anything is written.
				if (response == ResponseType.Cancel || response == ResponseType.DeleteEvent)
					return;

				Payment firstPayment = advanceDialog.Payments[0];
				// A first payment whose quantity is zero or negative aborts; the code indexes
				// Payments[0], so the dialog must return at least one entry on OK.
				if (firstPayment != null && firstPayment.Quantity <= 0)
					return;

				tipAmount = advanceDialog.Payments[0].Quantity;
			} else {
				tipAmount = paymentDialog.TotalReceived - paymentDialog.Total;
			}

			using (DbTransaction transaction = new DbTransaction(BusinessDomain.DataAccessProvider)) {
				// A null payment list is replaced and an empty one gets a blank Payment, so
				// payments[0] always exists below.
				BindList<Payment> payments = advanceDialog.Payments ?? new BindList<Payment>();
				if (payments.Count == 0)
					payments.Add(new Payment());
				if (paymentDialog != null)
					payments[0].Quantity = tipAmount;

				// The same Payment object is committed twice: first in Expense mode against a new
				// cash-book operation Id, then with Mode Cash, Id reset to 0 and a possibly
				// different cash-book location.
				payments[0].Mode = PaymentMode.Expense;
				payments[0].OperationId = BusinessDomain.DataAccessProvider.CreateNewOperationId(OperationType.CashBook, locationId, OperationState.Nothing);
				payments[0].LocationId = locationId;
				payments[0].PartnerId = partnerId;
				payments[0].UserId = userId;
				payments[0].Sign = 1;
				// The chosen sale's Id links the payment to the sale; it stays 0 when no sale was
				// chosen.
				payments[0].TransactionNumber = saleRow.Id.ToString();
				payments[0].CommitChanges(false);
				payments[0].Mode = PaymentMode.Cash;
				payments[0].Id = 0;
				// When payment types map to cash-book entities, the payment type picks the
				// location; the next check then overrides it with the shift entity when the type
				// is the shift's default.
				if (ShiftSettingsGlobalDB.CurrentProfile(false).EnablePaymentTypeToCashbook)
					payments[0].CashBookLocationId = ShiftSettingsGlobalDB.CurrentProfile(false).PaymentsTypeCashBookEntity[payments[0].TypeId];
				if (ShiftSettingsProfileDB.CurrentProfile(false).ShiftDefaultPaymentType == payments[0].TypeId)
					payments[0].CashBookLocationId = ShiftSettingsProfileDB.CurrentProfile(false).ShiftEntity;
				payments[0].CommitChanges(false);

				// The extra cash-book entry is written only when a tips cash-book type is
				// configured and the tip came from the dialog path.
				if (ShellState.ShiftSettingsGlobal.TipsCashbookType > 0 && paymentDialog == null) {
					CashbookType cashbookType = CashbookType.Cache.GetById(ShellState.ShiftSettingsGlobal.TipsCashbookType);
					// A cash-book location of 0 means none was set, so the sale location is used.
					long cashBookLocationId = payments[0].CashBookLocationId == 0 ? locationId : payments[0].CashBookLocationId;
					CashBookEntry entry = new CashBookEntry {
						Amount = tipAmount,
						OperationNumber = payments[0].OperationId,
						PartnerName = Partner.Cache.GetById(partnerId).Name,
						TurnoverType = cashbookType?.BaseType ?? TurnoverType.IncomeOther,
						DescriptionTemplate = Translator.GetString(StringTable.GetString252()),
						LocationId = cashBookLocationId,
						UserId = userId,
						TurnoverSubType = cashbookType?.Id ?? 0
					};
					Location location = Location.Cache.GetById(entry.LocationId);
					// For a location in another currency the amount is divided by that currency's
					// rate, e.g. 20 at rate 4 is stored as 5, and the rate is kept on the entry.
					if (location.CurrencyId != Currency.Default.Id) {
						Currency currency = Currency.Cache.GetById(location.CurrencyId);
						entry.CurrencyRate = currency.ExchangeRate;
						entry.Amount = entry.Amount / currency.ExchangeRate;
					}
					entry.CommitChanges();
				}

				// Printing retries while HandleHardwareError asks for a retry. Declining returns
				// from inside the using block before Complete is called, so the transaction is not
				// completed.
				if (ShellState.ShiftSettingsGlobal.PrintReceipt && payments.Count > 0) {
					HardwareErrorResponse errorResponse = new HardwareErrorResponse();
					do {
						errorResponse.Retry = false;
						try {
							BusinessDomain.DeviceManager.FinalizeOperation(new FinalizeOperationOptions {
								CashReceiptSale = CreateTipSale(payments[0]),
								FinalPayments = new BindList<Payment>(payments),
								Action = FinalizeAction.PrintCashReceipt
							});
						} catch (HardwareErrorException ex) {
							errorResponse = BusinessDomain.DeviceManager.HandleHardwareError(ex, MessageButtons.All);
							if (!errorResponse.Retry)
								return;
						}
					} while (errorResponse.Retry);
				}

				// Reached only after every step above, including printing when enabled, has
				// finished.
				transaction.Complete();
			}
		}

		/// <summary>
		/// Builds an in-memory Sale used only as the printed receipt for a tip: one line with item
		/// Id 1, quantity 1 and a price equal to the payment quantity. The sale is not committed
		/// here.
		/// </summary>
		private static Sale CreateTipSale(Payment payment)
		{
			Sale sale = new Sale();
			sale.PartnerId = payment.PartnerId;
			sale.PartnerName2 = payment.PartnerName;
			sale.LocationId = payment.LocationId;
			sale.Location2 = payment.LocationName;
			sale.UserId = payment.UserId;
			sale.UserName2 = BusinessDomain.LoggedUser.Name;
			BindList<SaleDetail> details = sale.Details;
			SaleDetail detail = new SaleDetail();
			detail.ItemId = 1;
			detail.ItemName = Translator.GetString(StringTable.GetString255());
			detail.Quantity = 1;
			detail.OriginalPriceOut = payment.Quantity;
			details.Add(detail);
			return sale;
		}

		/// <summary>
		/// Both branches pick the shift's default payment type; only the location source differs by
		/// channel. The page's partner group is passed through to the dialog.
		/// </summary>
		protected virtual void OnAdvancedPaymentClick(object sender, EventArgs e){
			if (RestrictionChecks.RequireRestriction(RestrictionChecks.AddAdvancedPayment, true, false))
				return;

			if (!IsShiftReady())
				return;

			long locationId;
			PaymentType payment = null;
			if (stItems.WbpType == SaleChannel.Restaurant) {
				locationId = ShellState.RestaurantProfile.DiscountFromLocation.Key;
				payment = PaymentType.Cache.GetById( ShellState.ShiftSettingProfile.ShiftDefaultPaymentType);
			} else {
				locationId = ShellState.RetailProfile.DiscountFromLocation.Key;
				payment = PaymentType.Cache.GetById(ShellState.ShiftSettingProfile.ShiftDefaultPaymentType);
			}
			var dialogAdvancedPayment = new PaymentChooseDialog();
			// The dialog's cash-drawer request goes through the same restriction-checked handler
			// as the toolbar button.
			dialogAdvancedPayment.OpenCashDrawerRequested += OnOpenCashDrawerClick;
			dialogAdvancedPayment.AddAdvancePayment(locationId, partnersGroupId, payment);
		}

		protected List<ISellExtenderAddin> sellExtenders ;

		/// <summary>
		/// After the restriction check, shows the receipt reports dialog with the sales-by-items
		/// report only, disposing it when it closes.
		/// </summary>
		protected void OnReportsClick(object sender, EventArgs e)
		{
            if (RestrictionChecks.RequireRestriction(RestrictionChecks.Reports, true, false))
                return;

            using (var dialog = new ReceiptReports(new ReceiptReport[] { new SalesByItemsReceiptReport() }))
            {
                ((DialogBase)dialog).Run();
            }
		}
		/// <summary>
		/// Opens the shift reports dialog for the current profile's shift entity and the grid's
		/// discount location, using the page's receiptReports list.
		/// </summary>
		protected void OnShiftClick(object sender, EventArgs e)
		{
            if (RestrictionChecks.RequireRestriction(RestrictionChecks.Shift, true, false))
                return;

            using (var shiftTurnoverManagement = new ShiftReceiptReportsDialog(ShiftSettingsProfileDB.CurrentProfile(false).ShiftEntity,  stItems.DiscountLocationId, receiptReports, null))
            {
                shiftTurnoverManagement.Run();
            }
		}
		/// <summary>
		/// Builds the toolbar's power-off button and turns it into the menu button. btnSeparator,
		/// labelled Close, becomes the menu's close entry. Reports, Shift when enabled and Fiscal
		/// when supported are added to buttons for shortcuts; Help is not, because HandleKeyPress
		/// checks the help key directly.
		/// </summary>
		protected virtual AxisButton CreateMainButtons(){
			AxisButton btnClose = new AxisButton(ShellState.LoadImage("icon_poweroff.svg", 32, 32));
			btnClose.Name = RestrictionChecks.LogoOut;
			btnClose.DrawBackground = true;
			btnClose.OpaqueBackground = !BusinessDomain.AppConfiguration.UseClasicIntefaceTheme;
			// The logout handler is attached to the power-off button itself, in addition to the
			// drop-down set by BuildLogoutMenu.
			btnClose.Clicked += this.OnLogoutClick;
			buttons.Add(btnClose);
			AxisButton btnHelp = new AxisButton(ShellState.LoadImage("icon_information.svg", 32, 32), Translator.GetString("Help"));
			btnHelp.Clicked += OnHelpClick;


			AxisButton btnReports = new AxisButton(ShellState.LoadImage(StringTable.GetString115(), 32, 32), Translator.GetString("Reports"));
			btnReports.Name = RestrictionChecks.Reports;
			btnReports.Clicked += OnReportsClick;
			buttons.Add(btnReports);

			AxisButton btnShift = null;
			// btnShift stays null when shifts are disabled, and BuildLogoutMenu then leaves the
			// shift entry out.
			if (ShellState.ShiftSettingProfile.ShiftEnable){
				btnShift = new AxisButton(ShellState.LoadImage("icon_shift.svg", 32, 32), Translator.GetString("Cashier Shift"));
				btnShift.Name = RestrictionChecks.Shift;
				btnShift.Clicked += OnShiftClick;
				buttons.Add(btnShift);
			}
			AxisButton btnFiscal = new AxisButton(ShellState.LoadImage(StringTable.GetString115(), 32, 32), Translator.GetString("Fiscal Operations"));
			btnFiscal.Name= "Alt+t";

			// The fiscal button gets a handler and joins buttons only when the printer is
			// connected and supports FiscalReport, the same condition the menu uses to show it.
			if (BusinessDomain.DeviceManager.CashReceiptPrinterConnected &&
				BusinessDomain.DeviceManager.CashReceiptPrinterDriver.SupportedCommands.Contains(DeviceCommands.FiscalReport)
			   ) {
				btnFiscal.Clicked += delegate
				{
					// The fiscal reports dialog is opened through TryReceiptPrinterCommand with
					// all message buttons passed in.
					BusinessDomain.DeviceManager.TryReceiptPrinterCommand(response => {
					   										using (FiscalReports dia = new FiscalReports()) {
					       											((DialogBase)dia).Run();
															}
					}, true, MessageButtons.All);
				};
				buttons.Add(btnFiscal);
			}
			// Named as a separator, but it is the Close entry: clicking it requests the page to
			// close.
			AxisButton btnSeparator = new AxisButton(ShellState.LoadImage("icon_finance.svg", 32, 32), Translator.GetString("Close"));
			btnSeparator.Clicked += OnCloseClick;

			BuildLogoutMenu(btnClose,btnHelp,btnReports,btnSeparator,btnFiscal, btnShift);

			return btnClose;
		}
		/// <summary>
		/// Overridable so derived pages can run their own steps before or instead of RequestClose.
		/// </summary>
		protected virtual void OnCloseClick(object sender, EventArgs e)
		{
			RequestClose();
		}

		
		/// <summary>
		/// Returns true at once when shifts are disabled. If the shift is not ready for work, the
		/// shift dialog opens, and the result is false when no current shift exists afterwards.
		/// While warnShift is set, it also asks for confirmation when the logged user is not the
		/// shift owner, or when the shift has been open over 24 hours and the alert is on.
		/// Answering No returns false and keeps warnShift set, so the question comes back next
		/// time.
		/// </summary>
		protected  bool IsShiftReady(){
			if(!ShellState.ShiftSettingProfile.ShiftEnable)
				return true;
			
			if(!Shift.IsShiftReadyForWork(ShellState.ShiftSettingProfile.ShiftEntity)){
				using (ShiftReceiptReportsDialog shiftApertura = new ShiftReceiptReportsDialog(ShellState.ShiftSettingProfile.ShiftEntity, stItems.DiscountLocationId, receiptReports, null)) {
					shiftApertura.Run();
					if (shiftApertura.CurrentShift == null) {
						MessageError.ShowDialog(
							Translator.GetString(
							    "No available shift was found. To perform the operation you need to open a shift"),
							ErrorSeverity.Error, null, MessageButtons.OK);
						return false;
					}
				}
			}


			if(warnShift){
				if (BusinessDomain.LoggedUser.Id != Shift.CURRENT_SHIFT.UserId
				    && Message.ShowDialog(Translator.GetString("To perform the operation you need to close the shift and open a new one, would you like to continue?"), string.Empty, Translator.GetString("Warnning by Close Shift"), StringTable.GetString53(), MessageButtons.YesNo) == Gtk.ResponseType.No){
					return false;
				}

				// Measured from the shift's opening time; e.g. a shift opened 25 hours ago gives
				// TotalHours 25, which passes the 24-hour test.
				TimeSpan shiftDuration = DateTime.Now.Subtract(Shift.CURRENT_SHIFT.DateTimeOpen);
				if(ShellState.ShiftSettingProfile.Alert24Hours && shiftDuration.TotalHours > 24
				   && Message.ShowDialog(Translator.GetString("To perform the operation you need to close the shift and open a new one, would you like to continue?"), string.Empty, Translator.GetString("24 Hours Warning by Close Shift"), StringTable.GetString53(), MessageButtons.YesNo) == Gtk.ResponseType.No){
					return false;
				}

				// Cleared only after both questions pass, so the warnings do not repeat for later
				// operations.
				warnShift = false;
			}
			return true;
		}

		/// <summary>
		/// Empty description and title plus a null view profile are reported for this page.
		/// </summary>
		protected override string 			PageDescription  			{ get { return string.Empty ; } }
		public override string 			PageTitle 					{ get { return string.Empty;} }
		public override ViewProfile 		ViewProfile 				{ get { return null; } }

		/// <summary>
		/// Finishes the base page-adding work first, then activates the customer-facing screen;
		/// OnPageClose deactivates it before the base close runs.
		/// </summary>
		public override void OnPageAdding ()
		{
			this.OnPageAddingFinish();
			CustomerScreen.Activate();
		}
		protected override void OnPageClose ()
		{
			CustomerScreen.Deactivate();
			base.OnPageClose ();
		}

		protected List<ReceiptReport> receiptReports;

		protected List<IOrderValidator> validatorAddins;

		protected List<ISplitOrderValidator> validatorSplitOrderAddins;
		/// <summary>
		/// Empty override: close requests get no extra handling here.
		/// </summary>
		protected override void OnPageCloseRequested (object sender, WorkBookPageCloseArgs e)
		{

		}
		/// <summary>
		/// Tries three shortcut sources in order: a quick-item key mapped to an item name, the help
		/// key, then enabled buttons whose Name maps to the pressed shortcut. A quick-item name
		/// with no matching cached item falls through to the next checks.
		/// </summary>
		protected virtual bool HandleKeyPress (Gdk.EventKey evnt) {
			string strKey = KeyShortcuts.KeyToString(evnt.Key, evnt.State, false);
			string strItem;
			BusinessDomain.QuickItems.TryGetValue(strKey, out strItem);
			if(!string.IsNullOrEmpty(strItem)) {
				Item itemTmp = Item.Cache.GetByName(strItem);
				if(itemTmp != null) {
					OnItemQuickSelect(itemTmp, EventArgs.Empty);
					return true;
				}
			}

			if (KeyShortcuts.Equal(evnt, KeyShortcuts.HelpKey)) {
				OnHelpClick(null, EventArgs.Empty);
				return true;
			}

			// Only enabled buttons are matched, in the order they were added to buttons.
			foreach (AxisBaseButton bButton in buttons.Where(x => x.Enabled).Where(x => KeyShortcuts.Equal(evnt, KeyShortcuts.LookupEntry(x.Name) ))){
				// Only buttons whose runtime type is exactly AxisButton are clicked, which returns
				// true at once. A matching toggle is flipped without leaving the loop, so several
				// toggles can flip and the method still returns false unless a plain button
				// matches later.
				if(bButton.GetType() == typeof(AxisButton)){
					(bButton as AxisButton)?.Click(true);
					return true;
				}
				
				(bButton as AxisToggleButton).Toggled = !(bButton as AxisToggleButton).Toggled;
			}
			
			return false;
		}

		/// <summary>
		/// Widgets are packed at the start of the rail without expanding, so they stack in the
		/// order added.
		/// </summary>
		protected void AddToItemsRail(Gtk.Widget widget)
		{
			itemsGroupRail.PackStart(widget, false, false, 0);
		}

		/// <summary>
		/// Paints the page background, then returns false so the draw signal is not marked as
		/// handled.
		/// </summary>
		protected override bool OnDrawn(Cairo.Context cr) {
			PaintBackground(cr);
			return false;
		}

		/// <summary>
		/// Operator Source overwrites whatever is beneath with the opaque theme page color instead
		/// of blending with it.
		/// </summary>
		protected virtual void PaintBackground(Cairo.Context gr) {
			Cairo.Color color = AxisTheme.DefaultTheme.PageBackground;
			gr.SetSourceRGB(color.R, color.G, color.B);
			gr.Operator = Operator.Source;
			gr.Paint();
		}

		/// <summary>
		/// Setting RetVal when HandleKeyPress handled the key marks the event as consumed.
		/// </summary>
		private void OnKeyPressed(object sender, KeyPressEventArgs args)
		{
			if (HandleKeyPress(args.Event))
				args.RetVal = true;
		}
	}
}
