using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
	/// <summary>
	/// The handlers the page's pieces wire and that were defined nowhere: adding items (tap, long press, scan),
	/// choosing the table, the order panel's steps, the timers that reload the orders and the guests' requests,
	/// the menu items that stand for their buttons, the bill, the drawer and the payment links.
	/// </summary>
	public partial class EntityPicker
	{
		/// <summary>The price typed for the next item; below 0 the item's own price.</summary>
		public static double Price { get; set; } = -1;

		/// <summary>The other half of the orders loaded in the background: the page and the orders read.</summary>
		private sealed partial class FreshOrdersState
		{
			internal EntityPicker Owner;
			internal List<RestaurantOrder> fresh;
		}

		#region Items

		/// <summary>An item tapped, found by code or scanned: it goes to the table's order (the table is asked for first).</summary>
		private void AddScannedItem (object sender, EventArgs e)
		{
			Item item = sender as Item ?? RestaurantSession.CurrentItem;
			if (item == null)
				return;
			RestaurantSession.CurrentItem = item;
			if (RestaurantSession.CurrentLocation == null) {
				// Choosing the table adds the item (SelectOrderGroup).
				stLocations.RefreshLocations (null, true, true);
				return;
			}
			RestaurantSession.CurrentPartner ??= RestaurantSession.RestaurantDefaultPartner;
			stOrders.SelectOrderGroup (RestaurantSession.CurrentPartner.Id, false);
			ResetEntryState ();
			UpdateTotals ();
			UpdateButtonStates (ordersWidget.Current ()?.CustomData as RestaurantOrder);
		}

		/// <summary>A long press on an item: its line's dialog (quantity, modifiers, note) first, then it is added so.</summary>
		private void AddItemWithDialog (object sender, EventArgs e)
		{
			Item item = sender as Item;
			if (item == null)
				return;
			RestaurantSession.CurrentItem = item;
			// The dialog of a new line (its quantity keypad open), not the one of a line to edit
			OrderItemDialog dialog = new OrderItemDialog (ItemsGroup.Cache.GetById (item.GroupId), item.Name);
			if (dialog.ShowDialog () != AxisDialogResult.Ok) {
				RestaurantSession.CurrentItem = null;
				return;
			}
			Quantity = dialog.SelectedQuantity;
			Note = dialog.SelectedModifiers;
			if (!string.IsNullOrEmpty (dialog.Note))
				Note += StringTable.GetString219 () + dialog.Note;
			Note = Note.Substring (0, Math.Min (Note.Length, 255));
			dialog.CloseWindow ();
			AddScannedItem (item, e);
		}

		/// <summary>A long press on a group: the modifiers kept for its items.</summary>
		private void OpenGroupEditor (object sender, EventArgs e)
		{
			ItemsGroup group = sender as ItemsGroup ?? (sender as AxisButton)?.CustomData as ItemsGroup;
			if (group == null || group.Id == 1)
				return;
			ModifierEditor editor = new ModifierEditor (group, null, true, group.Name);
			AxisWindow window = new AxisWindow (editor.Container, "modifierEditor", WindowType.Toplevel, false, 600, 400) { Heading = group.Name };
			window.Run (true);
		}

		/// <summary>A customer card typed or scanned: the partner of the orders taken from now.</summary>
		private void OnPartnerChosen (object sender, EventArgs e)
		{
			if (sender is not Partner partner)
				return;
			RestaurantSession.CurrentPartner = partner;
			UpdateTotals ();
		}

		/// <summary>A scanned code: the item of that code goes to the order, a customer card sets the partner.</summary>
		private void OnBarcodeScanned (object sender, BarcodeScannedArgs args)
		{
			if (!isRunning || string.IsNullOrWhiteSpace (args?.Barcode))
				return;
			Item item = Item.GetByBarCode (args.Barcode) ?? Item.GetByCode (args.Barcode);
			if (item != null) {
				AddScannedItem (item, EventArgs.Empty);
				return;
			}
			Partner partner = Partner.GetByCard (args.Barcode);
			if (partner != null)
				OnPartnerChosen (partner, EventArgs.Empty);
		}

		/// <summary>The search panel's shift button: the cashier's shift.</summary>
		private void ShiftLocationClicked (object sender, EventArgs e)
		{
			OnShiftClick (sender, e);
		}

		/// <summary>The entry state of the next item back to its defaults: one, no note, its own price, no combo.</summary>
		private void ResetEntryState ()
		{
			Note = string.Empty;
			Quantity = -1;
			Price = -1;
			Combo = null;
		}

		#endregion

		#region Tables and orders

		/// <summary>
		/// A table chosen in the location picker (sender: the table and the reservation of it): its order is shown,
		/// and an item picked before the table goes to it.
		/// </summary>
		private void SelectOrderGroup (object sender, EventArgs e)
		{
			if (stSplitWidget.IsActive)
				return; // the split dialog's target table, not the page's
			object [] data = sender as object [];
			Location location = data?.Length > 0 ? data [0] as Location : sender as Location;
			if (location == null)
				return;
			RestaurantSession.CurrentLocation = location;
			AxisGroup group = ordersWidget.Children.FirstOrDefault (g => g.CustomData is RestaurantOrder order && order.LocationId == location.Id);
			if (group != null) {
				ordersWidget.SelectGroup (group, false);
				OnOrdersSelectionChanged (group, EventArgs.Empty);
			}
			if (RestaurantSession.CurrentItem != null && !stReservationsWidget.IsActive)
				AddScannedItem (RestaurantSession.CurrentItem, e);
			else
				UpdateButtonStates (group?.CustomData as RestaurantOrder);
		}

		/// <summary>The order list's current group changed (a card tapped).</summary>
		private void ReloadOrdersForGroup (object selected)
		{
			OnOrdersSelectionChanged (selected, EventArgs.Empty);
		}

		/// <summary>Another card's order left unsaved (saved once the user turns to another card); the current card's waits for Save.</summary>
		private bool HasUnsavedOrder (AxisGroup group)
		{
			return group != ordersWidget.Current () && group?.CustomData is RestaurantOrder order && order.IsDirty;
		}

		/// <summary>Whether the current order can be saved now (no split under way, an order chosen).</summary>
		private bool CanProceed ()
		{
			return !stSplitWidget.IsActive && ordersWidget.Current ()?.CustomData is RestaurantOrder;
		}

		/// <summary>A line's − or + on the board: one less or more of it.</summary>
		private void StOrdersDetailStepRequested (object sender, int step)
		{
			WOQuantityClicked (sender, step);
		}

		/// <summary>The totals and buttons again, once the event that changed a line is over (an idle callback).</summary>
		private bool RecalculateTotals ()
		{
			RefreshOrderWidget (false);
			UpdateTotals ();
			UpdateButtonStates (ordersWidget.Current ()?.CustomData as RestaurantOrder);
			return false;
		}

		/// <summary>A combo line (or one of its components): how many of the combo, its components follow.</summary>
		private void EditComboOrderDetail (RestaurantOrder order, RestaurantOrderDetail detail)
		{
			RestaurantOrderDetail parent = detail.IsComboChild ? detail.ComboParent as RestaurantOrderDetail ?? detail : detail;
			Label label = new Label (Number.ToString (parent.UnitQuantity)) { Xalign = 1, Yalign = 0.5f };
			AxisNumPad pad = new AxisNumPad (parent.UnitQuantity, label, false, false, true);
			AxisWindow window = new AxisWindow (pad, StringTable.GetString179 (), WindowType.Toplevel, false, 300, -1) { Heading = parent.ItemName };
			if (window.Run (true) != AxisDialogResult.Ok)
				return;
			double quantity = pad.GetNumber ();
			if (quantity <= 0)
				ModifyDetailQuantity (order, parent, 0, true);
			else
				ModifyDetailQuantity (order, parent, quantity);
			MarkCurrentOrder ();
		}

		/// <summary>
		/// After the table's order was paid or cancelled: its guests' requests are closed and the cards' pills follow. Its card
		/// stays the current one, which the caller then takes off the board (rebuilt here, the board made another card current).
		/// </summary>
		private void RefreshLocationOrders (long locationId)
		{
			guestDesk?.CloseTable (locationId);
			stOrders.RefreshAllRows ();
		}

		/// <summary>Deletes the open order of the table (its lines leave the board and the kitchen).</summary>
		private void DeleteOrder (long locationId)
		{
			foreach (RestaurantOrder order in RestaurantOrder.Get (locationId).ToList ()) {
				order.LoadDetails ();
				order.ClearDetails (true);
				order.CommitChanges (false, false);
			}
			guestDesk?.CloseTable (locationId);
		}

		/// <summary>The reservations' chooser closed: no line stays chosen.</summary>
		private void OnOrderSelectionCleared (object sender, EventArgs e)
		{
			stOrders.ChooseRow (null);
			OnOrdersSelectionChanged (ordersWidget.Current (), EventArgs.Empty);
		}

		/// <summary>Only the rules whose conditions all read well are applied when an order changes hands.</summary>
		private static bool AllConditionsValid (PriceRule rule)
		{
			return rule.Enabled && rule.Conditions.All (c => !c.Error);
		}

		#endregion

		#region Timers

		/// <summary>Every 5 seconds: the guests' requests again, while the page runs.</summary>
		private bool GuestDeskIdleTick ()
		{
			if (isRunning)
				guestDesk.Refresh ();
			return keepRuning;
		}

		/// <summary>Every 30 seconds: the open orders again in the background (what the waiters' phones sent too).</summary>
		private bool OrdersIdleTick ()
		{
			if (isRunning && !ordersRefreshInFlight && !stReservationsWidget.IsActive && !stSplitWidget.IsActive) {
				ordersRefreshInFlight = true;
				DataHelper.FireAndForget (ScheduleFreshOrdersLoad);
			}
			return keepRuning;
		}

		/// <summary>Reads the open orders the user sees (off the main loop), then adds them to the board on the main loop.</summary>
		private void ScheduleFreshOrdersLoad ()
		{
			FreshOrdersState state = new FreshOrdersState { Owner = this };
			try {
				state.fresh = RestaurantSession.ListOrdersForUser ().Where (o => RestaurantOrderPanel.IsLocationShown (o.LocationId)).ToList ();
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
			}
			GLib.Idle.Add (state.Complete);
		}

		#endregion

		#region Buttons and menu items

		/// <summary>The finish button: the current order is paid in the button's payment type.</summary>
		private void CloseOperation (object sender, EventArgs e)
		{
			HandleFinishOrder (sender, e);
		}

		// Menu items hold the buttons they stand for: choosing one clicks its button.
		private void OnOpenCashDrawerClicked (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnTransferOrderClicked (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnChargeToRoomClicked (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnReservationsClicked (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnReloadOrdersClicked (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnCancelOrderClicked2 (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnSplitOrderClicked2 (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnMergeMoveOrderClicked2 (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);
		private void OnOpenBottleClicked (object sender, EventArgs e) => ActivateMenuItemButton (sender, e);

		/// <summary>The partner button's menu: the order's waiter changed (as the button changes its partner).</summary>
		private void OnGuestDeskRefresh (object sender, EventArgs e)
		{
			ChangeOrderUser (sender, e);
		}

		private void btnOpenCashDrawer_Clicked (object sender, EventArgs e)
		{
			OnOpenCashDrawerClick (sender, e);
		}

		/// <summary>Reload: the pending changes saved, the orders read again.</summary>
		private void BtnReloadOrderesClicked (object sender, EventArgs e)
		{
			miServe_Click (sender, e);
		}

		/// <summary>The bill of the current order (saved first when changed) to the customer's printer, its lines and total.</summary>
		private void BtnPrintReceiptClicked (object sender, EventArgs e)
		{
			if (AccessRights.IsDenied (AccessRights.PrintReceipt, true, false))
				return;
			if (ordersWidget.Current ()?.CustomData is not RestaurantOrder order || order.Details.Count == 0)
				return;
			if (!ConfirmBeforePrinting ())
				return;
			if (order.IsDirty && !SaveOrder (order, true, true))
				return;
			try {
				BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
					CustomerOrderSale = order.CreateSale (false),
					RestaurantOrder = order,
					CustomerOrderTitle = Translator.GetString ("CUSTOMER BILL"),
					Action = FinalizeAction.Customer
				});
			} catch (HardwareErrorException ex) {
				BusinessDomain.DeviceManager.HandleHardwareError (ex, MessageButtons.OK);
			}
			ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Bill of {0} printed"), order.Location));
		}

		/// <summary>A payment manager's print button: the order's payment link, then its bill with the link.</summary>
		private void ExecuteOrderAction (object sender, EventArgs e)
		{
			EPaymentManager manager = (sender as AxisButton)?.Data.Values.OfType<EPaymentManager> ().FirstOrDefault ();
			if (manager == null || ordersWidget.Current ()?.CustomData is not RestaurantOrder order || order.Details.Count == 0)
				return;
			if (order.IsDirty && !SaveOrder (order, true, true))
				return;
			Sale sale = order.CreateSale (false);
			Dictionary<string, object> data = new Dictionary<string, object> {
				["RestaurantOrder"] = order, ["order"] = order, ["Sale"] = sale, ["sale"] = sale
			};
			bool made;
			try {
				made = manager.GeneratePaymentLink (data).GetAwaiter ().GetResult ();
			} catch (Exception ex) {
				ErrorHandling.LogException (ex);
				MessageError.ShowDialog (ex.Message, ErrorSeverity.Warning, ex);
				return;
			}
			if (made)
				BtnPrintReceiptClicked (sender, e);
		}

		#endregion
	}
}
