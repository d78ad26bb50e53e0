/*
 * Drives the order board of the restaurant window: charging the selected order to a hotel stay,
 * building a discount transfer, wiring the partner, discount and VAT buttons, refreshing orders on
 * a timer, and keeping totals and button states in step with the selected order. The selected
 * group of ordersWidget is the shared state, and its CustomData carries the RestaurantOrder that
 * every handler reads. RefreshTick starts a background load guarded by ordersRefreshInFlight, and
 * AddOrders merges incoming orders into the board. UpdateTotals and UpdateButtonStates then
 * repaint labels and enablement. Whenever code sets btnTaxVAT.Toggled itself, it detaches
 * ToggleVatExempt first so the change does not come back as a user toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Business.Monitor;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Business.Sales;
using Warehouse.Business.Stores;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.TicketsMonitor;
using Warehouse.FrontOffice.Common.Features;
using Warehouse.OperationsPeldevioData.Monitor;

namespace Restaurant
{
	public partial class EntityPicker : MainWindowBase
	{
        /// <summary>
        /// Moves the selected order to a hotel stay the user picks, then empties and closes the
        /// order locally. The hotel charge must succeed before any local state changes.
        /// </summary>
        private void OnChargeToRoomClicked2(object w, EventArgs x)
        {
            // A true result from CheckRestriction ends the handler before anything is read.
            if (AccessRights.CheckRestriction(AccessRights.SalesTouchFinishOperation, true, false)) return;
            var current = ordersWidget.Current()?.CustomData as RestaurantOrder;
            if (current == null) return;

            // Unsaved edits are saved first so the charge works from the stored order; a failed
            // save aborts.
            if (current.IsDirty && !SaveOrder(current, true, true)) return;

            // Shows the error when no line has a positive ordered or served quantity. All() is
            // also true for an order with no details, so that case shows the same message.
            if (current.Details.All(a => a.Quantity <= 0d && a.QuantityServed <= 0d))
            {
                MessageError.ShowDialog(Translator.GetString("No products in Order."), ErrorSeverity.Medium);
                return;
            }

            List<StayInfo> stays;
            // A failure to fetch in-house stays is logged and becomes an empty list, so it ends in
            // the "No guests" message below.
            try { stays = HotelService.InHouse(); }
            catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.High); stays = new List<StayInfo>(); }

            if (stays.Count == 0)
            {
                MessageError.ShowDialog(Translator.GetString("No guests currently in hotel."), ErrorSeverity.Medium);
                return;
            }

            var content = new Box(Orientation.Vertical, 10);
            var lbl = new Label(Translator.GetString("Select the stay to charge this order to:")) { Xalign = 0 };
            lbl.AddCssClass("field-label");
            content.Append(lbl);
            var combo = new ComboBoxText { Hexpand = true, Name = "stayComboBox" };
            // Each entry's id is the stay Id as text; after the dialog closes, that id is parsed
            // back to find the StayInfo.
            foreach (var s in stays.OrderBy(s => s.RoomsText))
                combo.Append(s.Id.ToString(), s.RoomsText + " — " + s.GuestName);
            // The list is known to be non-empty here, so index 0 always preselects the first stay
            // by room text.
            combo.Active = 0;
            content.Append(AxisLayout.Field(combo, AxisSurface.Container));
            content.Append(new Label(string.Format(Translator.GetString("Amount: {0}"), Currency.ToString(current.Total))) { Xalign = 0 });

            // Width is the smaller of 560 and the screen width minus 40; for example, a 500-wide
            // screen gives 460.
            var dlg = new AxisWindow(content, "hotelChargeDialog", WindowType.Toplevel, false, Math.Min(ScreenInfo.Width - 40, 560));
            dlg.Heading = Translator.GetString("Charge to hotel room");
            dlg.OptionsButton.Label = Translator.GetString("OK");
            dlg.HideButton.Label = Translator.GetString("Cancel");
            if (dlg.Run() != AxisDialogResult.Apply) return;

            // If nothing is selected or the id does not parse, the handler returns without
            // charging.
            if (!long.TryParse(combo.ActiveId, out var stayId)) return;
            var selected = stays.FirstOrDefault(s => s.Id == stayId);
            if (selected == null) return;

            // Charge first: only on success zero the order details, so a failed
            // transfer never leaves an empty bill behind.
            try { HotelService.ChargeOrderToRoom(current, selected, BusinessDomain.LoggedUser.Id); }
            catch (Exception ex)
            {
                // An InvalidOperationException shows only its message; any other exception is also
                // passed on with the dialog.
                MessageError.ShowDialog(ex.Message, ErrorSeverity.Medium, ex is InvalidOperationException ? null : ex);
                return;
            }

            ApplicationLogEntry.AddNew(string.Format(Translator.GetString("Order on table {0} ({1}) charged to hotel, {2} - {3}"),
                current.Location, current.PartnerName, current.UserName, selected.RoomsText, selected.GuestName), "ChargeToHotel");

            // All sales present were just moved to the hotel bill: clear the details so the
            // order becomes an empty bill, keeping the ticket itself.
            foreach (var detail in current.Details) detail.Quantity = 0;
            // After the details are zeroed, the order is finalized, deleted at its location and
            // removed from the board. RemoveOrderGroup(null) acts on the group that is still
            // current, so it must run before the selection is refreshed.
            FinalizeOrder(current, false);
            DeleteOrder(current.LocationId);
            RestaurantSession.CurrentItem = null;
            ordersWidget.Hide();
            RemoveOrderGroup(null, true);
            OnOrdersSelectionChanged(ordersWidget.Current(), EventArgs.Empty);
        }
        
        /// <summary>
        /// Builds a location-movement document from location 1 to the configured discount location,
        /// mirroring the selected order's lines. The document is committed only if the user
        /// confirms.
        /// </summary>
        private void OnDiscountClicked(object w, EventArgs x)
        {
            if (ordersWidget.Current() == null)
                return;
            var current = (RestaurantOrder)ordersWidget.Current().CustomData;

            var nRestaurantOrder = new DiscountReasonDialog();
            nRestaurantOrder.Populate(current);
            nRestaurantOrder.Date = BusinessDomain.Now.Date;
            nRestaurantOrder.TimeStamp = BusinessDomain.Now;
            nRestaurantOrder.OperationType = OperationType.InvLocMov;
            nRestaurantOrder.LocationId = 1;
            nRestaurantOrder.TargetLocation = Location.Cache.GetById(stItems.DiscountLocationId)?.Name;
            nRestaurantOrder.TargetLocationId = stItems.DiscountLocationId;
            nRestaurantOrder.Note = string.Empty;
            // The -1 Id is set together with the other header fields before any details are added.
            nRestaurantOrder.Id = -1;

            // Each order line becomes a detail priced from its picked item at PriceGroup.Alpha,
            // carrying the order's quantity and the document timestamp.
            foreach (var detail in current.Details)
			{
                var item = detail.PickedItem;
                var nDetail = nRestaurantOrder.AddNewDetail();
                nDetail.ItemName = item.Name;
                nDetail.ItemEvaluate(item, PriceGroup.Alpha, false);
                nDetail.Quantity = detail.Quantity;
                nDetail.TimeStamp = nRestaurantOrder.TimeStamp;
            }

            // Any response other than Ok leaves the built document uncommitted.
            if (new MessageOkCancel(Translator.GetString("You are going to lock this table from the App"),
                string.Empty, Translator.GetString("Lock Table"), StringTable.GetString104()).Run() != ResponseType.Ok)
                return;

            nRestaurantOrder.Commit();
        }
        
        private void OnOrderActionClicked(object w, EventArgs x)
        {
            ExecuteOrderAction(w, x);
        }
        
		/// <summary>
		/// Builds the left pane holding the partner, discount and VAT controls. Each button is also
		/// added to the buttons list.
		/// </summary>
		private AxisGroup BuildButtonGroup ()
		{
            btnPartner = new AxisButton (RestaurantSession.LoadImage ("axis-partner-add", 24, 24), Translator.GetString ("Change Client"));
            btnPartner.GtkLabel.MaxWidthChars = 10;
            btnPartner.Clicked += new EventHandler(ChangeOrderPartner);
            btnPartner.Sensitive = AccessRights.HasRestriction(AccessRights.ChangePartner);
            buttons.Add(btnPartner);

            var btnAddPartner = new AxisButton(RestaurantSession.LoadImage("axis-partner-add", 24, 24), Translator.GetString("Add Client"));
            // The size is 300 by 64 scaled by the retina factor; for example, a scale of 2 gives
            // 600 by 128.
            btnAddPartner.SetSizeRequest((int)(300 * PresentationDomain.ScreenRetinaScale), (int)(64 * PresentationDomain.ScreenRetinaScale));
            btnAddPartner.TooltipText = Translator.GetString("Add Client");
            btnAddPartner.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(Translator.GetString("Add Client"), PangoStyle.TextSize.Large).ToString();
            btnAddPartner.GtkLabel.Xalign = 0.05f;
            btnAddPartner.GtkLabel.Yalign = 0.5f;
            buttons.Add(btnAddPartner);
            // The Add Client button sits inside a one-item drop-down menu on the partner button.
            // Activating that item calls OnGuestDeskRefresh.
            Menu Callmenu = new Menu();
            MenuItem Calloptions = new MenuItem();
            Calloptions.SetSizeRequest((int)(300 * PresentationDomain.ScreenRetinaScale), (int)(64 * PresentationDomain.ScreenRetinaScale));
            Calloptions.Child = btnAddPartner;
            Calloptions.Activated += new EventHandler(OnGuestDeskRefresh);
            Callmenu.Append(Calloptions);
            btnPartner.DropDownMenu = Callmenu;

            btnDiscount = new AxisButton();
            btnDiscount.Clicked += new EventHandler(ApplyOrderDiscount);
            buttons.Add(btnDiscount);
            lblDiscountValue = new Label(Currency.ToString(0.0, PriceType.None));
            lblAmount = new Label (Translator.GetString ("Total:") + " ");
            lblAmount.Markup = (string)new PangoStyle { Bold = true, Text = lblAmount.Text, Color = RestaurantSession.GetLabelColor() };
            lblTotal = new Label (Translator.GetString ("TOTAL") + " ");
            CssHelper.SetFontCss(lblDiscountValue, ExtraFonts.FromString("xx-large, bold"));
            CssHelper.SetFontCss(lblAmount, ExtraFonts.FromString("x-large, underline"));
            CssHelper.SetFontCss(lblTotal, ExtraFonts.FromString("xx-large, bold"));

            btnTaxVAT = new AxisToggleButton(FormHelper.LoadImage("axis-card-pay", 16, 16));
            buttons.Add(btnTaxVAT);

            var paneLeft = CreatePartnerGroup(btnPartner, btnDiscount, btnTaxVAT, lblDiscountValue, lblAmount, lblTotal, strTaxVAT);
            // ToggleVatExempt is attached only after CreatePartnerGroup has received the button.
            btnTaxVAT.ToggledChanged += ToggleVatExempt;

            AxisSurfaces.Set(paneLeft, AxisSurface.SubElement);
            // The VAT ink colour is applied only when the default theme is AxisThemeAxisWeb.
            if (AxisTheme.DefaultTheme is AxisThemeAxisWeb tt)
            {
                AxisSurfaces.SetInk(btnTaxVAT, tt.Palette.TicketVat);
            }

            return paneLeft;
        }
        
        private uint GetRefreshInterval()
        {
            // Settings 0 to 3 give 5000 × (setting + 1): 0 gives 5000 and 3 gives 20000. Above 3
            // the step becomes 30000 × (setting − 3): 4 gives 30000 and 5 gives 60000.
            return (uint)((restaurantProfile.LocationsStatusRefresh > 3) ? (30000 * (restaurantProfile.LocationsStatusRefresh - 3)) : (5000 * (restaurantProfile.LocationsStatusRefresh + 1)));
        }

        /// <summary>
        /// Returns false once refreshHandler is gone; otherwise it returns the keepRuning flag.
        /// </summary>
        private bool RefreshTick()
        {
            if (refreshHandler == null)
                return false;
            // Skips this tick while a load is still running. The load path must clear
            // ordersRefreshInFlight, or every later tick skips too.
            if (ordersRefreshInFlight)
                return keepRuning;
            // While the board is paused or the reservations or split view is active, only totals
            // are redrawn. Errors from that redraw are swallowed so the tick still completes.
            if (!isRunning || stReservationsWidget.IsActive || stSplitWidget.IsActive)
            {
                try { UpdateTotals(); }
                catch { }
                return keepRuning;
            }
            ordersRefreshInFlight = true;
            DataHelper.FireAndForget(ScheduleFreshOrdersLoad);
            return keepRuning;
        }
        
        /// <summary>
        /// Merges loaded orders into the board, but only while it is running and neither the
        /// reservations nor the split view is active. Totals are redrawn in every case. Exceptions
        /// are logged rather than thrown.
        /// </summary>
        private void AddOrders(List<RestaurantOrder> orders)
        {
            try
            {
                if (isRunning && !stReservationsWidget.IsActive && !stSplitWidget.IsActive)
                {
                    RestaurantOrder current = null;

                    // The current group is read before the loop, so a selection made inside the
                    // loop is based on the board as it was before the merge.
                    var currentWidget = ordersWidget.Current();
                    var loc2Refresh = new List<long>();

                    // Empty orders are removed before merging, so they are not matched against
                    // incoming orders.
                    StOrders.RemoveEmptyOrders();

                    if (currentWidget != null)
                    {
                        current = currentWidget.CustomData as RestaurantOrder;
                    }
                    var priceRules = RestaurantSession.PriceRulesOnOrder.PriceRules;
                    
                    foreach (var order in orders)
                    {
                        var loc = Location.Cache.GetById(order.LocationId);

                        // With the ApplyPriceRulesFromAndroid setting on, the session's price
                        // rules are applied to each incoming order before it is merged or shown.
                        if (BusinessDomain.AppConfiguration.ApplyPriceRulesFromAndroid)
                            ApplyPriceRules2(order, priceRules);

                        if (RestaurantOrderPanel.IsLocationShown(loc.Id))
                        {
                            // An order already on the board is merged into its existing group.
                            // Otherwise a new group is appended.
                            if (RestaurantOrderPanel.ContainsOrder(order))
                            {
                                stOrders.MergeIntoExistingOrder(order);
                            }
                            else
                            {
                                var newWidget = stOrders.CreateOrderGroup(loc, order, false);
                                ordersWidget.Append(newWidget, false);
                                // The first new group becomes the selection only when nothing was
                                // selected. Later new groups just trigger a Hide/ShowAll of the
                                // board.
                                if (current == null)
                                {
                                    current = order;
                                    ordersWidget.SelectGroup(newWidget, false);
                                    newWidget.ShowAll();
                                    OnOrdersSelectionChanged(currentWidget, EventArgs.Empty);
                                }
                                else
                                {
                                    this.ordersWidget.Hide();
                                    this.ordersWidget.ShowAll();
                                }
                            }
                        }
                        else
                        {
                            loc2Refresh.Add(loc.Id);
                        }
                    }
                    
                    // The order widget is refreshed only when an order was already selected or got
                    // selected in the loop.
                    if (current != null)
                    {
                        RefreshOrderWidget(true);
                    }
                }
                UpdateTotals();
            }
            catch (Exception exception)
            {
                ErrorHandling.LogException(exception, ErrorSeverity.Medium);
            }
        }
        
		/// <summary>
		/// Shows how far the undiscounted line sum exceeds the document total. The double.MinValue
		/// default means "compute the line sum here".
		/// </summary>
		private void UpdateDiscountLabel(RestaurantOrder current, double discount = double.MinValue)
		{
            // The document total and the item sum below both follow BaseDiscountOnPricePlusVAT:
            // with VAT when it is set, without otherwise.
            double docDiscount = current.BaseDiscountOnPricePlusVAT ? current.TotalPlusVAT : current.Total;
            // Any value passed other than the sentinel is used as the line sum. Without it, each
            // line contributes PriceVAT × Quantity + ExtraItemsPriceVAT when VAT is included, or
            // NetTotalFullDiscount otherwise.
            double items = (Math.Abs(discount - Double.MinValue) > 0.000001) ? discount : current.Details.Sum(x => current.BaseDiscountOnPricePlusVAT ? x.PriceVAT * x.Quantity + x.ExtraItemsPriceVAT : x.NetTotalFullDiscount);
            // The difference is floored at zero: lines of 120 against a total of 100 show 20,
            // while a total above the lines shows 0.
            lblDiscountValue.Text = Currency.ToString(Math.Max(0.0d,items - docDiscount), PriceType.None);
            lblDiscountValue.Markup = RestaurantSession.CreatePangoStyle(lblDiscountValue.Text, PangoStyle.TextSize.Large);
        }
        
		/// <summary>
		/// Redraws the net, VAT and total labels and the customer screen for the selected order.
		/// When no expanded order is selected, every amount shows zero at the configured precision.
		/// </summary>
		public void UpdateTotals()
		{
            string tax = Currency.ToString(0.0, RestaurantSession.AppConfig.CurrencyPrecision), net = tax, tot = tax;

			var current = ordersWidget.Current();
            btnTaxVAT.Enabled = current!=null && !stReservationsWidget.IsActive;

			(current as OrderCard)?.QueueRefresh();

            var currentOrder = current?.CustomData as RestaurantOrder;
            
            // The customer screen mirrors the order only when its group is expanded and
            // reservations are inactive; otherwise it is cleared.
            if (currentOrder!=null && current.Expanded && !stReservationsWidget.IsActive)
            {
                CustomerScreen.ShowOperation(currentOrder, (current as OrderCard)?.Title??current.Label);
            }
            else
            {
                CustomerScreen.Clear();
            }
			
			if(current?.CustomData != null && current.Expanded)
			{
				var order = current.CustomData as RestaurantOrder;
                UpdateDiscountLabel(order);
				// A toggled VAT button means VAT applies, so Toggled equal to IsVATExempt means
				// the two disagree. The button is corrected with the handler detached, so the
				// exemption is not toggled back.
				if(order!=null && btnTaxVAT.Toggled == order.IsVATExempt && !stReservationsWidget.IsActive)
				{
					btnTaxVAT.ToggledChanged -= ToggleVatExempt;
					btnTaxVAT.Toggled = !order.IsVATExempt;
					btnTaxVAT.ToggledChanged += ToggleVatExempt;
				}
				if(order!=null)
                {
                    // Net is TotalPlusVAT minus VAT: 120 with 20 VAT shows net 100, VAT 20 and
                    // total 120.
                    net = Currency.ToString(order.TotalPlusVAT - order.VAT, RestaurantSession.AppConfig.CurrencyPrecision);
                    tax = Currency.ToString(order.VAT, RestaurantSession.AppConfig.CurrencyPrecision);
                    tot = Currency.ToString(order.TotalPlusVAT, RestaurantSession.AppConfig.CurrencyPrecision);
                }
			}

            // Each label's text is set first, and its markup is then built from that same text.
            lblAmount.Text = Translator.GetString("Total:") + " " + net + " ";
            lblAmount.Markup = (string)new PangoStyle { Bold = true, Text = lblAmount.Text, Color = RestaurantSession.GetLabelColor() };
            btnTaxVAT.GtkLabel.Text = Translator.GetString(strTaxVAT) + " " + tax + " ";
            btnTaxVAT.GtkLabel.Markup = (string)new PangoStyle { Bold = true, Text = btnTaxVAT.GtkLabel.Text, Color = RestaurantSession.GetLabelColor() };
            lblTotal.Text = Translator.GetString("TOTAL") + " " + tot + " ";
            lblTotal.Markup = (string)new PangoStyle { Bold = true, Text = lblTotal.Text, Color = RestaurantSession.GetLabelColor() };
        }
        
        /// <summary>
        /// Sets button enablement from access rights and from the order passed in, or from the
        /// selected order when none is passed.
        /// </summary>
        public void UpdateButtonStates(RestaurantOrder current = null)
        {
            if (current == null)
            {
                if(ordersWidget.Current()!=null)
                    current = ordersWidget.Current().CustomData as RestaurantOrder;
            }
            if (current == null)
            {
                btnNewOrder.Enabled = AccessRights.HasRestriction(AccessRights.NewOperation);
                btnPartner.Enabled = false;
                // With no order, Finish is enabled only when bills print before payment. Otherwise
                // Finish stays disabled, and in its drop-down only the AdvancedPayment and
                // AccountRoom payment items remain usable.
                btnFinishOperation.Enabled = restaurantProfile.PrintBillBeforePayment;
                if (!restaurantProfile.PrintBillBeforePayment)
                {
                    if (btnFinishOperation.DropDownMenu != null)
                    {
                        foreach (var cw in btnFinishOperation.DropDownMenu.Children)
                        {
                            var cItem = cw as MenuItem;
                            var cchild = cItem.Child as AxisButton;
                            if (cchild != null && cchild.CustomData != null && cchild.CustomData.GetType() == typeof(BasePaymentType))
                            {
                                var cenable = (BasePaymentType)cchild.CustomData == BasePaymentType.AdvancedPayment ||
                                              (BasePaymentType)cchild.CustomData == BasePaymentType.AccountRoom;
                                cItem.Sensitive = cchild.Enabled  = cenable;
                            }
                               
                        }
                    }
                }
            }
            else
            {
                // The reservations or split view blocks most actions. Split, merge and open bottle
                // also require an order with no unsaved changes.
                var isBlocked = stReservationsWidget.IsActive || stSplitWidget.IsActive;
                btnSaveOrder.Enabled = !stSplitWidget.IsActive && AccessRights.HasRestriction(AccessRights.SaveOperation);
                // Cancel is allowed when the cancel restriction check passes or the order has no
                // saved details, and never while splitting.
                btnCancelOrder.Enabled = (!AccessRights.CheckRestriction(AccessRights.CancelOperation, false, false) || !RestaurantOrderPanel.HasSavedDetails(current)) &&
                                         !stSplitWidget.IsActive;
                btnSplitOrder.Enabled = !isBlocked && !current.IsDirty && AccessRights.HasRestriction(AccessRights.SplitOperation);
                btnMergeMoveOrder.Enabled = !isBlocked && !current.IsDirty && AccessRights.HasRestriction(AccessRights.MergeOperation);
                btnOpenBottle.Enabled = !isBlocked && !current.IsDirty && AccessRights.HasRestriction(AccessRights.OpenBottleOperation);
                btnPartner.Enabled = !isBlocked && AccessRights.HasRestriction(AccessRights.ChangePartner);
                btnPrintReceipt.Enabled = !isBlocked && AccessRights.HasRestriction(AccessRights.PrintReceipt);
                btnNewOrder.Enabled = !isBlocked && AccessRights.HasRestriction(AccessRights.NewOperation);
                btnFinishOperation.Enabled = !isBlocked && AccessRights.HasRestriction(AccessRights.SalesTouchFinishOperation);
                // The VAT button works only for orders that actually carry VAT. Its toggle state
                // then mirrors that enablement, set with the handler detached so ToggleVatExempt
                // does not run.
                btnTaxVAT.Enabled = !isBlocked && !Number.IsZero(current.VAT);

                btnTaxVAT.ToggledChanged -= ToggleVatExempt;
                btnTaxVAT.Toggled = btnTaxVAT.Enabled;
                btnTaxVAT.ToggledChanged += ToggleVatExempt;

                btnTaxVAT.DrawBackground = !btnTaxVAT.Toggled;
                btnTaxVAT.SetSizeRequest(-1, (int)(30 * PresentationDomain.ScreenRetinaScale));
                
                if (!restaurantProfile.PrintBillBeforePayment)
                {
                    if (btnFinishOperation.DropDownMenu != null)
                    {
                        foreach (var cw in btnFinishOperation.DropDownMenu.Children)
                        {
                            var cItem = cw as MenuItem;
                            if (cItem!=null)
                            {
                                var cchild = cItem.Child as AxisButton;
                                if (cchild != null && cchild.CustomData != null)
                                {
                                    // AdvancedPayment items follow the AddAdvancedPayment right;
                                    // every other payment item follows the finish-operation right.
                                    if (cchild.CustomData.GetType() == typeof(BasePaymentType) &&
                                        (BasePaymentType)cchild.CustomData == BasePaymentType.AdvancedPayment)
                                        cItem.Sensitive = cchild.Enabled = AccessRights.HasRestriction(AccessRights.AddAdvancedPayment);
                                    else
                                        cItem.Sensitive = cchild.Enabled = AccessRights.HasRestriction(AccessRights.SalesTouchFinishOperation);
                                }
                            }
                        }
                    }
                }
            }
            
            if (btnReservations != null)
                btnReservations.Enabled = !stReservationsWidget.IsActive;
            
            btnSaveOrder.Hide();
            btnSaveOrder.ShowAll();
        }

        /// <summary>
        /// OrderCard groups repaint themselves. Any other group gets a "Cooking.." prefix on its
        /// label and is hidden and re-shown.
        /// </summary>
        public void MarkCurrentOrder()
        {
            var group = ordersWidget.Current();
            if (group == null) return;

            if (group is OrderCard rGroup)
            {
                rGroup.QueueRefresh();
                return;
            }

            group.Markup = RestaurantSession.CreatePangoStyle("Cooking.." + group.Label, PangoStyle.TextSize.Large);
            ordersWidget.Current().Hide();
            ordersWidget.Current().Show();
        }

        /// <summary>
        /// Resets a group's markup to its plain label, dropping a "Cooking.." prefix set by
        /// MarkCurrentOrder. With no argument, it works on the current group.
        /// </summary>
        public void MarkGroup(AxisGroup current = null)
        {
            if (current == null)
            {
                current = ordersWidget.Current();
            }

            if (current is OrderCard rGroup)
            {
                rGroup.QueueRefresh();
                return;
            }

            current.Markup = RestaurantSession.CreatePangoStyle(current.Label, PangoStyle.TextSize.Large);
            current.Hide();
            current.Show();
        }

        public void RemoveOrderGroup(AxisGroup current = null, bool changeproperty = true)
        {
            long num = 0;
            if (current == null)
                current = ordersWidget.Current();
            // Finds the group's index by matching CustomData references. If no child matches, num
            // ends equal to the child count.
            for (; num < ordersWidget.Children.Length; ++num)
            {
                if (current.CustomData == ordersWidget.Children[num].CustomData)
                    break;
            }
            this.ordersWidget.Hide();
            this.ordersWidget.RemoveWOGroup((int)num);
            this.ordersWidget.ShowAll();
            // With changeproperty false, the selection handler is not called after removal.
            if (!changeproperty)
                return;
            this.OnOrdersSelectionChanged(this.ordersWidget.Current(), EventArgs.Empty);
        }
	}
}
