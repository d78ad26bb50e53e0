/*
 * Builds the entity picker's action strip: four main buttons (new order, save order, print
 * receipt, finish operation) sit side by side in one horizontal box, and each opens a drop-down
 * menu of further actions. Each secondary action is a full button wrapped in a menu item and has
 * two handlers, one for the button's Clicked and one for the menu item's Activated. Access rights,
 * the restaurant profile, enabled e-payment managers, hotel service use and bottle-opening
 * extenders decide which entries exist or are enabled. The named button fields are also appended
 * to the shared buttons collection. The e-payment buttons are not. The method reads
 * restaurantProfile and bottleOpeningExtenders, so both must be set before it runs.
 */
using System;
using System.Linq;
using Localization;

namespace Restaurant {
    public partial class EntityPicker: MainWindowBase {

        /// <summary>
        /// Creates every button, fills the menus, packs the four main buttons and returns them
        /// wrapped in an AxisGroup. The button fields are assigned as a side effect and reassigned
        /// on every call.
        /// </summary>
        private Warehouse.AxisWidgets.AxisGroup CreateButtonGroup() {
            var vbox1 = new Gtk.Box(Gtk.Orientation.Horizontal, 2);
            // Homogeneous gives the four packed buttons equal widths whatever their content.
            vbox1.Homogeneous = true;
            // Width -1 leaves the width to the container. The height is 52 on compact screens and
            // 70 otherwise, times the retina scale, so a scale of 2 on a normal screen gives 140
            // pixels.
            vbox1.SetSizeRequest(-1, (int) (Warehouse.Presentation.PresentationDomain.ScreenRetinaScale * (RestaurantSession.CompactScreen? 52: 70)));
            btnNewOrder = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString322(), RestaurantSession.ToolbarIconSize, RestaurantSession.ToolbarIconSize)) {
                DrawBackground = true,
                OpaqueBackground = false,
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString323())
            };
            // Text on this button is black when selected and white in the normal state. The same
            // pair of colours is repeated for the print, transfer and charge-to-room buttons.
            Warehouse.Component.CssHelper.SetForegroundCss(btnNewOrder.Child, Gtk.StateType.Selected, new Gdk.Color(0, 0, 0));
            Warehouse.Component.CssHelper.SetForegroundCss(btnNewOrder.Child, Gtk.StateType.Normal, new Gdk.Color(255, 255, 255));
            btnNewOrder.Clicked += OnNewOperationClicked;
            // The widget Name carries the AccessRights key, so the permission tied to the button
            // stays with it.
            btnNewOrder.Name = AccessRights.NewOperation;
            buttons.Add(btnNewOrder);
            // The save button comes from a helper, and its drop-down menu is attached only near
            // the end, once menuBtnSaveOrder is filled.
            btnSaveOrder = CreateSaveButton();
            btnSaveOrder.Clicked += OnSaveOrderClicked;
            buttons.Add(btnSaveOrder);
            // The print button is created without an image or tooltip because both depend on the
            // profile flag checked next.
            btnPrintReceipt = new Warehouse.AxisWidgets.AxisButton {
                DrawBackground = true,
                OpaqueBackground = false,
                Name = AccessRights.PrintReceipt,

            };
            // PrintBillBeforePayment picks one of two image and tooltip pairs. The same flag is
            // passed later to CreateFinishOperationButton as customer, so both buttons follow the
            // same setting.
            if (this.restaurantProfile.PrintBillBeforePayment) {
                btnPrintReceipt.Image = RestaurantSession.LoadImage(StringTable.GetString324(), RestaurantSession.ToolbarIconSize, RestaurantSession.ToolbarIconSize);
                btnPrintReceipt.TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString325());
            } else {
                btnPrintReceipt.Image = RestaurantSession.LoadImage(StringTable.GetString326(), RestaurantSession.ToolbarIconSize, RestaurantSession.ToolbarIconSize);
                btnPrintReceipt.TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString327());
            }
            Warehouse.Component.CssHelper.SetForegroundCss(btnPrintReceipt.Child, Gtk.StateType.Selected, new Gdk.Color(0, 0, 0));
            Warehouse.Component.CssHelper.SetForegroundCss(btnPrintReceipt.Child, Gtk.StateType.Normal, new Gdk.Color(255, 255, 255));
            btnPrintReceipt.Clicked += BtnPrintReceiptClicked;
            buttons.Add(btnPrintReceipt);
            // menuPrint gathers the cash drawer entry and the e-payment entries, and is assigned
            // to the print button only after both are added.
            Gtk.Menu menuPrint = new Gtk.Menu();
            // Without the OpenCashDrawer right, no cash drawer entry is built and
            // btnOpenCashDrawer is not assigned here.
            if (AccessRights.HasAccess(AccessRights.OpenCashDrawer)) {
                btnOpenCashDrawer = CreateOpenCashDrawerButton(false);
                // Xalign 0.05 puts the label near the left edge, and Yalign 0.5 centres it
                // vertically. Every menu button in this method uses the same pattern.
                btnOpenCashDrawer.GtkLabel.Xalign = 0.05f;
                btnOpenCashDrawer.GtkLabel.Yalign = 0.5f;
                btnOpenCashDrawer.Clicked += btnOpenCashDrawer_Clicked;
                buttons.Add(btnOpenCashDrawer);
                var menuItemOpenCashDrawer = new Gtk.MenuItem();
                // Menu entries are 300 by 64 scaled pixels, so a retina scale of 1.5 gives 450 by
                // 96.
                menuItemOpenCashDrawer.SetSizeRequest((int) (300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int) (64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
                // The button becomes the child of the menu item, so it is shown inside the menu
                // rather than in the strip.
                menuItemOpenCashDrawer.Child = btnOpenCashDrawer;
                menuItemOpenCashDrawer.Activated += OnOpenCashDrawerClicked;
                menuPrint.Append(menuItemOpenCashDrawer);
            }
            // Only managers that are enabled and that also ask for a print button get an entry.
            // When none qualify, the print menu holds at most the cash drawer item.
            foreach (Warehouse.Presentation.EPaymentManager ePaymentManager in Warehouse.Presentation.PresentationDomain.ePaymentsManagers) {
                if (ePaymentManager.IsEnable() && ePaymentManager.ShowButtonPrint()) {
                    // The image starts as the same one the print button uses when bills are not
                    // printed before payment. A matching manager name replaces it, and the first
                    // branch that matches wins.
                    string imagePath=StringTable.GetString326();
                    if(ePaymentManager.GetName()==StringTable.GetString328()) {
                        imagePath=StringTable.GetString329();
                    } else if (ePaymentManager.GetName()==StringTable.GetString330()) {
                        imagePath=StringTable.GetString331();
                    } else if (ePaymentManager.GetName()==StringTable.GetString332()) {
                        imagePath=StringTable.GetString333();
                    } else if (ePaymentManager.GetName().StartsWith(StringTable.GetString334())) {
                        imagePath=StringTable.GetString335();
                    } else if (ePaymentManager.GetName()==StringTable.GetString336()) {
                        imagePath=StringTable.GetString337();
                    }
                    // The image is loaded at a fixed 48 by 48 through FormHelper instead of the
                    // toolbar icon size used above.
                    Warehouse.AxisWidgets.AxisButton menuItemEPayment = new Warehouse.AxisWidgets.AxisButton(Warehouse.Presentation.FormHelper.LoadImage(imagePath, 48, 48), ePaymentManager.GetName()) {
                        TooltipText= ePaymentManager.GetName()
                    };
                    menuItemEPayment.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(menuItemEPayment.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
                    menuItemEPayment.GtkLabel.Xalign = 0.05f;
                    menuItemEPayment.GtkLabel.Yalign = 0.5f;
                    // All e-payment buttons share one Clicked handler, so the manager stored under
                    // this key is the only thing on the button that ties it to its own manager.
                    menuItemEPayment.Data.Add(StringTable.GetString338(), ePaymentManager);
                    menuItemEPayment.Clicked += OnOrderActionClicked;
                    var menuItem = new Gtk.MenuItem();
                    menuItem.SetSizeRequest((int) (300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int) (64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
                    menuItem.Child = menuItemEPayment;
                    // The menu item's Activated goes to ActivateMenuItemButton, while the inner
                    // button's Clicked goes to OnOrderActionClicked.
                    menuItem.Activated += ActivateMenuItemButton;
                    menuPrint.Append(menuItem);
                }
            }
            // The print menu is attached after the loop, so it contains every entry added above.
            btnPrintReceipt.DropDownMenu = menuPrint;
            btnPrintReceipt.ShowPopupOnDisable = true;
            bool customer = this.restaurantProfile.PrintBillBeforePayment;
            // The default payment type is looked up in the PaymentType cache by the shift
            // profile's ShiftDefaultPaymentType id, and this lookup happens once, when the button
            // is built.
            btnFinishOperation = this.CreateFinishOperationButton(Warehouse.Business.Entities.PaymentType.Cache.GetById(RestaurantSession.ShiftSettingProfile.ShiftDefaultPaymentType), customer);
            btnFinishOperation.Clicked += this.CloseOperation;
            btnFinishOperation.ShowPopupOnDisable = true;
            buttons.Add(btnFinishOperation);
            // Enabled = true here is replaced straight away by the access check on the next
            // assignment.
            btnTransferOrder = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString339(), 48, 48), StringTable.GetString340()) {
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString341()),
                OpaqueBackground = false,
                DrawBackground = false,
                Enabled = true
            };
            // Both the button's Enabled and, further down, its menu item's Sensitive come from the
            // TransferOrder right.
            btnTransferOrder.Enabled = AccessRights.HasAccess(AccessRights.TransferOrder);
            btnTransferOrder.Name= AccessRights.TransferOrder;
            btnTransferOrder.GtkLabel.Xalign = 0.0f;
            btnTransferOrder.GtkLabel.Yalign = 0.5f;
            btnTransferOrder.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(Warehouse.Business.Translator.GetString(StringTable.GetString341()), Warehouse.Component.PangoStyle.TextSize.Normal);
            Warehouse.Component.CssHelper.SetForegroundCss(btnTransferOrder.Child, Gtk.StateType.Selected, new Gdk.Color(0, 0, 0));
            Warehouse.Component.CssHelper.SetForegroundCss(btnTransferOrder.Child, Gtk.StateType.Normal, new Gdk.Color(255, 255, 255));
            btnTransferOrder.Clicked += OnDiscountClicked;
            // Unlike the menu items, this 64-pixel height is not multiplied by the retina scale.
            btnTransferOrder.SetSizeRequest(-1, 64);
            var menuItemTransferToWaiter = new Gtk.MenuItem();
            // Add is used here where other entries assign Child, and either way the button becomes
            // the item's content.
            menuItemTransferToWaiter.Add(btnTransferOrder);
            menuItemTransferToWaiter.Sensitive = AccessRights.HasAccess(AccessRights.TransferOrder);
            menuItemTransferToWaiter.Activated += OnTransferOrderClicked;
            // The transfer entry is attached only if CreateFinishOperationButton gave the finish
            // button a drop-down menu. If it did not, the item is built but never shown, yet
            // btnTransferOrder still goes into buttons.
            if(this.btnFinishOperation.DropDownMenu != null)
            this.btnFinishOperation.DropDownMenu.Add(menuItemTransferToWaiter);
            buttons.Add(btnTransferOrder);
            // The charge-to-room button and its menu item exist only while the hotel service is in
            // use. Otherwise btnChargeToRoom is not assigned here.
            if(Warehouse.Business.Resv.HotelService.IsInUse()) {
                btnChargeToRoom = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString102(), 48, 48), StringTable.GetString342()) {
                    TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString343()),
                    OpaqueBackground = false,
                    DrawBackground = false,
                    Enabled = AccessRights.HasAccess(AccessRights.SalesTouchFinishOperation)
                };
                btnChargeToRoom.Name= StringTable.GetString344();
                btnChargeToRoom.GtkLabel.Xalign = 0.0f;
                btnChargeToRoom.GtkLabel.Yalign = 0.5f;
                btnChargeToRoom.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(Warehouse.Business.Translator.GetString(StringTable.GetString343()), Warehouse.Component.PangoStyle.TextSize.Normal);
                Warehouse.Component.CssHelper.SetForegroundCss(btnChargeToRoom.Child, Gtk.StateType.Selected, new Gdk.Color(0, 0, 0));
                Warehouse.Component.CssHelper.SetForegroundCss(btnChargeToRoom.Child, Gtk.StateType.Normal, new Gdk.Color(255, 255, 255));
                btnChargeToRoom.Clicked += OnChargeToRoomClicked2;
                btnChargeToRoom.SetSizeRequest(-1, 64);
                var mDeber = new Gtk.MenuItem();
                mDeber.Add(btnChargeToRoom);
                // The menu item's sensitivity copies the Enabled value, which the
                // SalesTouchFinishOperation right decided in the initializer.
                mDeber.Sensitive = btnChargeToRoom.Enabled;
                mDeber.Activated += OnChargeToRoomClicked;
                // As with the transfer entry, the item goes into the finish button's menu only
                // when that menu exists.
                if (this.btnFinishOperation.DropDownMenu != null)
                    this.btnFinishOperation.DropDownMenu.Add(mDeber);
                buttons.Add(btnChargeToRoom);
            }
            
            // Reservations ends up as the only entry in the new order button's menu.
            btnReservations = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString102(), 48, 48), Warehouse.Business.Translator.GetString(StringTable.GetString83())) {
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString83())
            };
         
            btnReservations.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnReservations.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
            btnReservations.GtkLabel.Xalign = 0.05f;
            btnReservations.GtkLabel.Yalign = 0.5f;
            btnReservations.Name = AccessRights.Reservations;
            btnReservations.Clicked += OpenEditReservations;
            buttons.Add(btnReservations);
            btnReloadOrders = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString345(), 48, 48), Warehouse.Business.Translator.GetString(StringTable.GetString346())) {
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString346())
            };
            btnReloadOrders.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnReloadOrders.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
            btnReloadOrders.GtkLabel.Xalign = 0.05f;
            btnReloadOrders.GtkLabel.Yalign = 0.5f;
            btnReloadOrders.Name = AccessRights.ReloadAllOrders;
            btnReloadOrders.Clicked += BtnReloadOrderesClicked;
            buttons.Add(btnReloadOrders);
            // The cancel button comes from a helper and then gets its own translated label and
            // Pango markup.
            btnCancelOrder = CreateCancelButton();
            btnCancelOrder.Label = Warehouse.Business.Translator.GetString(StringTable.GetString347());
            btnCancelOrder.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnCancelOrder.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
            btnCancelOrder.GtkLabel.Xalign = 0.05f;
            btnCancelOrder.GtkLabel.Yalign = 0.5f;
            btnCancelOrder.Clicked += OnCancelOrderClicked;
            buttons.Add(btnCancelOrder);
            btnSplitOrder = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString348(), 48, 48), Warehouse.Business.Translator.GetString(StringTable.GetString349())) {
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString350())
            };
            btnSplitOrder.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnSplitOrder.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
            btnSplitOrder.GtkLabel.Xalign = 0.05f;
            btnSplitOrder.GtkLabel.Yalign = 0.5f;
            btnSplitOrder.Name = AccessRights.SplitOperation;
            btnSplitOrder.Clicked += OnSplitOrderClicked;
            buttons.Add(btnSplitOrder);
            btnMergeMoveOrder = new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString351(), 48, 48), Warehouse.Business.Translator.GetString(StringTable.GetString352())) {
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString353())
            };
            btnMergeMoveOrder.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnMergeMoveOrder.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
            btnMergeMoveOrder.GtkLabel.Xalign = 0.05f;
            btnMergeMoveOrder.GtkLabel.Yalign = 0.5f;
            btnMergeMoveOrder.Name = AccessRights.MergeOperation;

            btnMergeMoveOrder.Clicked += OnMergeMoveOrderClicked;
            buttons.Add(btnMergeMoveOrder);
            btnOpenBottle =  new Warehouse.AxisWidgets.AxisButton(RestaurantSession.LoadImage(StringTable.GetString354(), 48, 48), Warehouse.Business.Translator.GetString(StringTable.GetString355())) {
                TooltipText = Warehouse.Business.Translator.GetString(StringTable.GetString355())
            };
            btnOpenBottle.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnOpenBottle.Label, Warehouse.Component.PangoStyle.TextSize.Normal);
            btnOpenBottle.GtkLabel.Xalign = 0.05f;
            btnOpenBottle.GtkLabel.Yalign = 0.5f;
            btnOpenBottle.Name = AccessRights.OpenBottleOperation;
            btnOpenBottle.Clicked += OnOpenBottleClicked2;
            buttons.Add(btnOpenBottle);
            // menuNewOrder receives only the reservations item, and the reload item built below is
            // appended to the save menu.
            var menuNewOrder = new Gtk.Menu();
            var menuItemBtnReservations = new Gtk.MenuItem();
            menuItemBtnReservations.SetSizeRequest((int)(300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int) (64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
            menuItemBtnReservations.Child = btnReservations;
            menuItemBtnReservations.Activated += OnReservationsClicked;
            var menuItemBtnReload = new Gtk.MenuItem();
            menuItemBtnReload.SetSizeRequest((int)(300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int)(64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
            menuItemBtnReload.Child = btnReloadOrders;
            menuItemBtnReload.Activated += OnReloadOrdersClicked;
            menuNewOrder.Append(menuItemBtnReservations);
            btnNewOrder.DropDownMenu = menuNewOrder;
            btnNewOrder.ShowPopupOnDisable = true;
            // menuBtnSaveOrder is kept in a field, unlike the other menus, which are local
            // variables.
            menuBtnSaveOrder = new Gtk.Menu();
            var menuItemBtnCancelOrder= new Gtk.MenuItem();
            menuItemBtnCancelOrder.SetSizeRequest((int)(300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int)(64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
            menuItemBtnCancelOrder.Child = btnCancelOrder;
            // Cancel, split and merge each get a separate menu-item handler (the ...2 names)
            // alongside the button's own Clicked handler.
            menuItemBtnCancelOrder.Activated+= OnCancelOrderClicked2;
            var menuItemBtnSplitOrder = new Gtk.MenuItem();
            menuItemBtnSplitOrder.SetSizeRequest((int)(300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int)(64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
            menuItemBtnSplitOrder.Child = btnSplitOrder;
            menuItemBtnSplitOrder.Activated += OnSplitOrderClicked2;
            var menuItemBtnMoveOrderToTable = new Gtk.MenuItem();
            menuItemBtnMoveOrderToTable.SetSizeRequest((int)(300 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int)(64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
            menuItemBtnMoveOrderToTable.Child = btnMergeMoveOrder;
            menuItemBtnMoveOrderToTable.Activated += OnMergeMoveOrderClicked2;
            var menuItemBtnOpenBottle = new Gtk.MenuItem();
            // This entry is 200 scaled pixels wide, while the other menu entries are 300.
            menuItemBtnOpenBottle.SetSizeRequest((int)(200 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale), (int)(64 * Warehouse.Presentation.PresentationDomain.ScreenRetinaScale));
            menuItemBtnOpenBottle.Child = btnOpenBottle;
            menuItemBtnOpenBottle.Activated+= OnOpenBottleClicked;
            // The order of these Append calls is the order shown in the save menu: cancel, split,
            // move or merge, reload, then open bottle.
            menuBtnSaveOrder.Append(menuItemBtnCancelOrder);
            menuBtnSaveOrder.Append(menuItemBtnSplitOrder);
            menuBtnSaveOrder.Append(menuItemBtnMoveOrderToTable);
            menuBtnSaveOrder.Append(menuItemBtnReload);
            // The open bottle entry is added only when at least one bottle-opening extender
            // exists. Without one, the button is still built and added to buttons but not shown.
            if (bottleOpeningExtenders.Count() > 0) {
                menuBtnSaveOrder.Append(menuItemBtnOpenBottle);
            }
            btnSaveOrder.DropDownMenu = menuBtnSaveOrder;
            // Only these four buttons are packed into the box here, and every other button appears
            // inside a drop-down menu item.
            vbox1.PackStart(btnNewOrder, true, true, 0);
            vbox1.PackStart(btnSaveOrder, true, true, 0);
            vbox1.PackStart(btnPrintReceipt, true, true, 0);
            vbox1.PackStart(btnFinishOperation, true, true, 0);
            // The box is wrapped in an AxisGroup, and the group is what callers receive.
            var group = new Warehouse.AxisWidgets.AxisGroup();
            group.Add(vbox1);
            return group;
        }
        
    }
}
