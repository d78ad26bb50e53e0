using System;
using System.Linq;
using App.ItemImages;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Display;
using Warehouse.Data;

namespace Restaurant
{
	/// <summary>
	/// The base of the restaurant page: 013's touch sales page (its fields, buttons, shift checks, payment
	/// helpers and receipt reports) without the retail sale's layout. <see cref="Build"/> lays the page out
	/// through <see cref="LoadElements"/>, which the page extends: the base makes the main row, the item
	/// groups' rail and the items' column the page packs.
	/// </summary>
	public abstract class MainWindowBase : SalesPage
	{
		protected MainWindowBase () : base (SaleChannel.Restaurant)
		{
		}

		/// <summary>Lays the page out once its panels exist.</summary>
		protected void Build ()
		{
			LoadElements ();
			InitializeControl ();
		}

		protected virtual void LoadElements ()
		{
			mainWidget = new Box (Orientation.Horizontal, 0) { Hexpand = true, Vexpand = true, Name = "mainWidget" };
			itemsContainer = new Box (Orientation.Vertical, 2) { Hexpand = true, Vexpand = true, Name = "itemsContainer" };
			itemsGroupRail = new Box (Orientation.Horizontal, 2);
			itemsGroupScroll = new ScrolledWindow { Child = itemsGroupRail, VscrollbarPolicy = PolicyType.Never, HscrollbarPolicy = PolicyType.Automatic };
			itemsGroupTabs = new Box (Orientation.Vertical, 2) { Vexpand = true };
			itemsGroupTabs.Append (itemsGroupScroll);
			itemsGroupTabs.Append (itemsContainer);
		}

		/// <summary>Finishes (pays) the current operation; the page does it.</summary>
		protected virtual void HandleFinishOrder (object sender, EventArgs args)
		{
		}

		protected virtual void RefreshBarcodeSubscription (object sender, EventArgs e)
		{
		}

		/// <summary>Called once the sale of a finished operation is saved.</summary>
		protected virtual void OnSaleCompleted ()
		{
			CustomerScreen.Clear ();
		}

		protected virtual void OnLogoutRequested (object sender, EventArgs e)
		{
			OnLogoutClick (sender, e);
		}

		protected virtual void OnHelpRequested (object sender, EventArgs e)
		{
			OnHelpClick (sender, e);
		}

		/// <summary>The page is in the work book: the grid shows its items.</summary>
		protected override void OnPageAddingFinish ()
		{
			ShellState.ResetCaches ();
			stItems.Refresh ();
		}

		/// <summary>The power button with its menu (help, reports, shift, close).</summary>
		protected AxisButton CommandsMoreOption ()
		{
			return CreateMainButtons ();
		}

		/// <summary>
		/// The finish button in the payment type given; its menu lists the payment types of the shift, each
		/// finishing in its own type (<see cref="HandleFinishOrder"/> reads the type from the button's CustomData).
		/// With printBill the button prints the bill before it takes the payment.
		/// </summary>
		protected AxisButton CreateFinishOperationButton (PaymentType payment, bool printBill)
		{
			payment ??= PaymentType.GetAll ().FirstOrDefault ();
			AxisButton button = CreatePaymentButton (payment, true);
			button.TooltipText = Translator.GetString (printBill ? "Print the bill and take the payment" : "Selects the payment method");
			Menu popup = new Menu ();
			foreach (PaymentType type in ShiftSettingsProfileDB.CurrentProfile (false).ShiftPaymentsTypesEnableCache.Where (t => t != null)) {
				AxisButton item = new AxisButton (ShellState.LoadImage (type.BaseType == BasePaymentType.Card ? "icon_card.svg" : "icon_dollar.svg", 48, 48), Translator.GetString (type.Name)) {
					CustomData = type.Id,
					TooltipText = Translator.GetString (type.Name)
				};
				item.Clicked += (sender, e) => HandleFinishOrder (sender, e);
				MenuItem menuItem = new MenuItem { Child = item };
				menuItem.Activated += ActivateMenuItemButton;
				menuItem.SetSizeRequest (-1, 64);
				popup.Append (menuItem);
			}
			button.DropDownMenu = popup;
			return button;
		}

		/// <summary>A menu item holding a button: choosing the item clicks the button.</summary>
		protected static void ActivateMenuItemButton (object sender, EventArgs e)
		{
			((sender as MenuItem)?.Child as AxisButton)?.Click (true);
		}
	}
}
