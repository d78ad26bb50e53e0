/*
 * Runs the order-line side of the restaurant picker window. It reacts to selecting an order group
 * by syncing the session partner and location and preloading item prices. It edits, re-quantifies
 * or removes order lines through dialogs, a numpad or plus/minus taps, and ModifyDetailQuantity
 * reapplies price rules and logs each change. Guest and online orders are fed in by setting the
 * session item and location and the Quantity, Note, Price and Combo entry fields, then calling
 * stOrders.SelectOrderGroup once per line. The isRunning flag and the RestaurantSession current
 * partner, location and item are shared by all these handlers, and the file also handles logout,
 * serve and help.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gtk;



using Localization;

using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Business.Restaurant.Guest;
using static Warehouse.Component.PangoStyle;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

using AxisWidgets = Warehouse.AxisWidgets;
using Entities = Warehouse.Business.Entities;

namespace Restaurant
{
	public partial class EntityPicker : MainWindowBase
	{
        /// <summary>
        /// The sender is the selected order group widget. A null sender means the selection was
        /// cleared, so the session location is reset and totals and buttons are updated with no
        /// order before returning.
        /// </summary>
        private void OnOrdersSelectionChanged(object w, EventArgs e)
        {
            if (w == null)
            {
                RestaurantSession.CurrentLocation = null;

                UpdateTotals();

                UpdateButtonStates(null);

                return;
            }

            // A sender that is not an AxisGroup skips the order-specific part and only gets the
            // widget refresh at the end.
            AxisGroup g = w as AxisGroup;

            Partner p = RestaurantSession.CurrentPartner;

            if (g != null)
            {
                RestaurantOrder ord = g.CustomData as RestaurantOrder;

                // The session partner follows the order's partner, except while the reservations
                // widget is active.
                if (ord != null && p.Id != ord.PartnerId && !stReservationsWidget.IsActive)
                {
                    RestaurantSession.CurrentPartner = Partner.Cache.GetById(ord.PartnerId);
                }

                if (ord != null)
                {
                    // Prices are preloaded only for orders without unsaved changes. Distinct item
                    // ids are collected first; for example, lines with item ids 5, 7 and 5 give
                    // [5, 7].
                    if (!ord.IsDirty)
                    {
                        List<long> used = new();
                        foreach (RestaurantOrderDetail detail in ord.Details.OrderBy(d => d.ItemName))
                        {
                            if (!used.Contains(detail.ItemId))
                            {
                                used.Add(detail.ItemId);
                            }
                        }
                        if (used.Count > 0)
                        {
                            var items = Item.Cache.GetByIds(used.ToArray());
                            stItems.PreloadItemPrices(items.ToList(), false);
                        }
                    }

                    // The location has to be set before FinalizeSelectedOrder, UpdateTotals and
                    // UpdateButtonStates run for this order.
                    RestaurantSession.CurrentLocation = Location.Cache.GetById(ord.LocationId);

                    FinalizeSelectedOrder();

                    UpdateTotals();

                    UpdateButtonStates(ord);
                }
            }


            // Hiding and then calling ShowAll redisplays every child row before the widget is
            // refreshed.
            ordersWidget.Hide();
            ordersWidget.ShowAll();

            RefreshOrderWidget(true);

            openFiscalParameter = StringTable.GetString159();
        }

        /// <summary>
        /// isRunning stays false while the tap is handled, and the finally block restores it even
        /// if the logic throws.
        /// </summary>
        private void OnOrdersSelectionGuarded(object w, EventArgs e)
        {
            isRunning = false;
            try
            {
                WOItemClickedLogic(w);
            }
            finally
            {
                isRunning = true;
            }
        }

        /// <summary>
        /// Handles a tap on an order line. A saved line needs EditSavedOrder authorization. Lines
        /// with a DetailId only preload prices, and a clean order returns early. Combo lines go to
        /// the combo editor, LotId 2 lines get a numpad, and every other line gets OrderItemDialog.
        /// </summary>
        private void WOItemClickedLogic(object w)
        {
            {
                OrderDetailRow widget = w as OrderDetailRow;
                if (widget != null)
                {
                    RestaurantOrderDetail detail = widget.CustomData as RestaurantOrderDetail;

                    RestaurantOrder selectedOrder = ordersWidget.Current().CustomData as RestaurantOrder;

                    bool okLogin = true;

                    // The admin login id is cleared on every tap, before any authorization is
                    // asked for.
                    AccessRights.AdminLoginUserId = 0;
                    if (!detail.IsDirty)
                    {
                        okLogin = AccessRights.Authorize(AccessRights.EditSavedOrder, true, true);
                        if (!okLogin)
                        {
                            return;
                        }
                    }

                    // A line that already has a DetailId preloads the prices of all the order's
                    // items and returns without opening an editor, which also skips the refresh at
                    // the end of the method.
                    if (detail != null && detail.DetailId > 0 && okLogin)
                    {
                        List<long> used = new();
                        if(selectedOrder == null)
                        {
                            return;
                        }
                        foreach (RestaurantOrderDetail currentDetail in selectedOrder.Details.OrderBy(d => d.ItemName))
                        {
                            if (!used.Contains(currentDetail.ItemId))
                            {
                                used.Add(currentDetail.ItemId);
                            }
                        }
                        var items = Item.Cache.GetByIds(used.ToArray());
                        stItems.PreloadItemPrices(items.ToList(), false);
                        return;
                    }

                    // An order with no unsaved changes ends the tap here, with isRunning set back
                    // to true.
                    if (selectedOrder != null && !selectedOrder.IsDirty && okLogin)
                    {
                        isRunning = true;
                        return;
                    }

                    if (detail != null && selectedOrder != null)
                    {
                        // Combo children and combo parents are edited only through
                        // EditComboOrderDetail, so their quantities stay consistent.
                        if (detail.IsComboChild || ComboService.HasChildren(selectedOrder.Details, detail))
                        {
                            EditComboOrderDetail(selectedOrder, detail);
                            return;
                        }
                    }

                    #region Editare cantitate LIBERA
                    if (detail != null && detail.LotId == 2)
                    {
                        Label lbl = new Label(Number.ToString(detail.UnitQuantity));
                        lbl.Xalign = 1;
                        lbl.Yalign = 0.5f;

                        // The cap is MaximumAllowedQuantity when it is nonzero, otherwise
                        // WarningMaximumQuantity. For example, allowed 0 and warning 50 give 50,
                        // while allowed 20 gives 20.
                        AxisWidgets.AxisNumPad pad = new AxisWidgets.AxisNumPad(detail.UnitQuantity, lbl, false, false, true) { MaxQuantity = RestaurantSession.AppConfig.MaximumAllowedQuantity.Equals(0) ? (RestaurantSession.AppConfig.WarningMaximumQuantity) : (RestaurantSession.AppConfig.MaximumAllowedQuantity) };

                        VBox v = new VBox(false, 2);
                        v.PackStart(pad, true, true, 0);

                        AxisWindow window = new AxisWindow(v, StringTable.GetString179(), WindowType.Toplevel, false, 300, -1) { Heading = Translator.GetString(StringTable.GetString179()) };
                        window.OptionsButton.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(Translator.GetString(StringTable.GetString186()), TextSize.Large);
                        window.HideButton.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(Translator.GetString(StringTable.GetString187()), TextSize.Large);
                        // Only Ok applies the number; any other result leaves the line untouched.
                        bool result = window.Run(true) == AxisDialogResult.Ok;

                        if (!result)
                        {
                            return;
                        }
                        // In this branch the quantity is written directly, with no availability
                        // check and no price-rule pass, and then the order is marked changed.
                        detail.UnitQuantity = pad.GetNumber();
                        MarkCurrentOrder();
                        UpdateDiscountLabel(selectedOrder, double.MinValue);

                    }
                    #endregion Editare cantitate LIBERA
                    else if (detail != null)
                    {
                        RestaurantSession.CurrentItem = detail.PickedItem;
                        RestaurantSession.CurrentLocation = Location.Cache.GetById(detail.LocationId);

                        string[] sep = { StringTable.GetString65() };

                        // The discount and price are captured before the dialog so that afterwards
                        // any change can be detected within a 1E-6 tolerance.
                        double detailDiscount = detail.Discount;
                        double detailPriceOut = detail.PriceOut;

                        // Note is split on '|' into modifiers, price group and change note.
                        // "m|g|c" gives all three, while a note with no '|' yields only modifiers
                        // and keeps the default price group.
                        string[] noteComposition = detail.Note.Split('|');

                        string _modifiers = noteComposition[0];
                        string _priceGroup = StringTable.GetString159();

                        if (noteComposition.Length > 1)
                        {
                            _priceGroup = noteComposition[1];
                        }
                        if (noteComposition.Length > 2)
                        {
                            detail.ChangeNote = noteComposition[2];
                        }
                        // RemoveEmptyEntries drops blank pieces, so consecutive separators produce
                        // no empty modifier.
                        List<string> modifiers = new List<string>(_modifiers.Split(sep, StringSplitOptions.RemoveEmptyEntries));

                        OrderItemDialog f = new OrderItemDialog(detail.UnitQuantity, modifiers, _priceGroup, ItemsGroup.Cache.GetById(detail.ItemGroupId), detail, detail.PromotionForDetailHashCode == 0, RestaurantSession.CurrentItem.Name);

                        if (f.ShowDialog() != AxisDialogResult.Ok)
                        {
                            isRunning = true;
                            return;
                        }

                        // A price edited in the dialog becomes the new original price and is
                        // flagged as manual.
                        if (Math.Abs(detailPriceOut - f.detail.PriceOut) > 1E-6)
                        {
                            detail.OriginalPriceOutEvaluate(f.detail.OriginalPrice);
                            detail.ManualSalePrice = true;
                        }

                        if (f.SelectedPriceGroup >= 0)
                        {
                            // For example, a group price of 12 with UnitRatio 2 gives 6. If that
                            // differs from the prior price, it replaces it and is flagged manual.
                            double price = (RestaurantSession.CurrentItem.GetPriceGroupPrice((PriceGroup)f.SelectedPriceGroup) / detail.UnitRatio);

                            if (Math.Abs(detailPriceOut - price) > 1E-6)
                            {
                                detail.OriginalPriceOutEvaluate(price);
                                detail.ManualSalePrice = true;
                            }
                        }
                        if (Math.Abs(detailDiscount - f.detail.Discount) > 1E-6)
                        {
                            detail.DiscountEvaluate(f.detail.Discount);
                            detail.ManualDiscount = true;
                        }

                        // The window's Quantity and Note fields collect the dialog output, and
                        // Note is built as modifiers, then the note, then the log.
                        Quantity = f.SelectedQuantity;
                        Note = f.SelectedModifiers;
                        if (!string.IsNullOrEmpty(f.Note))
                        {
                            Note += StringTable.GetString219() + f.Note;
                        }

                        if (!string.IsNullOrEmpty(f.NoteLog))
                        {
                            // When the note is empty, an extra separator is added so the log still
                            // gets two separators before it, just as it does when a note is
                            // present.
                            if (string.IsNullOrEmpty(f.Note))
                            {
                                Note += StringTable.GetString219();
                            }
                            Note += StringTable.GetString219() + f.NoteLog;
                        }

                        // The composed note is cut to at most 255 characters.
                        Note = Note.Substring(0, Math.Min(Note.Length, 255));

                        // The widget is refreshed here only for a line that already had unsaved
                        // changes before IsDirty is recomputed below.
                        if (detail.IsDirty)
                        {
                            RefreshOrderWidget(true);
                        }

                        // The dirty state is recomputed by comparing the new values with the
                        // pre-dialog snapshot. The modifier flag is tracked separately.
                        detail.IsDirty = Math.Abs(detailDiscount - detail.Discount) > 1E-6 || Math.Abs(detail.UnitQuantity - Quantity) > 1E-6 || detail.Note != Note || Math.Abs(detailPriceOut - detail.PriceOut) > 1E-6;
                        detail.IsDirtyModifier = !f.SelectedModifiers.Equals(_modifiers);

                        // The edit stops if nothing changed, or if the quantity grows and the
                        // extra amount is not available. Going from 2 to 5 checks availability for
                        // 3. Because && binds tighter than ||, the check runs only on increases.
                        if (!detail.IsDirty || detail.UnitQuantity < Quantity && !stItems.CheckItemAvailability(RestaurantSession.CurrentItem, Quantity - detail.UnitQuantity, true))
                        {
                            isRunning = true;
                            return;
                        }

                        // The old quantity tells the price rules whether the quantity changed.
                        double originalQty = detail.UnitQuantity;
                        detail.UnitQuantity = Quantity;
                        detail.Note = Note;
                        detail.ChangeNote = f.NoteLog;

                        // Price rules map from the current partner's price group to the price
                        // group of the location keyed by DiscountFromLocation.
                        PriceGroup source = RestaurantSession.CurrentPartner.PriceGroup;
                        PriceGroup destination = Location.Cache.GetById(restaurantProfile.DiscountFromLocation.Key).PriceGroup;
                        RestaurantSession.PriceRulesOnOrder.ApplyDetailPriceRules(selectedOrder, detail, Math.Abs(originalQty - detail.UnitQuantity) > 1E-6, source, destination);

                        MarkCurrentOrder();
                        UpdateDiscountLabel(selectedOrder, double.MinValue);

                        // The entry fields are reset so that a later pick does not inherit this
                        // edit's values.
                        Note = string.Empty;
                        Quantity = -1;
                        Price = -1;

                        f.CloseWindow();
                    }
                }
            }
            // This tail runs after a completed numpad or dialog edit, or when the sender is not a
            // row. It refreshes the widget and totals and sets isRunning to true.
            RefreshOrderWidget(false);
            UpdateTotals();
            ordersWidget.Hide();
            ordersWidget.Show();
            isRunning = true;
        }

        /// <summary>
        /// value is added to the line's quantity, for example +1 or -1. Lines already sent are
        /// ignored.
        /// </summary>
        private void WOQuantityClicked(object w, int value)
        {
            OrderDetailRow widget = w as OrderDetailRow;
            RestaurantOrderDetail detail;
            RestaurantOrder o;
            if (widget != null)
            {
                detail = widget.Detail;
                if (detail != null && !OrderDetailRow.IsSent(detail))
                {
                    o = ordersWidget.Current()?.CustomData as RestaurantOrder;
                    if (o != null)
                    {
                        double amount = detail.UnitQuantity + value;
                        // A result of zero or less removes the line. For example, quantity 1 with
                        // value -1 gives 0, and the line is deleted.
                        if (amount <= 0 || Number.IsZero(amount))
                        {
                            OnRemoveDetailRequested(w, EventArgs.Empty);
                            return;
                        }
                        double maxAmount = RestaurantSession.AppConfig.MaximumAllowedQuantity.Equals(0) ? (RestaurantSession.AppConfig.WarningMaximumQuantity) : (RestaurantSession.AppConfig.MaximumAllowedQuantity);
                        // The cap, chosen as in the numpad, is enforced only when increasing, and
                        // only when it is positive.
                        if (value > 0 && maxAmount > 0 && amount > maxAmount)
                            return;
                        // Under a demo licence, an increase past 3 is refused with a warning.
                        if (value > 0 && RestaurantSession.LicenseConsumer.Status == LicenseConsumerStatus.Demo && amount > 3)
                        {
                            MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString221()), DataHelper.ProductName), ErrorSeverity.Warning);
                            return;
                        }

                        Item item = detail.PickedItem;
                        // The availability check is given the full new amount, not the increment.
                        if (value > 0 && item != null && !stItems.CheckItemAvailability(item, amount, true))
                            return;
                        ModifyDetailQuantity(o, detail, amount);

                    }
                }
            }
        }

        /// <summary>
        /// Removes an unsent line. A chosen row that matches the detail is unselected first, and
        /// the removal goes through ModifyDetailQuantity with quantity 0.
        /// </summary>
        private void OnRemoveDetailRequested(object w, EventArgs e)
        {
            OrderDetailRow widget = w as OrderDetailRow;
            RestaurantOrderDetail detail;
            RestaurantOrder o;
            if (widget != null)
            {
                detail = widget.Detail;
                if (detail != null && !OrderDetailRow.IsSent(detail))
                {
                    o = ordersWidget.Current()?.CustomData as RestaurantOrder;
                    if (o != null)
                    {
                        if (stOrders.IsChosenDetail(detail))
                            stOrders.ChooseRow(null);
                        ModifyDetailQuantity(o, detail, 0, true);
                    }
                }
            }
        }

        /// <summary>
        /// Sets a line's quantity, reapplies price rules and optionally removes the line. Combo
        /// parents delegate the quantity change to ComboService and mark every child dirty. Each
        /// call writes an application log entry with the old and new quantity and schedules
        /// RecalculateTotals on the GLib idle loop.
        /// </summary>
        private void ModifyDetailQuantity(RestaurantOrder order, RestaurantOrderDetail detail, double newQuantity, bool remove = false)
        {
            double oldQuantity = detail.UnitQuantity;

            bool hasChildren = ComboService.HasChildren(order.Details, detail);
            if (hasChildren)
            {
                ComboService.SetParentQuantity(order, detail, newQuantity);
                foreach (RestaurantOrderDetail child in ComboService.Children(order.Details, detail))
                {
                    child.IsDirty = true;
                }
            }
            else
            {
                detail.UnitQuantity = newQuantity;
            }

            detail.IsDirty = true;

            PriceGroup source = RestaurantSession.CurrentPartner.PriceGroup;
            PriceGroup destination = Location.Cache.GetById(restaurantProfile.DiscountFromLocation.Key).PriceGroup;
            // Price rules are applied before any removal, so they still see the line in the order.
            RestaurantSession.PriceRulesOnOrder.ApplyDetailPriceRules(order, detail, Math.Abs(oldQuantity - newQuantity) > 1E-6, source, destination);

            // Stergere
            if (remove)
            {
                // The index is taken before removal. A non-combo line that is not in the list
                // (index -1) is left alone.
                int index = order.Details.IndexOf(detail);
                if (hasChildren)
                {
                    ComboService.Remove(order, detail);
                }
                else if (index >= 0)
                {
                    order.RemoveDetail(index);
                }

                // After a removal, an order that has saved details and only picked lines left is
                // marked clean again.
                if (RestaurantOrderPanel.HasSavedDetails(order))
                {
                    if (order.Details.All(d => d.IsPicked))
                    {
                        order.IsDirty = false;
                    }
                }
            }

            string mesaj = Translator.GetString(StringTable.GetString420());
            Entities.ApplicationLogEntry.AddNewAsync(String.Format(mesaj, detail.ItemName, Entities.Quantity.ToString(oldQuantity), Entities.Quantity.ToString(newQuantity), order.Location, order.PartnerName, order.UserName));

            // Totals are recalculated on idle, after the current event finishes.
            GLib.Idle.Add(RecalculateTotals);
        }

        /// <summary>
        /// Ignores non-positive ids or a missing guest desk. Otherwise it shows the table later on
        /// the GLib idle loop.
        /// </summary>
        private void WoSelectTable(long tableId)
        {
            if (tableId <= 0 || guestDesk == null)
            {
                return;
            }

            GLib.Idle.Add(() => guestDesk.ShowTableFromExternal(tableId));
        }

        /// <summary>
        /// Adds a guest's order lines to a table and returns the names of lines that could not be
        /// added. A null payload returns an empty list, while an unknown table returns every line
        /// name.
        /// </summary>
        public List<string> ApplyGuestOrder(long tableId, GuestOrderPayload payload)
        {
            List<string> unvailable = new List<string>();
            Location table = Location.Cache.GetById(tableId);
            if (table == null || payload == null)
            {
                return (payload == null ? null : payload.Lines.Select(l => l.ItemName).ToList()) ?? unvailable;
            }

            // The target is the first order in the panel at this table that is not picked. Its
            // partner is reused, and if none is found the default restaurant partner is used.
            RestaurantOrder openOrder = ordersWidget.Children
                .Select(w => w.CustomData as RestaurantOrder)
                .FirstOrDefault(o => o != null && o.LocationId == tableId && !o.IsPicked);

            Partner guestPartner = openOrder != null ? Partner.Cache.GetById(openOrder.PartnerId) : null;
            if (guestPartner == null)
            {
                guestPartner = RestaurantSession.RestaurantDefaultPartner;
            }
            RestaurantSession.CurrentPartner = guestPartner;

            // Items missing from the cache are reported by name and skipped.
            foreach (GuestOrderLine line in payload.Lines)
            {
                Item item = Item.Cache.GetById(line.ItemId);
                if (item == null)
                {
                    unvailable.Add(line.ItemName);
                    continue;
                }

                RestaurantSession.CurrentLocation = table;
                RestaurantSession.CurrentItem = item;
                Quantity = line.Quantity;
                Note = RestaurantNote.Compose(line.Modifiers, line.Note);
                Price = -1;
                // Au Combo.
                Combo = line.ComboOptions.Count > 0 || ComboDefinition.Cache.IsCombo(item.Id) ? ComboSelection.FromOptionIds(item.Id, line.ComboOptions) : null;
                // Called once per line, after the session location and item and the entry fields
                // have been set for that line.
                stOrders.SelectOrderGroup(guestPartner.Id, false);
            }

            // The guests' order is dispatched: the table's order is saved and its new lines go to the kitchen.
            if (ordersWidget.Current()?.CustomData is RestaurantOrder guestOrder && guestOrder.IsDirty)
                SaveOrder(guestOrder, true, true);

            // Entry state and the current item are cleared so that a later manual pick starts
            // fresh.
            ResetEntryState();

            RestaurantSession.CurrentItem = null;
            UpdateTotals();
            UpdateButtonStates(null);

            return unvailable;
        }

        /// <summary>
        /// Adds an online order's lines at a location and returns the names of items that could not
        /// be found. Empty-input handling matches ApplyGuestOrder. The invoice partner is used, or
        /// the default partner when it is null.
        /// </summary>
        public List<string> ApplyOnlineOrder(long locationId, OnlineOrderPayload payload, Partner invoiceToPartner)
        {
            List<string> unavailable = new List<string>();
            Location location = Location.Cache.GetById(locationId);
            if (location == null || payload == null)
            {
                return (payload == null ? null : payload.Lines.Select(l => l.ItemName).ToList()) ?? unavailable;
            }

            Partner partner = invoiceToPartner;
            if (partner == null)
            {
                partner = RestaurantSession.RestaurantDefaultPartner;
            }

            RestaurantSession.CurrentPartner = partner;

            var lines = payload.Lines.Select(l => (Item: Item.Cache.GetById(l.ItemId), l.UnitPrice, l.Quantity, l.ItemName)).ToList();

            // A positive delivery price is appended as an extra line with quantity 1 at that
            // price.
            if (payload.DeliveryPrice > 0)
            {
                lines.Add((OnlineCustomers.DeliveryItem(), payload.DeliveryPrice, 1d, Translator.GetString(StringTable.GetString139())));
            }

            string detaliiExpediere = payload.DeliveryText();
            if (!string.IsNullOrWhiteSpace(payload.Note))
            {
                detaliiExpediere += StringTable.GetString66() + payload.Note.Trim();
            }

            // The delivery text and note go only on the first line actually added. Skipped lines
            // continue before the flag is cleared.
            bool isFirstLine = true;

            foreach (var x in lines)
            {
                if (x.Item == null)
                {
                    unavailable.Add(x.ItemName);
                    continue;
                }

                RestaurantSession.CurrentLocation = location;
                // The item is looked up again from the cache, falling back to the tuple's item,
                // such as the delivery item.
                RestaurantSession.CurrentItem = Item.Cache.GetById(x.Item.Id) ?? x.Item;
                Quantity = x.Quantity;
                Note = isFirstLine ? detaliiExpediere : string.Empty;
                // Unlike guest orders, each line carries the payload's unit price instead of -1.
                Price = x.UnitPrice;
                Combo = null;
                stOrders.SelectOrderGroup(partner.Id, false);
                isFirstLine = false;
            }

            ResetEntryState();

            RestaurantSession.CurrentItem = null;
            UpdateTotals();
            UpdateButtonStates(null);

            return unavailable;
        }

        protected override void OnLogoutRequested(object sender, EventArgs e)
        {
            // With open orders, logout goes ahead only on an explicit Yes; No and Cancel both
            // stay.
            if (stOrders.HasOrders())
            {
                MessageResponseType mrt = Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString421()),
                            Translator.GetString(StringTable.GetString422()), StringTable.GetString159(),
                            StringTable.GetString104(), MessageButtons.YesNoCancel);

                if (mrt != MessageResponseType.Yes)
                {
                    return;
                }
            }

            isRunning = false;

            // Blocks, repeating FastLogin until it returns true, while isRunning is false.
            do
            {
            }
            while (!PresentationDomain.FastLogin());

            // The previous user's location and partner are cleared before serving resumes.
            RestaurantSession.CurrentLocation = null;
            RestaurantSession.CurrentPartner = null;

            isRunning = true;

            // Exceptions from serving are logged, so the restriction and status bar refreshes
            // still run.
            try
            {
                miServe_Click(sender, e);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex);
            }
            PresentationDomain.RefreshMainFormRestrictions();
            PresentationDomain.RefreshMainFormStatusBar();
        }

        private void OpenEditReservations(object sender, EventArgs e)
        {
            // The reservation chooser opens only with the Reservations right. Hiding it runs
            // OnOrderSelectionCleared.
            if (!AccessRights.Authorize(AccessRights.Reservations, true, false))
            {
                return;
            }

            chooseEditReservationsWindow = new ReservationChooser();
            chooseEditReservationsWindow.DialogControl.Hidden += OnOrderSelectionCleared;
            chooseEditReservationsWindow.Run();
        }

        /// <summary>
        /// Collects garbage, selects this computer's printers, saves through the save button,
        /// reloads orders, then re-clicks the current group so its lines are shown again.
        /// Exceptions are logged rather than raised.
        /// </summary>
        private void miServe_Click(object sender, EventArgs e)
        {
            try
            {
                GC.Collect();
                RestaurantSession.SelectPrintersForThisComputer();
                btnSaveOrder.Click(true);
                stOrders.RefreshOrders();
                if (ordersWidget != null)
                {
                    AppState.WbpRestaurant.OrdersWidget.WOGroupClicked(ordersWidget.Current(), EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex);
            }
        }

        #region Help Button

        protected override void OnHelpRequested(object sender, EventArgs e)
		{
			// Opens the help that HelpFile points to for this window.
			FormHelper.ShowWindowHelp(HelpFile);
		}

        #endregion Help Button
    }
}
