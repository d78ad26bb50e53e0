/*
 * Builds the restaurant sales window and wires its parts together. The constructor loads the
 * restaurant profile and publishes it, the shift settings, the price-rule services and the window
 * itself into RestaurantSession and AppState. It then creates the search toolbar, items grid,
 * reservations, locations, orders panel, guest desk and split dialog, hooks up their events, and
 * calls base.Build() once all of them exist. Repeating GLib timers drive the guest desk, the
 * orders and, when the profile sets it, the location status. LoadElements subscribes to barcode
 * scans and packs the order column, a separator and the item area into mainWidget.
 */
using System;
using System.Collections.Generic;
using ValtaTro.Addins;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant.Combo;
using gtkWidget = Gtk.Widget;
using Warehouse.Presentation;

namespace Restaurant
{
    public partial class EntityPicker : MainWindowBase
    {
        #region Variaveis

        private bool isRunning;
        private bool keepRuning;

        /// <summary>
        /// Filled once in the constructor from the add-in manager, after every widget is created
        /// and before base.Build().
        /// </summary>
        private readonly object[] bottleOpeningExtenders;

        #region Componentes

        protected Menu menuBtnSaveOrder;
        protected Label lblAmount;
        protected Label lblTotal;
        protected Label lblDiscountValue;
        protected AxisGroupList ordersWidget;

        protected AxisButton btnNewOrder;
        protected AxisButton btnSaveOrder;
        protected AxisButton btnSplitOrder;
        protected AxisButton btnOpenBottle;

        private AxisButton btnMergeMoveOrder;
        private AxisButton btnCancelOrder;
        private AxisButton btnPrintReceipt;
        private AxisButton btnOpenCashDrawer;
        private AxisButton btnReservations;
        private AxisButton btnReloadOrders;
        private AxisButton btnTransferOrder;
        private AxisButton btnChargeToRoom;

        protected RestaurantOrderPanel stOrders;
        private GuestRequestPanel guestDesk;
        protected LocationPicker stLocations;
        protected OrderSplitDialog stSplitWidget;
        protected ReservationScheduler stReservations;
        protected RestaurantProfile restaurantProfile;
        private readonly ItemSearchPanel stSearchToolbar;
        protected ReservationEditor stReservationsWidget;
        protected ReservationChooser chooseEditReservationsWindow;
        private bool pendingCompletionAcknowledged;
        private GLib.TimeoutHandler refreshHandler;
        private bool ordersRefreshInFlight;

        #endregion Componentes

        #region Dados

        public override string HelpFile => "Restaurant/WbpRestaurant.htm";

        #endregion Dados

        #endregion Variaveis

        #region Propriedades
        /// <summary>
        /// Static, so it is shared by every instance; it can only be set inside this class, and the
        /// constructor resets it to an empty string.
        /// </summary>
        public static string Note { get; private set; }
        public static double Quantity { get; set; }
        public static ComboSelection Combo { get; set; }

        public List<AxisBaseButton> Buttons => buttons;
        public ItemsGrid StItems => stItems;
        public RestaurantOrderPanel StOrders => stOrders;
        public GuestRequestPanel GuestDesk => guestDesk;
        public LocationPicker StLocations => stLocations;
        public ReservationScheduler StReservations => stReservations;
        public AxisGroupList OrdersWidget => ordersWidget;
        public ReservationChooser ChooseEditReservationsWindow => chooseEditReservationsWindow;
        #endregion Propriedades

        #region Construtores

