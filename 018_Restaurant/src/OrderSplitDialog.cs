/*
 * Moves quantities of restaurant order lines from the current order, shown in the left grid, into
 * a target order chosen by partner, location and user, shown in the right grid, either line by
 * line (split) or all at once (merge). BuildLayout creates the widgets and reads LeftOrder and
 * RightOrder, so both must be set before it runs, and LoadOrder must follow it because it writes
 * to the buttons it creates. Every transfer button goes through AddQuantity or DelQuantity, which
 * change Quantity on the order lines and create or grow a matching line on the other side.
 * LoadRows then rebuilds both grids, hiding lines without a positive quantity, and CalculateOrder
 * recomputes which buttons are enabled. Changing the target partner, location or user first
 * returns what was moved in this session, then looks for an existing order with the new triple and
 * shows its lines on the right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
    public partial class OrderSplitDialog
    {
        #region Controls
        /// <summary>
        /// Holds the six transfer buttons; LoadOrder removes and repacks them so merge mode shows
        /// only the merge and merge-undo buttons.
        /// </summary>
        protected Box buttonsBox;
        /// <summary>
        /// Row indices in this grid's selection point into leftEntities, the filtered list, not
        /// into LeftOrder.DetailsBase.
        /// </summary>
        protected ListView leftGrid;
        /// <summary>
        /// Row indices in this grid's selection point into rightEntities, which may hold lines of
        /// OriginalRightOrder as well as lines moved in this session.
        /// </summary>
        protected ListView rightGrid;
        /// <summary>
        /// Source order values shown read-only; the matching btnCustomer, btnLocation and btnUser
        /// pick the target values.
        /// </summary>
        protected Label lbCustomer;
        protected Label lbLocation;
        protected Label lbUser;
        protected AxisWindow window;
        protected AxisButton btnCustomer;
        protected AxisButton btnLocation;
        protected AxisButton btnUser;
        /// <summary>
        /// AddOne and AddAll move from left to right, DelOne and DelAll move back, Merge moves
        /// every left row and MergeUndo returns every moved row; CalculateOrder and the selection
        /// handlers set their Enabled state.
        /// </summary>
        protected AxisButton btnAddOneQtty;
        protected AxisButton btnDelOneQtty;
        protected AxisButton btnAddAllQtty;
        protected AxisButton btnDelAllQtty;
        protected AxisButton btnMerge;
        protected AxisButton btnMergeUndo;
        #endregion Controls

        #region Event Handlers
        public event EventHandler OrderChanged;
        #endregion Event Handlers

        #region Data
        /// <summary>
        /// Split or Merge, set by LoadOrder; it decides which buttons are packed and whether a new
        /// line copies LotId or gets LotId 1.
        /// </summary>
        PartitionAction widgetType;
        /// <summary>
        /// Rebuilt by LoadLeftGrid on every reload, so indices taken from the left selection are
        /// only valid until the next LoadRows.
        /// </summary>
        BindingListModel<RestaurantOrderDetail> leftEntities;
        /// <summary>
        /// Rebuilt by LoadRightGrid; in its aggregated form one row may stand for several
        /// RightOrder lines.
        /// </summary>
        BindingListModel<RestaurantOrderDetail> rightEntities;
        #endregion Data

        #region Properties
        /// <summary>
        /// Set while the location picker is open on behalf of this dialog;
        /// LocationWidgetHiddenHandler does nothing unless it is true.
        /// </summary>
        public bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// Source order, taken by LoadOrder from the current entry of the orders widget; its line
        /// quantities are reduced as items move right.
        /// </summary>
        public RestaurantOrder LeftOrder
        {
            get;
            set;
        }

        /// <summary>
        /// In-memory target that collects the lines moved in this session; LoadOrder and a new
        /// location choice replace it with an empty order.
        /// </summary>
        public RestaurantOrder RightOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Existing order that already has the target location, partner and user, or null; when
        /// set, the right grid shows its lines together with the moved ones.
        /// </summary>
        public RestaurantOrder OriginalRightOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Target partner, location and user; transfers need partner and location set, and all
        /// three matching the source order is rejected.
        /// </summary>
        public Partner RightPartner
        {
            get;
            set;
        }

        public Location RightLocation
        {
            get;
            set;
        }

        public User RightUser
        {
            get;
            set;
        }
        #endregion Properties

        #region Private methods

        /// <summary>
        /// Rebuilds the left grid from LeftOrder lines with a positive quantity. Lines that reach
        /// zero stay in LeftOrder.DetailsBase and are only hidden, which lets DelQuantity find and
        /// refill the same line later.
        /// </summary>
        void LoadLeftGrid()
        {
            // Load left grid with only items with quantity different than zero
            var orderDetailsList = new List<RestaurantOrderDetail>();
            foreach(RestaurantOrderDetail item in LeftOrder.DetailsBase)
            {
                // Zero and negative quantities are both hidden, since the test is strictly greater
                // than zero.
                if(item.Quantity > 0)
                {
                    orderDetailsList.Add(item);
                }
                else
                {
                    // Hiding a line shifts the visible row indices, so the selection is cleared.
                    leftGrid.Selection.Clear();
                }
            }
            // Replacing the model invalidates old row indices, so every handler reads its
            // selection before calling LoadRows.
            leftEntities = new BindingListModel<RestaurantOrderDetail>(orderDetailsList, true);
            leftGrid.Model = leftEntities;
        }

        /// <summary>
        /// Fills the right grid in one of two ways: with an existing target order, moved lines are
        /// appended to it and its positive lines shown; without one, positive RightOrder lines are
        /// shown with duplicates folded together.
        /// </summary>
        private void LoadRightGrid()
        {
            // Load right grid with only items with quantity different than zero
            var orderDetailsList = new List<RestaurantOrderDetail>();
            if (OriginalRightOrder != null)
            {
                // A moved line is appended to OriginalRightOrder.Details only if no line there has
                // the same ItemId, Note and DetailId, so repeated reloads do not add it twice.
                foreach (RestaurantOrderDetail item in RightOrder.DetailsBase)
                {
                    var orderDetail = OriginalRightOrder.Details.Find(x => x.ItemId == item.ItemId && x.Note == item.Note && x.DetailId == item.DetailId);
                    if (orderDetail == null)
                    {
                        OriginalRightOrder.Details.Add(item);
                    }
                }

                // Zero-quantity lines are hidden here as well, and the selection is cleared for
                // the same reason as on the left.
                foreach (RestaurantOrderDetail item in OriginalRightOrder.DetailsBase)
                {
                    if (item.Quantity > 0)
                    {
                        orderDetailsList.Add(item);
                    }
                    else
                    {
                        rightGrid.Selection.Clear();
                    }
                }
            }
            else
            {
                // No existing target: lines are grouped by ItemId, Note, Discount and PriceOut,
                // the same key AddQuantity uses to find a right-hand line.
                foreach (RestaurantOrderDetail item in RightOrder.DetailsBase)
                {
                    if (item.Quantity > 0)
                    {
                        // Example: two lines of one item, same note, discount and price, with
                        // quantities 2 and 1 give a single row of 3; a line with a different
                        // discount stays its own row.
                        var orderDetail = orderDetailsList.FindIndex(x => x.ItemId == item.ItemId && x.Note == item.Note && x.Discount == item.Discount && x.PriceOut == item.PriceOut);
                        if (orderDetail < 0)
                        {
                            orderDetailsList.Add(item);
                        }
                        else
                        {
                            // This adds to the Quantity of the first matching detail object
                            // itself, not to a copy.
                            orderDetailsList[orderDetail].Quantity += item.Quantity;
                        }
                    }
                    else
                    {
                        // Clear the selection
                        rightGrid.Selection.Clear();
                    }
                }
            }
            
            // As on the left, earlier row indices of this grid no longer apply after the model is
            // replaced.
            rightEntities = new BindingListModel<RestaurantOrderDetail>(orderDetailsList, true);
            rightGrid.Model = rightEntities;
        }

        /// <summary>
        /// Builds the whole window: a header with the source order's values on the left and the
        /// target pickers on the right, then the two grids with the button column between them,
        /// then the Confirm and Close buttons.
        /// </summary>
        public void BuildLayout()
        {
            // Order info
            Box vbox = new Box(Orientation.Vertical, 5);
            Box hboxCustLoc = new Box(Orientation.Horizontal, 5);
            Box hboxLines = new Box(Orientation.Horizontal, 5);
            var lbL = new Label(Warehouse.Business.Translator.GetString("Location") + ":");
            lbL.SetSizeRequest(100, 40);
            lbL.Xalign = (float)0.95;
            lbL.Yalign = (float)0.5;
            // The markup is built from the label's own text, so it has to be set after the text;
            // LoadOrder repeats this whenever the text changes.
            lbL.Markup = (string)AppGlobals.CreatePangoStyle(lbL.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            lbLocation = new Label("Location");
            lbLocation.SetSizeRequest(-1, 40);
            lbLocation.Xalign = (float)0.05;
            lbLocation.Yalign = (float)0.5;
            lbLocation.Markup = (string)AppGlobals.CreatePangoStyle(lbLocation.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            var hboxLoc = new Box(Orientation.Horizontal, 5);
            hboxLoc.PackStart(lbL, false, false, 0);
            hboxLoc.PackStart(lbLocation, false, false, 0);
            var vboxLeft = new Box(Orientation.Vertical, 0);
            // Each half of the header asks for a quarter of the screen width.
            vboxLeft.SetSizeRequest(AppGlobals.ScreenWidth / 4, -1);
            vboxLeft.PackStartClassic(hboxLoc, false, false, 2);
            lbL = new Label(Warehouse.Business.Translator.GetString("Customer") + ":");
            lbL.SetSizeRequest(100, 40);
            lbL.Xalign = (float)0.95;
            lbL.Yalign = (float)0.5;
            lbL.Markup = (string)AppGlobals.CreatePangoStyle(lbL.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            lbCustomer = new Label(Localization.StringTable.GetString87());
            lbCustomer.SetSizeRequest(-1, 40);
            lbCustomer.Xalign = (float)0.05;
            lbCustomer.Yalign = (float)0.5;
            lbCustomer.Markup = (string)AppGlobals.CreatePangoStyle(lbCustomer.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            var hboxCust = new Box(Orientation.Horizontal, 5);
            hboxCust.PackStart(lbL, false, false, 0);
            hboxCust.PackStart(lbCustomer, false, false, 0);
            vboxLeft.PackStartClassic(hboxCust, false, false, 2);
            lbL = new Label(Warehouse.Business.Translator.GetString("User") + ":");
            lbL.SetSizeRequest(100, 40);
            lbL.Xalign = (float)0.95;
            lbL.Yalign = (float)0.5;
            lbL.Markup = (string)AppGlobals.CreatePangoStyle(lbL.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            lbUser = new Label(Localization.StringTable.GetString273());
            lbUser.SetSizeRequest(-1, 40);
            lbUser.Xalign = (float)0.05;
            lbUser.Yalign = (float)0.5;
            lbUser.Markup = (string)AppGlobals.CreatePangoStyle(lbUser.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            var hboxUser = new Box(Orientation.Horizontal, 5);
            hboxUser.PackStart(lbL, false, false, 0);
            hboxUser.PackStart(lbUser, false, false, 0);
            vboxLeft.PackStartClassic(hboxUser, true, false, 2);
            hboxCustLoc.PackStart(vboxLeft, true, true, 0);
            lbL = new Label(Warehouse.Business.Translator.GetString("Location") + ":");
            lbL.SetSizeRequest(100, 40);
            lbL.Xalign = (float)0.95;
            lbL.Yalign = (float)0.5;
            lbL.Markup = (string)AppGlobals.CreatePangoStyle(lbL.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            // Target pickers start as "<Choose>"; their click handlers set RightLocation,
            // RightPartner and RightUser and rewrite the label.
            btnLocation = new AxisButton(Warehouse.Business.Translator.GetString("<Choose>"));
            btnLocation.SetSizeRequest(-1, 40);
            btnLocation.DrawBackground = true;
            btnLocation.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnLocation.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnLocation.Clicked += LocationButtonHandler;
            hboxLoc = new Box(Orientation.Horizontal, 5);
            hboxLoc.PackStart(lbL, false, false, 0);
            hboxLoc.PackStart(btnLocation, true, true, 0);
            var vboxRight = new Box(Orientation.Vertical, 0);
            vboxRight.SetSizeRequest(AppGlobals.ScreenWidth / 4, -1);
            vboxRight.PackStartClassic(hboxLoc, false, false, 2);
            lbL = new Label(Warehouse.Business.Translator.GetString("Customer") + ":");
            lbL.SetSizeRequest(100, 40);
            lbL.Xalign = (float)0.95;
            lbL.Yalign = (float)0.5;
            lbL.Markup = (string)AppGlobals.CreatePangoStyle(lbL.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnCustomer = new AxisButton(Warehouse.Business.Translator.GetString("<Choose>"));
            btnCustomer.SetSizeRequest(-1, 40);
            btnCustomer.DrawBackground = true;
            btnCustomer.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnCustomer.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnCustomer.Clicked += PartnerButtonHandler;
            hboxCust = new Box(Orientation.Horizontal, 5);
            hboxCust.PackStart(lbL, false, false, 0);
            hboxCust.PackStart(btnCustomer, true, true, 0);
            vboxRight.PackStartClassic(hboxCust, false, false, 2);
            lbL = new Label(Warehouse.Business.Translator.GetString("User") + ":");
            lbL.SetSizeRequest(100, 40);
            lbL.Xalign = (float)0.95;
            lbL.Yalign = (float)0.5;
            lbL.Markup = (string)AppGlobals.CreatePangoStyle(lbL.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnUser = new AxisButton(Warehouse.Business.Translator.GetString("<Choose>"));
            btnUser.SetSizeRequest(-1, 40);
            btnUser.DrawBackground = true;
            btnUser.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnUser.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnUser.Clicked += UserButtonHandler;
            hboxUser = new Box(Orientation.Horizontal, 5);
            hboxUser.PackStart(lbL, false, false, 0);
            hboxUser.PackStart(btnUser, true, true, 0);
            vboxRight.PackStartClassic(hboxUser, false, false, 2);
            hboxCustLoc.PackStartClassic(new Separator(Orientation.Vertical), false, false, 5);
            hboxCustLoc.PackStart(vboxRight, true, true, 0);

            // Lines
            leftGrid = new ListView();
            leftGrid.SetSizeRequest(-1, 250);
            leftGrid.Selection.Changed += LeftGridModelSelectionChanged;
            // A first binding only; LoadOrder's call to LoadRows replaces it with the filtered
            // leftEntities. LeftOrder must be non-null here.
            leftGrid.Model = LeftOrder.DetailsBase;
            // Quantities are shown with the application's configured quantity precision.
            CellTextDouble cItemDT = new CellTextDouble("Quantity")
            {
                Alignment = Pango.Alignment.Right,
                FixedFaction = AppGlobals.AppConfig.QuantityPrecision,
            };
            Column m1ItemDT = new Column(Warehouse.Business.Translator.GetString("Item"), Localization.StringTable.GetString278(), leftGrid.WidthRequest * 0.4);
            Column m2ItemDT = new Column(Warehouse.Business.Translator.GetString("Note"), Localization.StringTable.GetString95(), leftGrid.WidthRequest * 0.4);
            Column m3ItemDTQ = new Column(Warehouse.Business.Translator.GetString("Quantity"), cItemDT, leftGrid.WidthRequest * 0.2);
            leftGrid.ColumnController = new ColumnController {
                m1ItemDT,
                m2ItemDT,
                m3ItemDTQ
            };
            var vp1 = new Viewport();
            var sw1 = new ScrolledWindow {
                VscrollbarPolicy = PolicyType.Automatic
            };
            sw1.Add(leftGrid);
            // The grid is taller than its view: a row tapped would scroll the whole list (header and rows) out of sight.
            ((Viewport)leftGrid.Parent).ScrollToFocus = false;
            vp1.Add(sw1);
            hboxLines.PackStart(vp1, true, true, 0);

            // Homogeneous makes every button in the column the same height; the packing below is
            // replaced by LoadOrder.
            buttonsBox = new Box(Orientation.Vertical, 5);
            buttonsBox.Homogeneous = true;
            btnAddOneQtty = new AxisButton(RestaurantSession.LoadImage("styles/libretto/minimal/res/images/forward.png", 24, 24)) { TooltipText = Warehouse.Business.Translator.GetString("Transfers one quantity of selected item to the right.") };   
            btnAddOneQtty.SetSizeRequest(40, -1);
            btnAddOneQtty.DrawBackground = true;
            btnAddOneQtty.Clicked += AddQttyHandler;
            btnAddAllQtty = new AxisButton(RestaurantSession.LoadImage("styles/libretto/minimal/res/images/fastforward.png", 24, 24)) { TooltipText = Warehouse.Business.Translator.GetString("Transfers all quantity of selected items to the right.") };
            btnAddAllQtty.SetSizeRequest(40, -1);
            btnAddAllQtty.DrawBackground = true;
            btnAddAllQtty.Clicked += AddAllQttyHandler;
            btnMerge = new AxisButton(RestaurantSession.LoadImage("styles/libretto/minimal/res/images/stop.png", 24, 24)) { TooltipText = Warehouse.Business.Translator.GetString("Transfers all quantity of all items to the right.") };
            btnMerge.SetSizeRequest(40, -1);
            btnMerge.DrawBackground = true;
            btnMerge.Clicked += MergeHandler;
            btnDelOneQtty = new AxisButton(RestaurantSession.LoadImage("styles/libretto/minimal/res/images/rewind.png", 24, 24)){ TooltipText = Warehouse.Business.Translator.GetString("Transfers one quantity of selected item to the left.") };
            btnDelOneQtty.SetSizeRequest(40, -1);
            btnDelOneQtty.DrawBackground = true;
            btnDelOneQtty.Clicked += DelQttyHandler;
            btnDelAllQtty = new AxisButton(RestaurantSession.LoadImage("styles/libretto/minimal/res/images/fastrewind.png", 24, 24)) { TooltipText = Warehouse.Business.Translator.GetString("Transfers all quantity of selected items to the left.") };
            btnDelAllQtty.SetSizeRequest(40, -1);
            btnDelAllQtty.DrawBackground = true;
            btnDelAllQtty.Clicked += DelAllQttyHandler;
            btnMergeUndo = new AxisButton(RestaurantSession.LoadImage("styles/libretto/minimal/res/images/cancel.png", 24, 24)) { TooltipText = Warehouse.Business.Translator.GetString("Transfers all quantity of all items to the right.") };
            btnMergeUndo.SetSizeRequest(40, -1);
            btnMergeUndo.DrawBackground = true;
            btnMergeUndo.Clicked += MergeUndoHandler;

            buttonsBox.PackStart(btnAddOneQtty, false, false, 0);
            buttonsBox.PackStart(btnAddAllQtty, false, false, 0);
            buttonsBox.PackStart(btnMerge, false, false, 0);
            buttonsBox.PackStart(btnDelOneQtty, false, false, 0);
            buttonsBox.PackStart(btnDelAllQtty, false, false, 0);
            buttonsBox.PackStart(btnMergeUndo, false, false, 0);
            hboxLines.PackStart(buttonsBox, false, true, 0);

            rightGrid = new ListView();
            rightGrid.SetSizeRequest(-1, 250);
            rightGrid.Selection.Changed += RightGridModelSelectionChanged;
            // A first binding only, like the left grid; RightOrder must be non-null here.
            rightGrid.Model = RightOrder.DetailsBase;
            cItemDT = new CellTextDouble("Quantity")
            {
                Alignment = Pango.Alignment.Right,
                FixedFaction = AppGlobals.AppConfig.QuantityPrecision,
            };
            // The right grid's column widths are computed from leftGrid's WidthRequest, so both
            // grids share the same column sizes.
            m1ItemDT = new Column(Warehouse.Business.Translator.GetString("Item"), Localization.StringTable.GetString278(), leftGrid.WidthRequest * 0.4);
            m2ItemDT = new Column(Warehouse.Business.Translator.GetString("Note"), Localization.StringTable.GetString95(), leftGrid.WidthRequest * 0.4);
            m3ItemDTQ = new Column(Warehouse.Business.Translator.GetString("Quantity"), cItemDT, leftGrid.WidthRequest * 0.2);
            rightGrid.ColumnController = new ColumnController {
                m1ItemDT,
                m2ItemDT,
                m3ItemDTQ
            };
            var vp2 = new Viewport();
            // Unlike the left grid, the right one never shows a horizontal scrollbar.
            var sw2 = new ScrolledWindow {
                HscrollbarPolicy = PolicyType.Never,
                VscrollbarPolicy = PolicyType.Automatic
            };
            sw2.Add(rightGrid);
            ((Viewport)rightGrid.Parent).ScrollToFocus = false;
            vp2.Add(sw2);
            hboxLines.PackStart(vp2, true, true, 0);

            // Packing order together
            vbox.PackStart(hboxCustLoc, true, true, 0);
            vbox.PackStartClassic(new Separator(Orientation.Horizontal), false, false, 5);
            vbox.PackStart(hboxLines, true, true, 0);
            vbox.PackStartClassic(new Separator(Orientation.Horizontal), false, false, 5);

            // Window
            window = new AxisWindow(vbox, Localization.StringTable.GetString291(), WindowType.Toplevel, false);

            // RunModal shrinks this to 600 by 480 on screens less than 600 pixels high.
            window.SetSizeRequest(850, 505);
            window.OptionsButton.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(Warehouse.Business.Translator.GetString("Confirm"), PangoStyle.TextSize.Large, null, true, false, false, false);
            window.HideButton.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(Warehouse.Business.Translator.GetString("Close"), PangoStyle.TextSize.Large, null, true, false, false, false);
            // The options button acts as Confirm; CalculateOrder enables it only when a target
            // partner and location are set and RightOrder has a line with positive quantity.
            window.OptionsButton.Clicked += ButtonOptionsClick;
            window.HideButton.Clicked += ButtonCancelHandler;
        }

        /// <summary>
        /// Starts a session: stores the mode, takes the current order as source, resets the target
        /// to an empty order that keeps the source's partner and user but has no location, relabels
        /// the header, packs the buttons for the mode and loads both grids.
        /// </summary>
        public void LoadOrder(PartitionAction type = PartitionAction.Split)
        {
            widgetType = type;
            // Load left grid
            LeftOrder = AppState.WbpRestaurant.OrdersWidget.Current().CustomData as RestaurantOrder;
            if (LeftOrder != null)
            {
                LeftOrder.LoadDetails();

				// Update VAT Exempt
				foreach(var orderDetail in LeftOrder.DetailsBase) {
					var item = (RestaurantOrderDetail)orderDetail;
					item.SetVATExempt(item.VAT.Equals(0d));
				}

                // A fresh target means nothing has been moved yet and there is no existing target
                // order.
                RightOrder = new RestaurantOrder();
                OriginalRightOrder = null;
                RightPartner = Partner.Cache.GetById(LeftOrder.PartnerId);
                btnCustomer.Label = RightPartner.Name;
                // With no location, CalculateOrder keeps every transfer button and Confirm
                // disabled until one is picked.
                RightLocation = null;
                RightUser = User.Cache.GetById(LeftOrder.UserId);
                lbCustomer.Text = LeftOrder.PartnerName;
                lbCustomer.Markup = (string)AppGlobals.CreatePangoStyle(lbCustomer.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
                lbLocation.Text = LeftOrder.Location;
                lbLocation.Markup = (string)AppGlobals.CreatePangoStyle(lbLocation.Text, PangoStyle.TextSize.Large, null, true, false, false, false);
                lbUser.Text = LeftOrder.UserName;
            }
            lbUser.Markup = (string)AppGlobals.CreatePangoStyle(lbUser.Text, PangoStyle.TextSize.Large, null, true, false, false, false);

            btnCustomer.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnCustomer.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnLocation.Label = Warehouse.Business.Translator.GetString("<Choose>");
            btnLocation.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnLocation.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            btnUser.Label = RightUser.Name; 
            btnUser.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnUser.Label, PangoStyle.TextSize.Large, null, true, false, false, false);

			// Buttons order and transfer
			buttonsBox.Remove(btnAddOneQtty);
			buttonsBox.Remove(btnAddAllQtty);
			buttonsBox.Remove(btnMerge);
			buttonsBox.Remove(btnDelOneQtty);
			buttonsBox.Remove(btnDelAllQtty);
			buttonsBox.Remove(btnMergeUndo);
			// Split shows every button; any other mode shows only Merge and MergeUndo, so only
			// whole-order moves are possible.
			if (widgetType == PartitionAction.Split)
            {
                buttonsBox.PackStart(btnAddOneQtty, true, true, 0);
                buttonsBox.PackStart(btnAddAllQtty, true, true, 0);
                buttonsBox.PackStart(btnMerge, true, true, 0);
                buttonsBox.PackStart(btnDelOneQtty, true, true, 0);
                buttonsBox.PackStart(btnDelAllQtty, true, true, 0);
                buttonsBox.PackStart(btnMergeUndo, true, true, 0);
                window.Heading = Warehouse.Business.Translator.GetString("Split to Partner/Location/User");
            }
            else
            {    
            	buttonsBox.PackStart(btnMerge, true, true, 0);
				buttonsBox.PackStart(btnMergeUndo, true, true, 0);
                window.Heading = Warehouse.Business.Translator.GetString("Merge to Partner/Location/User");
            }
            // LoadRows also runs CalculateOrder, which sets the initial Enabled states.
            LoadRows();
        }

        /// <summary>
        /// Opens the shared location picker. The Hidden subscription is removed again by
        /// LocationWidgetHiddenHandler2 when the picker closes, so repeated clicks do not pile up
        /// handlers.
        /// </summary>
        void LocationButtonHandler(object o, EventArgs args)
        {
            AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden += LocationWidgetHiddenHandler2;
            IsActive = true;
            AppState.WbpRestaurant.StLocations.RefreshLocations(null, true, false);
        }

        /// <summary>
        /// Applies a location picked for the target. It runs only while IsActive is set; it returns
        /// moved items to the left, rejects an error result or a target equal to the source, and
        /// otherwise starts a new RightOrder and looks for an open order with the same location,
        /// partner and user.
        /// </summary>
        void LocationWidgetHiddenHandler(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            // Return the transferred items
            MergeUndoHandler(null, EventArgs.Empty);

            // The sender is read as an array: element 0 is the chosen Location and a non-null
            // element 1 is treated as a failed choice.
            object[] args = sender as object[];
            if ((args != null) &&(args[1] != null))
            {
                RightLocation = null;
                btnLocation.Label = Warehouse.Business.Translator.GetString("<Choose>");
                btnLocation.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnLocation.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
                // With revalidate set to true, the location picker is refreshed again so the user
                // can choose a different location.
                ShowErrorAndRevalidate(Warehouse.Business.Translator.GetString("You must select a location."), true);
                return;
            }
            // Selected a location
            if (args != null)
            {
                var selectedLocation = args[0] as Location;
                // Target equal to the source in location, partner and user is refused; the check
                // only applies when partner and user are both set.
                if ((selectedLocation != null) && (LeftOrder.LocationId == selectedLocation.Id)
                     && (RightPartner != null) && (LeftOrder.PartnerId == RightPartner.Id)
                     && (RightUser != null) && (LeftOrder.UserId == RightUser.Id))
                {
                    RightLocation = null;
                    btnLocation.Label = Warehouse.Business.Translator.GetString("<Choose>");
                    btnLocation.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnLocation.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
                    ShowErrorAndRevalidate(Warehouse.Business.Translator.GetString("You cannot split to the same location, customer and user."), true);
                    OriginalRightOrder = null;
                    LoadRightGrid();
                    return;
                }
                else
                {
                    // The undo above leaves nothing moved, so dropping the old RightOrder loses no
                    // quantities.
                    OriginalRightOrder = null;
                    RightOrder = new RestaurantOrder();
                    RightLocation = selectedLocation;
                }
            }

            // Locate corresponding order
            foreach (AxisGroup child in AppState.WbpRestaurant.OrdersWidget.Children)
            {
                var order = child.CustomData as RestaurantOrder;
                if ((RightLocation != null) && (order != null) && ((order.LocationId == RightLocation.Id) && (RightPartner != null) && (order.PartnerId == RightPartner.Id) && (RightUser != null) && (order.UserId == RightUser.Id)))
                {
                    OriginalRightOrder = order;
                    break;
                }
            }
            LoadRightGrid();
            btnLocation.Label = RightLocation.Name;
            btnLocation.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnLocation.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            CalculateOrder();
            // Reset here so a later Hidden event is ignored until LocationButtonHandler sets the
            // flag again.
            IsActive = false;
        }

        /// <summary>
        /// Detaches itself from the picker's Hidden event, clears IsActive and shows this window
        /// again.
        /// </summary>
        void LocationWidgetHiddenHandler2(object sender, EventArgs e)
        {
            // Dispose and remove event to avoid duplicates
            AppState.WbpRestaurant.StLocations.LocationsWidget.Hidden -= LocationWidgetHiddenHandler2;
            IsActive = false;

            // Show the window again
            ShowWindow();
        }

        /// <summary>
        /// Picks the target partner. Nothing changes if the user lacks the right to change partner
        /// or cancels the picker; otherwise moved items are returned before the partner is
        /// replaced.
        /// </summary>
        void PartnerButtonHandler(object o, EventArgs args)
        {
            if (AccessRights.IsRestricted(AccessRights.ChangePartner, true, false))
            {
                return;
            }
            var page = new PartnerPicker(AppGlobals.RestaurantProfile.PartnersGroupToShow.Key);
            Partner partner = page.ShowDialog();
            if (partner == null)
            {
                return;
            }

            // Return the transferred items
            MergeUndoHandler(null, EventArgs.Empty);

            // Set right partner
            RightPartner = partner;
            if ((RightLocation != null) && (RightUser != null))
            {
                // Only when location and user are known can the full triple be compared with the
                // source or used to look up an existing order.
                if ((LeftOrder.LocationId == RightLocation.Id) && (LeftOrder.PartnerId == RightPartner.Id) && (LeftOrder.UserId == RightUser.Id))
                {
                    ShowErrorAndRevalidate(Warehouse.Business.Translator.GetString("You cannot split to the same location, customer and user."), false);
                    RightPartner = null;
                    OriginalRightOrder = null;
                    btnCustomer.Label = Warehouse.Business.Translator.GetString("<Choose>");
                }
                else
                {
                    // Unlike the location handler, the existing order is looked up with
                    // RestaurantOrder.Get, and the first result is kept; the model is disposed
                    // after that.
                    var orderModel = RestaurantOrder.Get(RightLocation.Id, RightPartner.Id, RightUser.Id);
                    OriginalRightOrder = (orderModel.Count > 0) ? orderModel[0] : null;
                orderModel.Dispose();
                    btnCustomer.Label = RightPartner.Name;
                }
            }
            else
            {
                // Without a full triple there can be no existing target order.
                OriginalRightOrder = null;
                btnCustomer.Label = RightPartner.Name;
            }
            LoadRightGrid();
            btnCustomer.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnCustomer.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            CalculateOrder();
            ShowWindow();
        }

        /// <summary>
        /// Picks the target user. Moved items are returned before the picker opens, so even a
        /// cancelled choice leaves the right side holding only stored lines.
        /// </summary>
        void UserButtonHandler(object o, EventArgs args)
        {
            var page = new UserPicker();
            MergeUndoHandler(null, EventArgs.Empty);
            User user = page.ShowDialog();
            if (user == null)
            {
                return;
            }
            // Set right user
            RightUser = user;
            if ((RightLocation != null) && (RightPartner != null))
            {
                // Same rejection rule as for partner and location: the target may not equal the
                // source in all three values.
                if ((LeftOrder.LocationId == RightLocation.Id) && (LeftOrder.PartnerId == RightPartner.Id) && (LeftOrder.UserId == RightUser.Id))
                {
                    ShowErrorAndRevalidate(Warehouse.Business.Translator.GetString("You cannot split to the same location, customer and user."), false);
                    RightUser = null;
                    OriginalRightOrder = null;
                    btnUser.Label = Warehouse.Business.Translator.GetString("<Choose>");
                }
                else
                {
                    var orderModel = RestaurantOrder.Get(RightLocation.Id, RightPartner.Id, RightUser.Id);
                    OriginalRightOrder = (orderModel.Count > 0) ? orderModel[0] : null;
                    orderModel.Dispose();
                    btnUser.Label = RightUser.Name;
                }
            }
            else
            {
                OriginalRightOrder = null;
                btnUser.Label = RightUser.Name;
            }
            LoadRightGrid();
            btnUser.GtkLabel.Markup = (string)AppGlobals.CreatePangoStyle(btnUser.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            // The button is re-shown after its label changes; this handler does not call
            // ShowWindow.
            btnUser.ShowAll();
            CalculateOrder();
        }

        /// <summary>
        /// Add-one needs exactly one selected row and add-all at least one, and both need a target
        /// partner and location; for example two selected rows enable only add-all.
        /// </summary>
        void LeftGridModelSelectionChanged(object o, EventArgs args)
        {
            if (btnAddOneQtty == null) return; // raised while BuildLayout binds the grid, before the buttons exist
            btnAddOneQtty.Enabled = ((leftGrid.Selection.Count == 1) && (RightPartner != null) && (RightLocation != null));
            btnAddAllQtty.Enabled = ((leftGrid.Selection.Count >= 1) && (RightPartner != null) && (RightLocation != null));
        }

        /// <summary>
        /// Keeps only rows moved in this session selectable: lines with a positive DetailId,
        /// already stored in the existing target order, are unselected so they cannot be sent left.
        /// </summary>
        void RightGridModelSelectionChanged(object o, EventArgs args)
        {
            var isOriginalOrderDiffFromRight = IsOriginalOrderDiffFromRight();

            // Unselect items that are already stored
            var rows = new List<int>();
            // Rows to unselect are gathered first and unselected in a second loop, so the
            // selection being iterated is not changed during the loop.
            foreach (int row in rightGrid.Selection)
            {
                if (rightEntities[row].DetailId > 0)
                {
                    rows.Add(row);
                }
            }
            foreach (var row in rows)
            {
                rightGrid.Selection.QuietUnselect(row);
            }

            // Same counts as on the left: one row for DelOne, one or more for DelAll, plus a
            // target that holds something moved.
            btnDelOneQtty.Enabled = (isOriginalOrderDiffFromRight && (rightGrid.Selection.Count == 1) && (RightPartner != null) && (RightLocation != null));
            btnDelAllQtty.Enabled = (isOriginalOrderDiffFromRight && (rightGrid.Selection.Count >= 1) && (RightPartner != null) && (RightLocation != null));
        }

        /// <summary>
        /// The button is enabled only with exactly one selected row, so the first selected index is
        /// that row.
        /// </summary>
        void AddQttyHandler(object o, EventArgs args)
        {
            var row = leftGrid.Selection[0];
            AddQuantity(row, 1);
            LoadRows();
        }

        /// <summary>
        /// Moves the full quantity of each selected row. The indices stay valid during the loop
        /// because leftEntities is not rebuilt until LoadRows at the end.
        /// </summary>
        void AddAllQttyHandler(object o, EventArgs args)
        {
            if (leftGrid.Selection.Count == 1)
            {
                var pos = leftGrid.Selection[0];
                AddQuantity(pos, leftEntities[pos].Quantity);
            }
            else
            {
                foreach (int item in leftGrid.Selection)
                {
                    AddQuantity(item, leftEntities[item].Quantity);
                }
            }
            LoadRows();
        }

        /// <summary>
        /// Moves every visible left row in full; for example rows with quantities 3 and 2 end as 0
        /// on the left, hidden after the reload, and 3 and 2 on the right.
        /// </summary>
        void MergeHandler(object o, EventArgs args)
        {
            for (int i = 0; i < leftEntities.Count; i++)
            {
                AddQuantity(i, leftEntities[i].Quantity);
            }
            LoadRows();
        }

        void DelQttyHandler(object o, EventArgs args)
        {
            var row = rightGrid.Selection[0];
            DelQuantity(row, 1);
            LoadRows();
        }

        /// <summary>
        /// Moves the full quantity of each selected right row back, with indices kept valid because
        /// rightEntities is rebuilt only afterwards.
        /// </summary>
        void DelAllQttyHandler(object o, EventArgs args)
        {
            if (rightGrid.Selection.Count == 1)
            {
                var pos = rightGrid.Selection[0];
                DelQuantity(pos, rightEntities[pos].Quantity);
            }
            else
            {
                foreach (int item in rightGrid.Selection)
                {
                    DelQuantity(item, rightEntities[item].Quantity);
                }
            }
            LoadRows();
        }

        /// <summary>
        /// Returns every right row with a negative DetailId, meaning a line created in this
        /// session; stored lines and rows with DetailId zero stay. The other handlers call it with
        /// null arguments before changing the target.
        /// </summary>
        void MergeUndoHandler(object o, EventArgs args)
        {
            for (int i = 0; i < rightEntities.Count; i++)
            {
                if (rightEntities[i].DetailId < 0)
                {
                    DelQuantity(i, rightEntities[i].Quantity);
                }
            }
            LoadRows();
        }

        /// <summary>
        /// Shows the message as a warning; when revalidate is true it also refreshes the location
        /// picker with the same arguments LocationButtonHandler uses.
        /// </summary>
        void ShowErrorAndRevalidate(string messageText, bool revalidate = true)
        {
            Warehouse.Presentation.Dialogs.MessageError.ShowDialog(messageText, ErrorSeverity.Warning);
            if (revalidate)
            {
                AppState.WbpRestaurant.StLocations.RefreshLocations(null, true, false);
            }
        }

        /// <summary>
        /// Moves qty of left row line to the target: the source line is found in LeftOrder by
        /// ItemId, Note and DetailId and reduced, then a target line with the same ItemId, Note,
        /// Discount and PriceOut is grown or a new one is created. It does not refresh the grids;
        /// callers run LoadRows.
        /// </summary>
        void AddQuantity(int line, double qty)
        {
            var det = leftEntities[line];
            // The row index belongs to the filtered grid list, so the real line is found again in
            // the full detail list.
            int index = LeftOrder.DetailsBase.FindIndex(x => x.ItemId == det.ItemId && x.Note == det.Note && x.DetailId == det.DetailId);
            LeftOrder.DetailsBase[index].Quantity -= qty;
            // DetailId is left out of this key, so repeated moves of the same item and price add
            // up in one target line. Example: a line of 3 moved one at a time twice gives left 1
            // and one right line of 2.
            int findInRight = RightOrder.DetailsBase.FindIndex(x => x.ItemId == det.ItemId && x.Note == det.Note && x.Discount == det.Discount && x.PriceOut == det.PriceOut);
            if (findInRight < 0)
            {
                var newDetail = RightOrder.AddNewDetail();
                // RightLocation must be set here; the transfer buttons are enabled only when it
                // is.
                newDetail.LocationId = (int)RightLocation.Id;
                newDetail.ItemId = LeftOrder.DetailsBase[index].ItemId;
                newDetail.ItemName = LeftOrder.DetailsBase[index].ItemName;
                newDetail.ItemGroupId = LeftOrder.DetailsBase[index].ItemGroupId;
                newDetail.Note = LeftOrder.DetailsBase[index].Note;
                newDetail.Quantity = qty;
                newDetail.Lot = LeftOrder.DetailsBase[index].Lot;
                // In merge mode the new line keeps the source lot id; in split mode it is set to
                // 1.
                if (widgetType == PartitionAction.Merge)
                {
                    newDetail.LotId = LeftOrder.DetailsBase[index].LotId;
                }
                else
                {
                    newDetail.LotId = 1;
                }
                newDetail.ReferenceDocumentId = LeftOrder.DetailsBase[index].ReferenceDocumentId;
                newDetail.Discount = LeftOrder.DetailsBase[index].Discount;
                newDetail.DiscountValue = LeftOrder.DetailsBase[index].DiscountValue;
                newDetail.ManualDiscount = LeftOrder.DetailsBase[index].ManualDiscount;
                newDetail.AppliedPriceRules = LeftOrder.DetailsBase[index].AppliedPriceRules;
                newDetail.PromotionForDetailHashCode = LeftOrder.DetailsBase[index].PromotionForDetailHashCode;
                newDetail.VatGroup = LeftOrder.DetailsBase[index].VatGroup;
                // VAT exemption follows the source line's VAT being zero, matching the rule
                // LoadOrder applies to left lines.
                newDetail.SetVATExempt(LeftOrder.DetailsBase[index].VAT.Equals(0d));
                newDetail.PriceIn = LeftOrder.DetailsBase[index].PriceIn;
                newDetail.PriceOut = LeftOrder.DetailsBase[index].PriceOut;
                // The VAT, price and total evaluations run after the prices and VAT settings are
                // copied, in this order.
                newDetail.VATEvaluate();
                newDetail.PriceOutEvaluate();
                newDetail.TotalEvaluate();
                newDetail.TimeStamp = LeftOrder.DetailsBase[index].TimeStamp;
                newDetail.IsPicked = ((RestaurantOrderDetail)LeftOrder.DetailsBase[index]).IsPicked;
            }
            else
            {
                RightOrder.DetailsBase[findInRight].Quantity += qty;
            }
        }

        /// <summary>
        /// Reverse of AddQuantity: the right row's line is found in RightOrder by ItemId, Note and
        /// DetailId and reduced, then the left line with the same ItemId, Note, Discount and
        /// PriceOut is grown or a new one is created. It ends with CalculateOrder.
        /// </summary>
        void DelQuantity(int line, double qty)
        {
            var det = rightEntities[line];
            int indexRight = RightOrder.DetailsBase.FindIndex(x => x.ItemId == det.ItemId && x.Note == det.Note && x.DetailId == det.DetailId);
            RightOrder.DetailsBase[indexRight].Quantity -= qty; 
            // A left line moved out in full keeps its place in LeftOrder.DetailsBase at quantity
            // zero, so it is found here and refilled; for example moving 2 of 2 right and 1 back
            // leaves the original line at 1, visible again.
            int indexLeft = LeftOrder.DetailsBase.FindIndex(x => x.ItemId == det.ItemId && x.Note == det.Note && x.Discount == det.Discount && x.PriceOut == det.PriceOut);
            if (indexLeft < 0)
            {
                var newDetail = LeftOrder.AddNewDetail();
                // A line recreated on the left belongs to the source order's location.
                newDetail.LocationId = (int)LeftOrder.LocationId;
                newDetail.ItemId = RightOrder.DetailsBase[indexRight].ItemId;
                newDetail.ItemName = RightOrder.DetailsBase[indexRight].ItemName;
                newDetail.ItemGroupId = RightOrder.DetailsBase[indexRight].ItemGroupId;
                newDetail.Note = RightOrder.DetailsBase[indexRight].Note;
                newDetail.Quantity = qty;
                newDetail.Lot = RightOrder.DetailsBase[indexRight].Lot;
                if (widgetType == PartitionAction.Merge)
                {
                    newDetail.LotId = RightOrder.DetailsBase[indexRight].LotId;
                }
                else
                {
                    newDetail.LotId = 1;
                }
                newDetail.ReferenceDocumentId = RightOrder.DetailsBase[indexRight].ReferenceDocumentId;
                newDetail.Discount = RightOrder.DetailsBase[indexRight].Discount;
                newDetail.DiscountValue = RightOrder.DetailsBase[indexRight].DiscountValue;
                newDetail.ManualDiscount = RightOrder.DetailsBase[indexRight].ManualDiscount;
                newDetail.AppliedPriceRules = RightOrder.DetailsBase[indexRight].AppliedPriceRules;
                newDetail.PromotionForDetailHashCode = RightOrder.DetailsBase[indexRight].PromotionForDetailHashCode;
                // Exemption is copied from the right line as a flag, not derived from the VAT
                // value as AddQuantity does.
                newDetail.IsVATExempt = RightOrder.DetailsBase[indexRight].IsVATExempt;
                newDetail.VatGroup = RightOrder.DetailsBase[indexRight].VatGroup;
                newDetail.SetVATExempt(RightOrder.DetailsBase[indexRight].IsVATExempt);
                newDetail.PriceIn = RightOrder.DetailsBase[indexRight].PriceIn;
                newDetail.PriceOut = RightOrder.DetailsBase[indexRight].PriceOut;
                newDetail.VATEvaluate();
                newDetail.PriceOutEvaluate();
                newDetail.TotalEvaluate();
            }
            else
            {
                LeftOrder.DetailsBase[indexLeft].Quantity += qty;
            }
            // Handlers still call LoadRows afterwards, which runs CalculateOrder again with the
            // rebuilt grids.
            CalculateOrder();
        }

        /// <summary>
        /// Returns whether RightOrder has any line with a positive quantity; the result is the same
        /// whether OriginalRightOrder is null or not.
        /// </summary>
        bool IsOriginalOrderDiffFromRight()
        {
            var isRightOrderDiff = RightOrder.DetailsBase.FindIndex(x => x.Quantity > 0) >= 0;
            if ((OriginalRightOrder == null) && (isRightOrderDiff))
            {
                return true;
            }
            return isRightOrderDiff;
        }

        /// <summary>
        /// Sets every button's Enabled state from the target and the selections. Add buttons and
        /// Merge need partner and location; Del buttons and Confirm also need something moved;
        /// MergeUndo needs only a positive line in RightOrder.Details. RightUser is not part of
        /// these checks.
        /// </summary>
        void CalculateOrder()
        {
            var rightExist = ((RightPartner != null) && (RightLocation != null));
            var isOriginalOrderDiffFromRight = IsOriginalOrderDiffFromRight();
            btnAddOneQtty.Enabled = rightExist && ((leftGrid.Selection.Count == 1));
            btnAddAllQtty.Enabled = rightExist && ((leftGrid.Selection.Count >= 1));
            btnMerge.Enabled = rightExist;
            btnDelOneQtty.Enabled = rightExist && isOriginalOrderDiffFromRight && (rightGrid.Selection.Count == 1);
            btnDelAllQtty.Enabled = rightExist && isOriginalOrderDiffFromRight && (rightGrid.Selection.Count >= 1);
            btnMergeUndo.Enabled = RightOrder.Details.Where(x => x.Quantity > 0).Count() > 0;
            window.OptionsButton.Enabled = rightExist && isOriginalOrderDiffFromRight;
        }

        /// <summary>
        /// The grids are rebuilt before CalculateOrder, because rebuilding can clear selections
        /// that the button states depend on.
        /// </summary>
        void LoadRows()
        {
            LoadLeftGrid();
            LoadRightGrid();
            CalculateOrder();
        }

        /// <summary>
        /// Asks whether to transfer back. Any answer other than Yes just closes the window; Yes
        /// reloads both orders through ResetInternalData, which closes the window too.
        /// </summary>
        void ButtonCancelHandler(object o, EventArgs args)
        {
            if (Warehouse.Presentation.Dialogs.Message.ShowQuestionDialog(
                Warehouse.Business.Translator.GetString("Close"),
                Warehouse.Business.Translator.GetString("Transfer Back"),
                "Cancel",
                "Transfer",
                MessageButtons.YesNo)
                != ResponseType.Yes)
            {
                CloseWindow();
                return;
            }
            ResetInternalData();
        }

        /// <summary>
        /// Clears both orders' details and loads them again, forgets the existing target order and
        /// closes the window.
        /// </summary>
        void ResetInternalData()
        {
            LeftOrder.ClearDetails(true);
            LeftOrder.LoadDetails();
            RightOrder.ClearDetails(true);
            RightOrder.LoadDetails();
            OriginalRightOrder = null;
            CloseWindow();
        }

        #endregion Private Methods

        #region Window Methods
        /// <summary>
        /// Exposes the window's Close button so callers can attach their own handlers.
        /// </summary>
        public AxisButton HideButton
        {
            get
            {
                return window.HideButton;
            }
        }

        /// <summary>
        /// Starts the window without blocking and then processes UI events until the window reports
        /// a result other than None. It returns true whatever that result is.
        /// </summary>
        public bool RunModal()
        {
            // Smaller screens get the reduced size request instead of the 850 by 505 set in
            // BuildLayout.
            if (ScreenInfo.Height < 600)
                window.SetSizeRequest(600, 480);
            window.Run(false);
            while (window.Result == AxisDialogResult.None)
                PresentationDomain.ProcessUIEvents();
            return true;
        }

        public void ShowWindow()
        {
            window.ShowAll();
        }

        /// <summary>
        /// Closes the window; LoadOrder and ShowWindow reuse the widgets built by BuildLayout.
        /// </summary>
        public void CloseWindow()
        {
            window.KillWindow(false);
        }
        #endregion Window Methods
    }
}
