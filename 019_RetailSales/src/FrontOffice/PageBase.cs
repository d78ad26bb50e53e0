using System;
using System.Collections.Generic;
using System.Linq;
using App.ItemImages;
using AccessRestrictions;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Component.WorkBook;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Retail.Sales
{
	/// <summary>
	/// The base of the front office's sale pages as 019 builds on it: the sale, the items panel (groups, tiles;
	/// a tap raises <see cref="OnItemSelected"/>), the buttons bound to shortcuts, the partner, discount and
	/// VAT buttons, the finish button with its payment types, the exit menu, the shift and the drawer. The
	/// page lays itself out in <see cref="BuildLayout"/>.
	/// </summary>
	public abstract class PageBase : WbpBase
	{
		protected Sale saleOperation;
		protected List<AxisBaseButton> buttons = new List<AxisBaseButton> ();
		protected ItemsGridView stItems;
		protected AxisButton btnPartner;
		protected AxisButton btnDiscount;
		protected AxisToggleButton btnTaxVAT;
		protected AxisButton btnFinishOperation;
		protected string strTaxVAT;
		protected List<ReceiptReport> receiptReports;
		protected List<ISellExtenderAddin> sellExtenders;
		protected Box itemsGroupTabs;
		protected Box itemsContainer;
		protected Box mainWidget;
		private Box itemsGroupRail;

		protected PageBase ()
		{
			receiptReports = ReceiptReport.GetAll ();
			sellExtenders = ValtaTro.Addins.AddinManager.GetExtensionObjects<ISellExtenderAddin> (ISellExtenderAddin.AddinPath).ToList ();
			strTaxVAT = Translator.GetString ("VAT");

			ShellState.LoadForPage (strTaxVAT);
			ShellState.RetailProfile = new RetailProfile ().LoadCurrentProfile ();
		}

		public override bool UsesTouchStyle => true;

		/// <summary>Whether the page has the keyboard's focus.</summary>
		protected bool IsFocus => HasFocus;

		/// <summary>The page leaves the work book (its own exit takes it out of the main window).</summary>
		public override void Destroy ()
		{
			WorkBook book = PresentationDomain.MainForm?.WorkBook;
			for (int i = 0; book != null && i < book.PagesCount; i++)
				if (book.GetPageAt (i) == this) {
					book.ClosePage (this, false);
					return;
				}
			base.Destroy ();
		}

		public virtual string HelpFile => string.Empty;

		/// <summary>The value the fiscal printer is opened with on the next sale (reset after each).</summary>
		protected static string openFiscalParameter => OperationFormBase.openFiscalParameter;

		/// <summary>Makes the page's main box and the items panel: its group buttons over the item tiles.</summary>
		protected virtual void BuildLayout ()
		{
			RetailProfile profile = ShellState.RetailProfile;
			mainWidget = new Box (Orientation.Horizontal, 6) { Hexpand = true, Vexpand = true, Name = "mainWidget" };
			itemsGroupTabs = new Box (Orientation.Vertical, 4) { Vexpand = true, Name = "itemsGroupTabs" };
			itemsGroupRail = new Box (Orientation.Horizontal, 2);
			itemsGroupTabs.Append (new ScrolledWindow { Child = itemsGroupRail, VscrollbarPolicy = PolicyType.Never, HscrollbarPolicy = PolicyType.Automatic });
			itemsContainer = new Box (Orientation.Vertical, 4) { Hexpand = true, Vexpand = true, Name = "itemsContainer" };
			itemsGroupTabs.Append (itemsContainer);
			stItems = new ItemsGridView ((uint) Math.Max (1, profile.ItemsGridWidth), (uint) Math.Max (1, profile.ItemsGridHeight)) {
				WbpType = SaleChannel.Retail,
				DiscountLocationId = profile.DiscountFromLocation.Key,
				ItemsGroupsToHide = profile.ItemsGroupsToHide ?? new List<long> (),
				CheckAvailability = profile.CheckAvailability
			};
			stItems.ItemsView.Vexpand = true;
			stItems.CurrentItemClicked += OnItemSelected;
		}

		/// <summary>Puts a group button of the items panel on its rail.</summary>
		protected void AxisButton (AxisButton button)
		{
			itemsGroupRail.Append (button);
		}

		/// <summary>A tile of the items panel was tapped (the item is the sender).</summary>
		protected virtual void OnItemSelected (object sender, EventArgs e)
		{
		}

		/// <summary>The scanner's codes come to the page again (after a dialog took them).</summary>
		protected virtual void RebindBarcodeHandler (object sender, EventArgs e)
		{
		}

		/// <summary>The sale was committed by the device manager's finalize.</summary>
		protected virtual void OnSaveCompleted ()
		{
		}

		/// <summary>The page is closed from its own exit button (the user logs out).</summary>
		protected virtual void OnPageClose2 (object sender, EventArgs e)
		{
			OnPageClose ();
		}

		protected virtual void OnHelpRequested (object sender, EventArgs e)
		{
			FormHelper.ShowWindowHelp (HelpFile);
		}

		protected void BtnClick_ExitPOS (object sender, EventArgs e)
		{
			OnPageClose2 (sender, e);
		}

		/// <summary>Whether the cashier's shift is open to sell.</summary>
		protected bool IsShiftOpen ()
		{
			return Shift.IsShiftReadyForWork (ShiftSettingsProfileDB.CurrentProfile (false).ShiftEntity);
		}

		/// <summary>The exit button: its arrow holds Help, the shift's receipt reports and Close.</summary>
		protected AxisButton btnAxisMenu ()
		{
			AxisButton btnMenu = new AxisButton (FormHelper.LoadImage ("Actions.dialog_close.png", 32, 32));
			AxisButton btnHelp = new AxisButton (Translator.GetString ("Help"));
			btnHelp.Clicked += OnHelpRequested;
			AxisButton btnReports = new AxisButton (Translator.GetString ("Reports"));
			btnReports.Clicked += (o, e) => {
				using (ShiftReceiptReportsDialog dialog = new ShiftReceiptReportsDialog (ShiftSettingsProfileDB.CurrentProfile (false).ShiftEntity, stItems.DiscountLocationId, receiptReports, null))
					dialog.Run ();
			};
			AxisButton btnClose = new AxisButton (Translator.GetString ("Close"));
			btnClose.Clicked += BtnClick_ExitPOS;
			SalesPage.BuildLogoutMenu (btnMenu, btnHelp, btnReports, btnClose, new AxisButton (Translator.GetString ("Fiscal Operations")), null);
			btnMenu.Clicked += BtnClick_ExitPOS;
			buttons.Add (btnMenu);
			return btnMenu;
		}

		protected AxisButton GetOpenCashDrawerButton (bool tiny)
		{
			return SalesPage.CreateOpenCashDrawerButton (tiny);
		}

		/// <summary>The drawer button: opens the cash drawer when the user may, and logs it.</summary>
		protected void BtnClick (object sender, EventArgs e)
		{
			if (RestrictionChecks.RequireRestriction (RestrictionChecks.OpenCashDrawer, true, false))
				return;
			BusinessDomain.DeviceManager.OpenCashDrawer (null);
			ApplicationLogEntry.AddNew (Translator.GetString ("OPEN_CASHDRAWER"));
		}

		/// <summary>
		/// The finish button, paying with the payment type given; its arrow lists the shift's payment types
		/// (each a button whose CustomData is its type; clicking it finishes with that type).
		/// </summary>
		protected AxisButton FinishButtonCreate (PaymentType payment, bool tiny)
		{
			AxisButton button = new AxisButton (FormHelper.LoadImage ("Ok.png", tiny ? 32 : 48, tiny ? 32 : 48)) {
				TooltipText = Translator.GetString ("Pay"),
				CustomData = payment,
				DrawBackground = true
			};
			Menu menu = new Menu ();
			foreach (PaymentType type in ShiftSettingsProfileDB.CurrentProfile (false).ShiftPaymentsTypesEnableCache.Where (t => t != null)) {
				AxisButton item = new AxisButton (Translator.GetString (type.Name)) { CustomData = type, Name = "btnPay" + type.Id };
				// The menu's item is what is clicked (the button in it shows the type).
				MenuItem menuItem = new MenuItem { Child = item };
				menuItem.Activated += (o, e) => OnFinishOperationClicked (item, e);
				menuItem.SetSizeRequest (-1, 64);
				menu.Append (menuItem);
			}
			button.DropDownMenu = menu;
			return button;
		}

		/// <summary>The payment type of the finish button or payment entry clicked (the sender).</summary>
		protected static PaymentType PaymentTypeOf (object sender)
		{
			return (sender as AxisBaseButton)?.CustomData as PaymentType
				?? PaymentType.Cache.GetById (ShiftSettingsProfileDB.CurrentProfile (false).ShiftDefaultPaymentType)
				?? PaymentType.GetAll ().FirstOrDefault ();
		}

		/// <summary>Finishes the sale with the payment type of the button clicked.</summary>
		protected abstract void OnFinishOperationClicked (object sender, EventArgs e);

		/// <summary>Adds a combo item: its line and the lines of its default options.</summary>
		protected abstract void AddComboItem (Item item);
	}
}