        public EntityPicker()
        {
            collectOperationData = new List<Warehouse.Business.Devices.ICollectOperationData>();
            canUseLocationIdWarning = new Dictionary<long, bool>();
            isRunning = true;
            keepRuning = true;
            // Quantity and Note are static, so creating a new window clears values left behind by
            // an earlier one.
            Quantity = -1;
            Note = string.Empty;
            restaurantProfile = new RestaurantProfile().LoadCurrentProfile();
            // When the database holds no profiles, the profile just loaded is committed and then
            // loaded again, so the session works with the stored copy.
            if (CustomConfig.GetAllProfiles(Warehouse.Data.Settings.Database).Length == 0)
            {
                restaurantProfile.CommitChanges();
                restaurantProfile = restaurantProfile.LoadCurrentProfile();
            }

            RestaurantSession.RestaurantProfile = restaurantProfile;

            //Shift Settings Profile
            RestaurantSession.ShiftSettingProfile = Warehouse.Business.Entities.ShiftSettingsProfileDB.CurrentProfile(true);

            //Shift Settings Global
            RestaurantSession.ShiftSettingsGlobal = Warehouse.Business.Entities.ShiftSettingsGlobalDB.CurrentProfile(true);

            // Partners shown are limited to the group whose key the profile stores.
            partnersGroupId = restaurantProfile.PartnersGroupToShow.Key;

            ordersWidget = new AxisGroupList();
            // Changing the current group in ordersWidget reloads that group's orders through
            // ReloadOrdersForGroup.
            ordersWidget.CurrentChanged += ReloadOrdersForGroup;

            AppState.WbpRestaurant = this;

            RestaurantSession.PriceRulesOnSale = new AccessRestrictions.OperationPriceRuleService<Warehouse.Business.Operations.Sale, SaleDetail>();
            RestaurantSession.PriceRulesOnOrder = new AccessRestrictions.OperationPriceRuleService<RestaurantOrder, RestaurantOrderDetail>();

            // Runs only after both the sale and the order price-rule services are assigned to the
            // session.
            RestaurantSession.LoadPriceRules();

            stSearchToolbar = new ItemSearchPanel(true);
            stSearchToolbar.ItemSelected += AddScannedItem;
            stSearchToolbar.PartnerSelected += OnPartnerChosen;
            stSearchToolbar.ShiftClick += ShiftLocationClicked;

            // Grid columns and rows, availability checks, the discount location and hidden groups
            // all come from the profile.
            stItems = new ItemsGrid((uint)restaurantProfile.ItemsGridWidth, (uint)restaurantProfile.ItemsGridHeight)
            {
                CheckAvailability = restaurantProfile.CheckAvailability,
                DiscountLocationId = restaurantProfile.DiscountFromLocation.Key,
                ItemsGroupsToHide = restaurantProfile.ItemsGroupsToHide,
                WbpType = ItemsViewType.Restaurant
            };
            stItems.CurrentItemClicked += AddScannedItem;
            // A normal click adds the item directly, while a long click goes through
            // AddItemWithDialog.
            stItems.CurrentItemLongClicked += AddItemWithDialog;
            // Switching item groups clears the search toolbar's filter.
            stItems.ItemsGroupChanged += stSearchToolbar.ClearFilter;
            // The group editor opens on a long click only for users with the EditModifiers right.
            if (AccessRights.HasAccess(AccessRights.EditModifiers))
            {
                stItems.GroupButtonLongClicked += OpenGroupEditor;
            }

            //Reservations
            stReservations = new ReservationScheduler();

            AppState.Reservations = stReservations;

            //StLocations
            stLocations = new LocationPicker();
            // LocationChosen gets a second handler at the split dialog below, so a single location
            // choice reaches both.
            stLocations.LocationChosen += SelectOrderGroup;

            //Reservations window
            stReservationsWidget = new ReservationEditor { IsActive = false };
            // The reservation editor starts inactive and closed, and is shared through AppState.
            stReservationsWidget.CloseWindow();
            AppState.ReservationsWidget = stReservationsWidget;

            //Orders
            stOrders = new RestaurantOrderPanel();
            stOrders.OrderChanged += OnOrdersSelectionChanged;
            stOrders.DetailButtonClicked += OnOrdersSelectionGuarded;
            stOrders.DetailStepRequested += StOrdersDetailStepRequested;
            stOrders.DetailDropRequested += OnRemoveDetailRequested;
            // All four order handlers are attached before the first refresh.
            stOrders.RefreshOrders();

            guestDesk = new GuestRequestPanel(this);

            // Every 5000 ms GLib calls GuestDeskIdleTick, which keeps the timer alive for as long
            // as it returns true.
            GLib.Timeout.Add(5000, GuestDeskIdleTick);

            // Split Order
            stSplitWidget = new OrderSplitDialog(validatorSplitOrderAddins);
            // The split dialog starts closed but shares OrderChanged handling with the main orders
            // panel.
            stSplitWidget.CloseWindow();
            stSplitWidget.OrderChanged += OnOrdersSelectionChanged;
            stLocations.LocationChosen += stSplitWidget.LocationChosen;

            bottleOpeningExtenders = AddinManager.GetExtensionObjects(Warehouse.Data.Settings.Business);

            // Runs only after every component above exists.
            base.Build();

            // The location status timer is set up only when LocationsStatusRefresh is positive.
            // The handler is kept in refreshHandler, and GetRefreshInterval supplies the period.
            if (restaurantProfile.LocationsStatusRefresh > 0)
            {
                refreshHandler = new GLib.TimeoutHandler(RefreshTick);
                GLib.Timeout.Add(GetRefreshInterval(), refreshHandler);
            }

            // The orders timer fires every 30 * 1000 = 30000 ms.
            GLib.Timeout.Add(30 * 1000, OrdersIdleTick);

            Warehouse.Business.Entities.ItemsGroup.Cache.EnsureCompleteLoad();
            // The window is published to the session last, once construction is complete.
            RestaurantSession.WbpRestaurant = this;
        }

        #endregion Construtores

        #region Métodos Privados

