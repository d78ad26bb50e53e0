/*
 * Handles order-level actions in the restaurant picker window: moving an open order to another
 * partner or user, saving, cancelling, splitting, merging and opening bottles, plus selection and
 * visibility checks. The partner and user changes first look for an existing order at the same
 * location that already has the new partner or user. If one exists and the operator confirms, the
 * items are transferred into it; otherwise the current order is rewritten and saved. Most handlers
 * read the selected order from ordersWidget.Current().CustomData and check that the button is
 * enabled and that access rights allow the action. isRunning is cleared while an order is rebuilt
 * or transferred and set again before each later return.
 */
using Gtk;
using System;
using System.Linq;
using System.Collections.Generic;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Localization;

namespace Restaurant
{

    public partial class EntityPicker : MainWindowBase
    {
        #region Class Methods

        /// <summary>
        /// Rebuilds the order under a new partner and re-prices every copied line. A dirty order is
        /// saved first, so the lookup and the copy below start from the stored state.
        /// </summary>
        private void ChangeOrderPartner(RestaurantOrder order, Partner partner)
        {
            if (order.IsDirty)
            {
                btnSaveOrder.Click(true);
            }
            // Looks for orders at the same location and for the same user that already have the
            // new partner. A count above zero takes the merge path and uses the first match.
            LazyListModel<RestaurantOrder> lazyListModel = RestaurantOrder.Get(order.LocationId, partner.Id, order.UserId);
            // Read after the possible save above and passed to SaveOrder, so the final save knows
            // whether the order still had unsaved changes.
            bool isDirtyPrevious = order.IsDirty;
            if (lazyListModel.Count > 0)
            {
                string title = Translator.GetString(StringTable.GetString389());
                // Declining the question leaves the order unchanged.
                if (Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString385()), title, StringTable.GetString159(), StringTable.GetString104(), MessageButtons.YesNo) != ResponseType.Yes) 
                {
                    return;
                }
                isRunning = false;
                RestaurantOrder restaurantOrder = lazyListModel[0];
                // Only element 0 is needed, so the model is disposed before the transfer runs.
                lazyListModel.Dispose();
                this.TransferOrderItems(order, restaurantOrder);
                isRunning = true;
                return;
            }
            // The order-level price rules are taken here and later filtered by AllConditionsValid
            // for each copied line.
            IEnumerable<PriceRule> priceRulesOnOrder = RestaurantSession.PriceRulesOnOrder.PriceRules;
            lazyListModel.Dispose();
            isRunning = false;
            // The new order takes its header from the old one through Populate; its details are
            // rebuilt one by one in the loop.
            RestaurantOrder restaurantOrder2 = new RestaurantOrder();
            restaurantOrder2.Populate(order);
            PriceGroup currentPriceGroup = RestaurantSession.CurrentPartner.PriceGroup;
            PriceGroup destinationPriceGroup = Location.Cache.GetById(restaurantProfile.DiscountFromLocation.Key).PriceGroup;
            RestaurantSession.CurrentPartner = partner;
            // Details that price rules added to the old order are removed before copying.
            PriceRule.RemoveAddedDetails(order);
            foreach (RestaurantOrderDetail details in order.Details)
            {
                // Bonus-item lines are not copied.
                if (details.AppliedPriceRules != PriceRule.AppliedActions.BonusItem)
                {
                    OperationDetail operationDetail = restaurantOrder2.AddNewDetail();
                    operationDetail.LocationId = (int)restaurantOrder2.LocationId;
                    operationDetail.ItemId = details.ItemId;
                    operationDetail.ItemName = details.ItemName;
                    operationDetail.ItemGroupId = details.ItemGroupId;
                    operationDetail.Note = details.Note;
                    operationDetail.TimeStamp = details.TimeStamp;
                    ((RestaurantOrderDetail)operationDetail).IsPicked = details.IsPicked;
                    operationDetail.Quantity = details.Quantity;
                    operationDetail.Lot = details.Lot;
                    operationDetail.LotId = details.LotId;
                    operationDetail.PriceOut = details.PriceOut;
                    operationDetail.Discount = details.Discount;
                    operationDetail.OriginalDiscount = details.OriginalDiscount;
                    operationDetail.ManualDiscount = details.ManualDiscount;
                    operationDetail.AppliedPriceRules = details.AppliedPriceRules;
                    operationDetail.PromotionForDetailHashCode = details.PromotionForDetailHashCode;
                    // The SpecialGift flag is cleared from the copied rule flags, so a copied line
                    // never carries it.
                    operationDetail.AppliedPriceRules &= ~PriceRule.AppliedActions.SpecialGift;
                    operationDetail.VatGroup = details.VatGroup;
                    operationDetail.SetVATExempt(details.IsVATExempt);
                    operationDetail.PriceIn = details.PriceIn;
                    operationDetail.PriceOut = details.OriginalPriceOut;
                    operationDetail.OriginalPriceOut = details.OriginalPriceOut;
                    operationDetail.VATEvaluate();
                    // Order matters: VAT is evaluated, then rules, then the old discount is
                    // reapplied, and only then are total and price out recomputed from those
                    // values.
                    operationDetail.ApplyPriceRules<RestaurantOrderDetail>(priceRulesOnOrder.Where(AllConditionsValid), restaurantOrder2, currentPriceGroup, destinationPriceGroup);
                    operationDetail.DiscountEvaluate(details.Discount);
                    operationDetail.TotalEvaluate();
                    operationDetail.PriceOutEvaluate();
                }
            }
            // The log message records the old location, partner and user together with the new
            // partner's name.
            ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString390()), order.Location, order.PartnerName, order.UserName, partner.Name));
            // The old order's details are loaded, cleared and committed, leaving the stored old
            // order without lines.
            order.LoadDetails();
            order.ClearDetails(false);
            order.Commit();
            // Only the local variable now points at the new order; the caller's reference is
            // unchanged.
            order = restaurantOrder2;
            // The first group is read while PartnerId still holds the value Populate copied,
            // before the new partner's fields are set below. UpdatePrices then moves prices from
            // that group to the new partner's group.
            PriceGroup priceGroup = Warehouse.Business.Operations.Operation.GetPriceGroup(order.PartnerId, order.LocationId);
            PriceGroup priceGroup2 = Warehouse.Business.Operations.Operation.GetPriceGroup(partner.Id, order.LocationId);
            order.PartnerId = partner.Id;
            order.PartnerCode = partner.Code;
            order.PartnerName = partner.Name;
            order.PartnerName2 = partner.Name2;
            order.UpdatePrices(priceGroup, priceGroup2);
            RestaurantSession.PriceRulesOnOrder.ApplyRulesToOperation(order);
            // The current order tab now holds the new order. Its label joins location, formatted
            // time, partner name and user name with separator strings.
            ordersWidget.Current().CustomData = order;
            ordersWidget.Current().Label = $"{order.Location}{StringTable.GetString217()}{BusinessDomain.GetFormattedTime(order.TimeStamp)}{StringTable.GetString218()}{order.PartnerName}{StringTable.GetString218()}{order.UserName}";
            // If the save fails, isRunning is restored and none of the refresh steps below run.
            if (!SaveOrder(order, false, isDirtyPrevious))
            {
                isRunning = true;
                return;
            }
            UpdateButtonStates(order);
            this.RefreshOrderWidget(true);
            UpdateTotals();
            UpdateDiscountLabel(order, double.MinValue);
            isRunning = true;
            this.ResetToDefaultTable();
        }

        /// <summary>
        /// Reassigns the order to another user. Unlike the partner change, it always clicks save,
        /// whether or not the order is dirty.
        /// </summary>
        private void ChangeOrderUser(RestaurantOrder order, Warehouse.Business.Entities.User user)
        {
            btnSaveOrder.Click(true);
            // Same lookup as for a partner change, but keyed on the new user and the current
            // partner.
            LazyListModel<RestaurantOrder> lazyListModel = RestaurantOrder.Get(order.LocationId, order.PartnerId, user.Id);
            bool isDirtyPrevious = order.IsDirty;
            if (lazyListModel.Count > 0)
            {
                string title = Translator.GetString(StringTable.GetString389());
                if (Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString385()), title, StringTable.GetString159(), StringTable.GetString104(), MessageButtons.YesNo) != ResponseType.Yes)
                {
                    return;
                }
                isRunning = false;
                RestaurantOrder restaurantOrder = lazyListModel[0];
                lazyListModel.Dispose();
                this.TransferOrderItems(order, restaurantOrder);
                isRunning = true;
                return;
            }
            lazyListModel.Dispose();
            isRunning = false;
            // The existing order is edited in place. LoggedUserId is also set to the new user, and
            // the change is committed before rules are reapplied and the order is saved again.
            order.UserId = user.Id;
            order.UserName = user.Name;
            order.UserName2 = user.Name2;
            order.LoggedUserId = user.Id;
            order.Commit();
            RestaurantSession.PriceRulesOnOrder.ApplyRulesToOperation(order);
            ordersWidget.Current().CustomData = order;
            ordersWidget.Current().Label = $"{order.Location}{StringTable.GetString217()}{BusinessDomain.GetFormattedTime(order.TimeStamp)}{StringTable.GetString218()}{order.PartnerName}{StringTable.GetString218()}{order.UserName}";
            if (!SaveOrder(order, false, isDirtyPrevious))
            {
                isRunning = true;
                return;
            }
            UpdateButtonStates(order);
            this.RefreshOrderWidget(true);
            UpdateTotals();
            UpdateDiscountLabel(order, double.MinValue);
            isRunning = true;
            this.ResetToDefaultTable();
        }



        /// <summary>
        /// Returns true only when the selected group holds a RestaurantOrder whose location is the
        /// session's current location; an empty selection or other data returns false.
        /// </summary>
        private bool IsCurrentLocationOrderSelected()
        {
            AxisGroup axisGroup = ordersWidget.Current();
            if (axisGroup?.CustomData == null)
            {
                return false;
            }
            RestaurantOrder restaurantOrder = axisGroup.CustomData as RestaurantOrder;
            return restaurantOrder != null && restaurantOrder.LocationId == RestaurantSession.CurrentLocation.Id;
        }

        /// <summary>
        /// An order is visible when it is at the current location and either the user may see other
        /// users' operations or the order belongs to the logged user.
        /// </summary>
        private static bool IsOrderVisibleToUser(RestaurantOrder order)
        {
            bool flag = AccessRights.IsGranted(AccessRights.SeeOperationsFromAnotherUsers)
                ? true
                : (order.UserId == BusinessDomain.LoggedUser.Id);
            return order.LocationId == RestaurantSession.CurrentLocation.Id && flag;
        }



        /// <summary>
        /// Removing the handler before the base call and adding it after keeps OnBarcodeScanned
        /// attached exactly once, however often this runs.
        /// </summary>
        protected override void RefreshBarcodeSubscription(object sender, EventArgs e)
        {
            PresentationDomain.BarcodeRecognized -= OnBarcodeScanned;
            base.RefreshBarcodeSubscription(sender, e);
            PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
        }

        protected override void OnSaleCompleted()
        {
            // With no selected order, GetValueOrDefault passes location id 0 to the refresh.
            this.RefreshLocationOrders(((ordersWidget.Current()?.CustomData as RestaurantOrder)?.LocationId).GetValueOrDefault());
            RestaurantSession.PriceRulesOnSale.ApplyOnOperationSaved(saleOperation);
            ApplicationLogEntry.AddNewDetailedMessage(string.Format(Translator.GetString(StringTable.GetString391()), saleOperation.Location, saleOperation.PartnerName, saleOperation.UserName));
            base.OnSaleCompleted();
        }

        /// <summary>
        /// When the NewOperation right is not denied, clears the current item, resets the partner
        /// to the default restaurant partner and reloads the location picker.
        /// </summary>
        private void OnNewOperationClicked(object sender, EventArgs e)
        {
            if (!AccessRights.IsDenied(AccessRights.NewOperation, true, false))
            {
                RestaurantSession.CurrentItem = null;
                RestaurantSession.CurrentPartner = RestaurantSession.RestaurantDefaultPartner;
                stLocations.RefreshLocations(null, true, true);
                openFiscalParameter = StringTable.GetString159();
            }
        }

        /// <summary>
        /// Saves the selected order. A clean order only triggers a return to the default table,
        /// without a save or a confirmation.
        /// </summary>
        private void OnSaveOrderClicked(object sender, EventArgs e)
        {
            if (!CanProceed())
            {
                return;
            }

            RestaurantOrder restaurantOrder;
            AxisGroup axisGroup = ordersWidget.Current();

            if (axisGroup?.CustomData == null)
            {
                return;
            }

            restaurantOrder = axisGroup.CustomData as RestaurantOrder;

            if (restaurantOrder != null && !restaurantOrder.IsDirty)
            {
                ResetToDefaultTable();
                return;
            }

            if (!ConfirmBeforeSaving())
            {
                return;
            }

            // While the reservations widget is active, the order is passed to it as PreOrder
            // instead of being saved here. The property is cleared before it is assigned, and the
            // group is hidden and shown again after the marks are cleared.
            if (AppState.ReservationsWidget.IsActive)
            {
                AppState.ReservationsWidget.PreOrder = null;
                AppState.ReservationsWidget.PreOrder = restaurantOrder;
                AppState.ReservationsWidget.ShowWindow(false);
                MarkGroup(null);
                ClearUnchangedWidgets();
                axisGroup.Hide();
                axisGroup.Show();
                return;
            }

            // The widget reset and refresh below run only after a successful save.
            if (!SaveOrder(restaurantOrder, true, true))
            {
                return;
            }

            stOrders.ChooseRow(null);
            UpdateButtonStates(restaurantOrder);
            this.RefreshOrderWidget(true);

            // An order left without lines after saving is removed from the orders widget.
            if (restaurantOrder?.Details.Count == 0)
            {
                ordersWidget.Hide();
                RemoveOrderGroup(null, true);
            }

            // Depending on the profile, a successful save either logs the user out or returns to
            // the default table.
            if (restaurantProfile.AutoLogout)
            {
                this.OnLogoutRequested(this, EventArgs.Empty);
            }
            else
            {
                ResetToDefaultTable();
            }
        }

        /// <summary>
        /// Cancels the selected order. An order with no lines is removed without asking; any other
        /// order needs confirmation and is then finalized.
        /// </summary>
        private void OnCancelOrderClicked(object sender, EventArgs e)
        {
            if (!btnCancelOrder.Enabled || AccessRights.IsDenied(AccessRights.CancelOperation, true, false))
            {
                return;
            }
            RestaurantOrder restaurantOrder = ordersWidget.Current().CustomData as RestaurantOrder;
            if (restaurantOrder == null)
            {
                return;
            }
            if (restaurantOrder.Details.Count == 0)
            {
                ordersWidget.Hide();
                RemoveOrderGroup(null, true);
            }
            else if (Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString392()), Translator.GetString(StringTable.GetString393()), StringTable.GetString159(), StringTable.GetString104(), MessageButtons.YesNo) == ResponseType.Yes)
            {
                foreach (RestaurantOrderDetail item in restaurantOrder.Details)
                {
                    // Lines are zeroed rather than removed, so FinalizeOrder receives every line
                    // with quantity 0.
                    item.Quantity = 0.0;
                }
                ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString394()), restaurantOrder.Location, restaurantOrder.PartnerName, restaurantOrder.UserName), StringTable.GetString366());
                FinalizeOrder(restaurantOrder, true);
                RefreshLocationOrders(restaurantOrder.LocationId);
                RestaurantSession.CurrentItem = null;
                // If reservations are active, the pending pre-order is cleared and the
                // reservations window is shown again.
                if (stReservationsWidget.IsActive)
                {
                    stReservationsWidget.PreOrder = null;
                    stReservationsWidget.Window.ShowAll();
                }
                ordersWidget.Hide();
                RemoveOrderGroup(null, true);
                // The selection handler is run for whatever group is current after the removal, so
                // dependent controls follow the new selection.
                OnOrdersSelectionChanged(ordersWidget.Current(), EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs BottleOpening on every registered extender, but only when an order is selected, the
        /// button is enabled and the OpenBottleOperation right is not denied.
        /// </summary>
        private void OnOpenBottleClicked2(object sender, EventArgs e)
        {
            if (ordersWidget.Current()?.CustomData == null)
            {
                return;
            }

            if (!btnOpenBottle.Enabled)
            {
                return;
            }

            if (AccessRights.IsDenied(AccessRights.OpenBottleOperation, true, false))
            {
                return;
            }

            foreach (object ext in bottleOpeningExtenders)
            {
                IBottleOpeningExtenderAddin bing = (IBottleOpeningExtenderAddin)ext;
                bing.BottleOpening();
            }
        }

        private void OnSplitOrderClicked(object sender, EventArgs e)
        {
            if (ordersWidget.Current()?.CustomData == null)
            {
                return;
            }

            if (!btnSplitOrder.Enabled)
            {
                return;
            }

            if (AccessRights.IsDenied(AccessRights.SplitOperation, true, false))
            {
                return;
            }

            // Split and merge share the same widget; the PartitionAction value chooses the mode
            // before the window is shown and run modally.
            stSplitWidget.LoadOrder(PartitionAction.Split);
            stSplitWidget.ShowWindow();
            stSplitWidget.RunModal();
        }

        private void OnMergeMoveOrderClicked(object sender, EventArgs e)
        {
            if (ordersWidget.Current()?.CustomData == null)
            {
                return;
            }

            if (!btnMergeMoveOrder.Enabled)
            {
                return;
            }

            if (AccessRights.IsDenied(AccessRights.MergeOperation, true, false))
            {
                return;
            }

            stSplitWidget.LoadOrder(PartitionAction.Merge);
            stSplitWidget.ShowWindow();
            stSplitWidget.RunModal();
        }

        /// <summary>
        /// Does nothing unless the profile enables AutoSelectDefaulTable. Otherwise it refreshes
        /// the orders, restores the default partner and selects the location named by the profile's
        /// DiscountFromLocation, passing that location and null as a two-element array.
        /// </summary>
        private void ResetToDefaultTable()
        {
            if (restaurantProfile.AutoSelectDefaulTable)
            {
                stOrders.RefreshOrders();
                RestaurantSession.CurrentPartner = RestaurantSession.RestaurantDefaultPartner;
                RestaurantSession.CurrentLocation = Location.Cache.GetById(RestaurantSession.RestaurantProfile.DiscountFromLocation.Key);
                SelectOrderGroup(new Location[2]
                {
                    RestaurantSession.CurrentLocation,
                    null
                }, EventArgs.Empty);
            }
        }

        #endregion
    }
}