        /// <summary>
        /// Both collections are created empty in the constructor.
        /// </summary>
        private readonly IList<Warehouse.Business.Devices.ICollectOperationData> collectOperationData;
        private readonly Dictionary<long, bool> canUseLocationIdWarning;

        protected override void LoadElements()
        {
            // The handler is added to a static event, so every call of LoadElements adds one more
            // subscription.
            Warehouse.Presentation.PresentationDomain.BarcodeRecognized += OnBarcodeScanned;
            base.LoadElements();
            //Orders
            Box orderDetailBox = new Box(Orientation.Vertical, 0);

            double scale = Warehouse.Presentation.PresentationDomain.ScreenRetinaScale;
            // Integer division picks the order column width. For example, a width of 800 gives
            // 8000 / 35 = 228, so 300; 1024 gives 292, so 350; 1280 gives 365, so 400. Each width
            // is multiplied by the retina scale.
            if ((10 * RestaurantSession.ScreenWidth) / 35 < 250)
            {
                orderDetailBox.SetSizeRequest((int)(300 * scale), -1);
            }
            else if ((10 * RestaurantSession.ScreenWidth) / 35 < 350)
            {
                orderDetailBox.SetSizeRequest((int)(350 * scale), -1);
            }
            else
            {
                orderDetailBox.SetSizeRequest((int)(400 * scale), -1);
            }
            // From top to bottom: the first button group, the guest desk banner, the orders list
            // (the only part that expands) and the second button group.
            orderDetailBox.PackStart(CreateButtonGroup(), false, false, 0);
            orderDetailBox.PackStart(guestDesk.Banner, false, false, 0);
            orderDetailBox.PackStart(stOrders.ScrolledWindow, true, true, 0);
            orderDetailBox.PackStart(BuildButtonGroup(), false, false, 0);
            AxisSurfaces.Set(orderDetailBox, AxisSurface.OrderTree);

            //GRUPOS
            Box leftBox = new Box(Orientation.Vertical, 0);

            itemsContainer.PackStart(stItems.ItemsView, true, true, 0);
            itemsContainer.PackStartClassic(stItems.BuildSortBar(buttons), false, false, 3);
            // Group buttons are 30 high on screens under 600 pixels tall, otherwise 36 on compact
            // screens and 45 elsewhere. Their width is ScreenWidth / 7, for example 1024 / 7 =
            // 146.
            int buttonSize = Warehouse.Component.ScreenInfo.Height < 600 ? 30 : (RestaurantSession.CompactScreen ? 36 : 45);
            foreach (AxisButton b in stItems.BuildGroupButtons(RestaurantSession.ScreenWidth / 7, buttonSize))
            {
                AddToItemsRail(b);
            }

            AxisGroup moreCommands = new AxisGroup();
            moreCommands.Add(CommandsMoreOption());
            AxisGroup moreCommandsBox = moreCommands;
            // The more-commands group is held to 70 scaled pixels wide so the search toolbar takes
            // the rest of the row.
            moreCommandsBox.SetSizeRequest((int)(70 * scale), -1);

            Box searchAndMoreOptionsbox = new Box(Orientation.Horizontal, 2);
            searchAndMoreOptionsbox.PackStart(stSearchToolbar.Container, true, true, 0);
            searchAndMoreOptionsbox.PackStart(moreCommandsBox, false, false, 0);

            leftBox.PackStart(searchAndMoreOptionsbox, false, true, 0);
            leftBox.PackStart(new Separator(Orientation.Horizontal), false, false, 0);
            leftBox.PackStart(itemsGroupTabs, true, true, 0);

            Separator sparator = new Separator(Orientation.Vertical);
            sparator.SetSizeRequest(2, -1);
            //main
            mainWidget.PackStart(orderDetailBox, false, false, 0);
            mainWidget.PackStart(sparator, false, false, 0);
            mainWidget.PackStartClassic(leftBox, true, true, 3);
            Add(mainWidget);
            mainWidget.ShowAll();
            ShowAll();
            // The first order group is selected only when ordersWidget has any children.
            if (ordersWidget.Children.Length > 0)
            {
                ordersWidget.SelectGroup(ordersWidget.Children[0], false);
            }

            // Called directly to bring the order views in line with the current group, even when
            // no group is selected.
            OnOrdersSelectionChanged(ordersWidget.Current(), new EventArgs());

            //ShortCutButton
            foreach (AxisBaseButton b in buttons)
            {
                // Each button's tooltip shows its shortcut from the main accelerator group, looked
                // up by the button's name.
                RestaurantSession.SetShortcutTooltip(b, Warehouse.Presentation.FrmMain.AccelGroup, b.Name);
            }
            // The items grid is refreshed only after the whole layout is shown.
            stItems.Refresh();
        }

        #endregion Métodos Privados
    }
}
