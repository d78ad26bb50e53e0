/*
 * Edits the SelveTor site settings and a list of stores in a dialog, and writes them back on OK or
 * before a manual synchronization. The site config and all store rows are loaded once into fields
 * when the dialog is created. The list view binds that same list, and the editor below it writes
 * widget changes straight into the selected row held in current; the loading flag stops
 * ShowStore's own widget updates from writing back. Location, stock locations, orders table and
 * payment type are set through picker dialogs rather than change events. Save validates every row,
 * merges delivery cursors from the database, saves config and stores and reschedules the launcher;
 * Synchronize now saves first, then runs SelveTorSync on a worker task and reports into the log
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ValtaTro.ePayment.SelveTor
{
    /// <summary>
    /// Synchronization with the SelveTor site: one site and its periodic synchronization,
    /// and the stores of it. Every store has its own user, location and payment type.
    /// The dialog edits the <see cref="SelveTorStore"/> rows in place and saves them on OK.
    /// </summary>
    public class SelveTorSyncDialog : DialogBase
    {
        /// <summary>
        /// Read once when the dialog is constructed; Save writes the URL, auto flag and interval
        /// back into this same object before committing it.
        /// </summary>
        private readonly SelveTorSyncConfig config = SelveTorSyncConfig.GetConfig();
        /// <summary>
        /// The working copy of every store row. The list view model wraps this list and the editor
        /// mutates its items in place, so nothing reaches the database until Save passes the whole
        /// list to SelveTorStore.SaveAll.
        /// </summary>
        private readonly List<SelveTorStore> stores = SelveTorStore.GetAll();
        /// <summary>
        /// The row shown in the editor, or null when no row is selected; every editing handler
        /// returns early on null.
        /// </summary>
        private SelveTorStore current;
        /// <summary>
        /// True while ShowStore fills the widgets, so FormChanged ignores the change events those
        /// assignments raise.
        /// </summary>
        private bool loading;

        private Gtk.Entry txtUrl;
        private Gtk.CheckButton chkAuto;
        private Gtk.SpinButton spnInterval;
        private ListView grid;
        private Gtk.Entry txtName;
        private Gtk.Entry txtUser;
        private Gtk.Entry txtPassword;
        private Gtk.Button btnLocation;
        private Gtk.Button btnPaymentType;
        private Gtk.CheckButton chkEnabled;
        private Gtk.CheckButton chkRestaurant;
        private Gtk.CheckButton chkOnlyInStock;
        private Gtk.Button btnStockLocations;
        private Gtk.Button btnOrdersTable;
        private Gtk.Box boxRestaurant;
        private Gtk.Box boxStore;
        private Gtk.Button btnAdd;
        private Gtk.Button btnDelete;
        private Gtk.Button btnSync;
        private Gtk.TextView txtLog;

        /// <summary>
        /// Filled from the embedded layout by LoadLocalGlade; everything else in the dialog is
        /// built in code into vboxMain.
        /// </summary>
        [Gtk.Builder.Object]
        protected Gtk.Dialog dlgSelveTorSync;
        [Gtk.Builder.Object]
        protected Gtk.Button btnOK;
        [Gtk.Builder.Object]
        protected Gtk.Button btnCancel;
        [Gtk.Builder.Object]
        protected Gtk.Box vboxMain;

        public SelveTorSyncDialog()
        {
            // Must run before the next lines, which touch btnOK and btnCancel from the loaded
            // layout.
            ComponentHelper.LoadLocalGlade(this, "ValtaTro.ePayment.SelveTor.SelveTorSyncDialog.ui", "dlgSelveTorSync");
            btnOK.SetChildImage(FormHelper.LoadImage("Ok.png"));
            btnCancel.SetChildImage(FormHelper.LoadImage("Cancel.png"));
            Initialize();
        }

        public override Gtk.Dialog DialogControl => dlgSelveTorSync;

        #region Инициализация формы

        protected override void InitializeForm()
        {
            // Everything visible at once, no expanders.
            vboxMain.Spacing = 6;
            vboxMain.MarginStart = vboxMain.MarginEnd = 8;
            vboxMain.MarginTop = 8;

            // SelveTor site.
            Gtk.Grid gridSite = new Gtk.Grid { ColumnSpacing = 8, RowSpacing = 4 };
            txtUrl = new Gtk.Entry
            {
                Name = "txtMarketUrl",
                Hexpand = true,
                Text = config.BaseUrl ?? "",
                PlaceholderText = "https://api.market.example",
            };
            gridSite.Attach(LeftLabel(Translator.GetString("SelveTor address")), 0, 0, 1, 1);
            gridSite.Attach(txtUrl, 1, 0, 2, 1);

            chkAuto = new Gtk.CheckButton(Translator.GetString("Synchronize automatically every")) { Active = config.AutoSync };
            // The spin range holds the interval to 1..1440 minutes; a stored value of 0 or less
            // opens as 1, so Save always writes an interval inside that range.
            spnInterval = new Gtk.SpinButton(1, 1440, 1) { Value = Math.Max(1, config.IntervalMinutes) };
            Gtk.Box boxInterval = new Gtk.Box(Gtk.Orientation.Horizontal, 6);
            boxInterval.Append(spnInterval);
            boxInterval.Append(LeftLabel(Translator.GetString("minutes")));
            // The interval is editable only while auto sync is on. The handler is attached after
            // Active was set in the initializer, so the next line applies the initial state by
            // hand.
            chkAuto.Toggled += (o, e) => spnInterval.Sensitive = chkAuto.Active;
            spnInterval.Sensitive = chkAuto.Active;
            gridSite.Attach(chkAuto, 0, 1, 1, 1);
            gridSite.Attach(boxInterval, 1, 1, 1, 1);
            vboxMain.Append(gridSite);

            // Stores: the list with the add/delete buttons, and the selected store below it.
            Gtk.Label lblStores = LeftLabel("<b>" + Translator.GetString("Stores") + "</b>");
            lblStores.UseMarkup = true;
            lblStores.MarginTop = 8;
            vboxMain.Append(lblStores);

            Gtk.Box boxStores = new Gtk.Box(Gtk.Orientation.Horizontal, 6);
            Gtk.ScrolledWindow scroll = new Gtk.ScrolledWindow { Hexpand = true, HeightRequest = 140 };
            scroll.WidthRequest = 560;
            InitializeGrid();
            scroll.Add(grid);
            boxStores.Append(scroll);

            Gtk.Box boxStoreButtons = new Gtk.Box(Gtk.Orientation.Vertical, 4);
            btnAdd = new Gtk.Button { Name = "btnMarketAddStore", Label = Translator.GetString("Add") };
            btnAdd.SetImage(FormHelper.LoadImage("Add.png"));
            btnAdd.Clicked += (o, e) => AddStore();
            btnDelete = new Gtk.Button { Name = "btnMarketDeleteStore", Label = Translator.GetString("Delete") };
            btnDelete.SetImage(FormHelper.LoadImage("Delete.png"));
            btnDelete.Clicked += (o, e) => DeleteStore();
            boxStoreButtons.Append(btnAdd);
            boxStoreButtons.Append(btnDelete);
            boxStores.Append(boxStoreButtons);
            vboxMain.Append(boxStores);

            Gtk.Grid gridStore = new Gtk.Grid { ColumnSpacing = 8, RowSpacing = 4 };
            txtName = new Gtk.Entry { Name = "txtMarketStoreName", Hexpand = true };
            txtUser = new Gtk.Entry { Name = "txtMarketUser", Hexpand = true, PlaceholderText = Translator.GetString("E-mail of the SelveTor user") };
            // Visibility false masks the typed password.
            txtPassword = new Gtk.Entry { Name = "txtMarketPassword", Hexpand = true, Visibility = false };
            btnLocation = new Gtk.Button { Name = "btnMarketLocation", Hexpand = true, Label = "..." };
            btnPaymentType = new Gtk.Button { Name = "btnMarketPaymentType", Hexpand = true, Label = "..." };
            chkEnabled = new Gtk.CheckButton(Translator.GetString("Enabled"));
            gridStore.Attach(LeftLabel(Translator.GetString("Name")), 0, 0, 1, 1);
            gridStore.Attach(txtName, 1, 0, 1, 1);
            gridStore.Attach(LeftLabel(Translator.GetString("User")), 0, 1, 1, 1);
            gridStore.Attach(txtUser, 1, 1, 1, 1);
            gridStore.Attach(LeftLabel(Translator.GetString("Password")), 0, 2, 1, 1);
            gridStore.Attach(txtPassword, 1, 2, 1, 1);
            gridStore.Attach(LeftLabel(Translator.GetString("Location")), 0, 3, 1, 1);
            gridStore.Attach(btnLocation, 1, 3, 1, 1);

            // Stock from more locations than the store's own one.
            btnStockLocations = new Gtk.Button { Name = "btnMarketStockLocations", Hexpand = true, Label = "..." };
            // Clearing empties the extra list, so the store offers stock from its own location
            // only.
            Gtk.Button btnClearStock = new Gtk.Button { Name = "btnMarketClearStock", Label = "×", TooltipText = Translator.GetString("Only the main location") };
            btnClearStock.Clicked += (o, e) => ClearStockLocations();
            Gtk.Box boxStockLocations = new Gtk.Box(Gtk.Orientation.Horizontal, 4) { Hexpand = true };
            boxStockLocations.Append(btnStockLocations);
            boxStockLocations.Append(btnClearStock);
            gridStore.Attach(LeftLabel(Translator.GetString("Stock also from")), 0, 4, 1, 1);
            gridStore.Attach(boxStockLocations, 1, 4, 1, 1);

            chkOnlyInStock = new Gtk.CheckButton(Translator.GetString("Only products in stock (non-inventory items always)")) { Name = "chkMarketOnlyInStock" };
            gridStore.Attach(chkOnlyInStock, 1, 5, 1, 1);

            gridStore.Attach(LeftLabel(Translator.GetString("Payment type")), 0, 6, 1, 1);
            gridStore.Attach(btnPaymentType, 1, 6, 1, 1);
            gridStore.Attach(chkEnabled, 1, 7, 1, 1);

            chkRestaurant = new Gtk.CheckButton(Translator.GetString("Restaurant: new orders go to the restaurant screen instead of entering as sales")) { Name = "chkMarketRestaurant" };
            gridStore.Attach(chkRestaurant, 1, 8, 1, 1);

            // Restaurant mode: the table the restaurant screen shows the online orders at.
            btnOrdersTable = new Gtk.Button { Name = "btnMarketOrdersTable", Hexpand = true, Label = "..." };
            Gtk.Grid gridRestaurant = new Gtk.Grid { ColumnSpacing = 8, RowSpacing = 4 };
            gridRestaurant.Attach(LeftLabel(Translator.GetString("Online orders table")), 0, 0, 1, 1);
            gridRestaurant.Attach(btnOrdersTable, 1, 0, 1, 1);
            boxRestaurant = new Gtk.Box(Gtk.Orientation.Vertical, 0) { MarginTop = 4 };
            boxRestaurant.Append(gridRestaurant);

            boxStore = new Gtk.Box(Gtk.Orientation.Vertical, 0);
            boxStore.Append(gridStore);
            boxStore.Append(boxRestaurant);
            vboxMain.Append(boxStore);

            // Only these text and check widgets report through FormChanged; location, stock
            // locations, orders table and payment type are written by their picker handlers
            // instead.
            txtName.Changed += (o, e) => FormChanged();
            txtUser.Changed += (o, e) => FormChanged();
            txtPassword.Changed += (o, e) => FormChanged();
            chkEnabled.Toggled += (o, e) => FormChanged();
            chkOnlyInStock.Toggled += (o, e) => FormChanged();
            btnStockLocations.Clicked += (o, e) => ChooseStockLocations();
            // Restaurant mode shows the orders-table row and hides it otherwise; the same flag
            // decides in Validate whether a payment type or an orders table is required.
            chkRestaurant.Toggled += (o, e) =>
            {
                boxRestaurant.Visible = chkRestaurant.Active;
                FormChanged();
            };
            btnOrdersTable.Clicked += (o, e) => ChooseOrdersTable();
            btnLocation.Clicked += (o, e) => ChooseLocation();
            btnPaymentType.Clicked += (o, e) => ChoosePaymentType();

            // Synchronization and its log.
            btnSync = new Gtk.Button { Name = "btnMarketSyncNow", Label = Translator.GetString("Synchronize now"), Halign = Gtk.Align.Start, MarginTop = 8 };
            btnSync.SetImage(FormHelper.LoadImage("Refresh.png"));
            btnSync.Clicked += (o, e) => SyncNow();
            vboxMain.Append(btnSync);

            // Read-only output, filled only through Log.
            txtLog = new Gtk.TextView { Name = "txtMarketLog", Editable = false, WrapMode = Gtk.WrapMode.WordChar, CursorVisible = false };
            Gtk.ScrolledWindow scrollLog = new Gtk.ScrolledWindow { HeightRequest = 120, Vexpand = true };
            scrollLog.Add(txtLog);
            vboxMain.Append(scrollLog);

            // ShowAll would make boxRestaurant visible whatever the mode, so the first store is
            // shown only afterwards, letting ShowStore set its real visibility.
            vboxMain.ShowAll();

            base.InitializeForm();
            InitializeFormStrings();
            // Opens on the first store; with no stores RefreshGrid passes null to ShowStore, which
            // disables the editor and Delete.
            RefreshGrid(stores.FirstOrDefault());
        }

        protected override void InitializeFormStrings()
        {
            dlgSelveTorSync.Title = Translator.GetString("SelveTor synchronization");
            btnOK.SetChildLabelText(Translator.GetString("OK"));
            btnCancel.SetChildLabelText(Translator.GetString("Cancel"));
        }

        private static Gtk.Label LeftLabel(string text)
        {
            return new Gtk.Label(text) { Xalign = 0 };
        }

        private void InitializeGrid()
        {
            // Every cell is read-only; all editing happens in the form below the list.
            grid = new ListView
            {
                AllowSelect = true,
                CellsFucusable = false,
                ManualFucusChange = true,
                RulesHint = true,
            };
            ColumnController columnController = new ColumnController();
            columnController.Add(new Column(Translator.GetString("Name"), new CellText("Name") { IsEditable = false }, 1));
            columnController.Add(new Column(Translator.GetString("User"), new CellText("User") { IsEditable = false }, 1));
            columnController.Add(new Column(Translator.GetString("Location"), new CellText("LocationName") { IsEditable = false }, 1));
            columnController.Add(new Column(Translator.GetString("Payment type"), new CellText("PaymentTypeName") { IsEditable = false }, 1));
            // Cells read row properties by name; Mode and Enabled get narrower width weights (0.7
            // and 0.5 against 1).
            columnController.Add(new Column(Translator.GetString("Mode"), new CellText("ModeText") { IsEditable = false }, 0.7));
            columnController.Add(new Column(Translator.GetString("Enabled"), new CellText("EnabledText") { IsEditable = false }, 0.5));
            grid.ColumnController = columnController;
            // Selection changes are the path by which a chosen row reaches the editor.
            grid.Selection.Changed += (o, e) => SelectionChanged();
        }

        private void RefreshGrid(SelveTorStore select)
        {
            // A new model over the same list is built each time a row is added or removed, so the
            // view picks up the changed count.
            grid.Model = new BindingListModel(stores);
            // Looks the row up by reference in stores. When found, filling the editor is left to
            // SelectionChanged through the selection; a null or missing row clears the editor
            // directly.
            int index = select == null ? -1 : stores.IndexOf(select);
            if (index >= 0) {
                grid.Selection.Select(index);
            } else {
                ShowStore(null);
            }
        }

        /// <summary>
        /// The selected row changed — show it in the editor below the list.
        /// </summary>
        private void SelectionChanged()
        {
            // Takes the first selected position and bounds-checks it against stores, so an empty
            // or stale selection shows no store instead of indexing out of range.
            int position = grid.Selection.Count > 0 ? grid.Selection[0] : -1;
            ShowStore(position >= 0 && position < stores.Count ? stores[position] : null);
        }

        private void ShowStore(SelveTorStore store)
        {
            // current is switched before the widgets are filled. Without the loading flag, setting
            // txtName.Text would fire FormChanged while txtUser and txtPassword still showed the
            // previous store, copying that store's user and password into the new one.
            current = store;
            loading = true;
            try {
                // With no store the whole editor and the Delete button are disabled, backing up
                // the null checks in the handlers.
                boxStore.Sensitive = store != null;
                btnDelete.Sensitive = store != null;
                txtName.Text = store?.Name ?? "";
                txtUser.Text = store?.User ?? "";
                txtPassword.Text = store?.Password ?? "";
                // Comparing with true turns a null store into unchecked.
                chkEnabled.Active = store?.Enabled == true;
                btnLocation.Label = string.IsNullOrEmpty(store?.LocationName) ? "..." : store.LocationName;
                btnPaymentType.Label = string.IsNullOrEmpty(store?.PaymentTypeName) ? "..." : store.PaymentTypeName;
                chkRestaurant.Active = store?.RestaurantMode == true;
                chkOnlyInStock.Active = store?.OnlyInStock == true;
                ShowStockLocations();
                // Set explicitly because the Toggled handler that normally sets it does not run
                // when Active keeps its value, and ShowAll has already made the box visible.
                boxRestaurant.Visible = chkRestaurant.Active;
                btnOrdersTable.Label = string.IsNullOrEmpty(store?.OrdersTableName) ? "..." : store.OrdersTableName;
            } finally {
                loading = false;
            }
        }

        /// <summary>
        /// The selected store's form changed — track it on the selected row.
        /// </summary>
        private void FormChanged()
        {
            if (loading || current == null) {
                return;
            }
            // Name and user are trimmed as typed; the password is kept exactly as entered.
            current.Name = txtName.Text.Trim();
            current.User = txtUser.Text.Trim();
            current.Password = txtPassword.Text;
            current.Enabled = chkEnabled.Active;
            current.RestaurantMode = chkRestaurant.Active;
            current.OnlyInStock = chkOnlyInStock.Active;
            // Redraws the list so the row reflects the edit without rebuilding the model.
            grid.QueueDraw();
        }

        private void AddStore()
        {
            // The default name counts existing rows: with two stores the new one is named "Store
            // 3". After a deletion that number can repeat an existing name, which Validate then
            // reports as a duplicate.
            SelveTorStore store = new SelveTorStore
            {
                Name = string.Format(Translator.GetString("Store {0}"), stores.Count + 1),
                PaymentTypeId = SelveTorXmlConfig.GetConfig().PaymentTypeId,
            };
            stores.Add(store);
            RefreshGrid(store);
            // Focus moves to the name field so the default name can be replaced at once.
            txtName.GrabFocus();
        }

        private void DeleteStore()
        {
            if (current == null) {
                return;
            }
            // Nothing is removed unless the user answers Yes.
            if (Message.ShowDialog(Translator.GetString("Delete store"), null,
                string.Format(Translator.GetString("Do you want to delete the store \"{0}\"?"), current.Name),
                "Question.png", MessageButtons.YesNo) != Gtk.ResponseType.Yes) {
                return;
            }
            // Removal is only in memory until Save; afterwards the first remaining store is
            // selected, or the editor cleared when none remain.
            stores.Remove(current);
            RefreshGrid(stores.FirstOrDefault());
        }

        #endregion

        #region Выбор объектов

        private void ChooseLocation()
        {
            if (current == null) {
                return;
            }
            // The current id is passed only when positive, otherwise null; a cancelled dialog or
            // an empty selection leaves the store unchanged.
            using (ChooseEditLocation dialog = new ChooseEditLocation(true, current.LocationId > 0 ? current.LocationId : (long?)null)) {
                if (dialog.Run() != Gtk.ResponseType.Ok || dialog.SelectedItems.Length == 0) {
                    return;
                }
                // Only the first selected item is used. The button and the list then show the name
                // read back from the store.
                current.LocationId = dialog.SelectedItems[0].Id;
                btnLocation.Label = current.LocationName;
                grid.QueueDraw();
            }
        }

        private void ShowStockLocations()
        {
            // No store, or an empty StockLocationsText, shows the main-location-only caption.
            string text = current?.StockLocationsText ?? "";
            btnStockLocations.Label = text.Length > 0 ? text : Translator.GetString("Only the main location");
        }

        /// <summary>
        /// Choose additional locations whose stock the online store offers (several at once).
        /// </summary>
        private void ChooseStockLocations()
        {
            if (current == null) {
                return;
            }
            // No current value is passed, so each pick replaces the whole extra list rather than
            // adding to it.
            using (ChooseEditLocation dialog = new ChooseEditLocation(true, null)) {
                if (dialog.Run() != Gtk.ResponseType.Ok || dialog.SelectedItems.Length == 0) {
                    return;
                }
                // The store's own location is dropped and repeats removed: picking 3, 5, 5 and 2
                // for a store at location 3 stores [5, 2]. Picking only the store's own location
                // leaves an empty list, shown as main location only.
                current.StockLocationIds = dialog.SelectedItems.Select(l => l.Id).Where(id => id != current.LocationId).Distinct().ToList();
                ShowStockLocations();
            }
        }

        private void ClearStockLocations()
        {
            if (current == null) {
                return;
            }
            // Replaced by a new empty list rather than null.
            current.StockLocationIds = new List<long>();
            ShowStockLocations();
        }

        private void ChooseOrdersTable()
        {
            if (current == null) {
                return;
            }
            // Tables are picked with the same location chooser; no grid redraw follows because the
            // list has no table column.
            using (ChooseEditLocation dialog = new ChooseEditLocation(true, current.OrdersTableId > 0 ? current.OrdersTableId : (long?)null)) {
                if (dialog.Run() != Gtk.ResponseType.Ok || dialog.SelectedItems.Length == 0) {
                    return;
                }
                current.OrdersTableId = dialog.SelectedItems[0].Id;
                btnOrdersTable.Label = current.OrdersTableName;
            }
        }

        private void ChoosePaymentType()
        {
            if (current == null) {
                return;
            }
            // Unlike ChooseLocation, no current value is handed to the picker.
            using (ChooseEditPaymentType dialog = new ChooseEditPaymentType(true, "")) {
                if (dialog.Run() != Gtk.ResponseType.Ok || dialog.SelectedItems.Length == 0) {
                    return;
                }
                current.PaymentTypeId = dialog.SelectedItems[0].Id;
                btnPaymentType.Label = current.PaymentTypeName;
                grid.QueueDraw();
            }
        }

        #endregion

        #region Сохранение

        /// <summary>
        /// Проверка данных формы; возвращает текст ошибки или null, если всё заполнено
        /// </summary>
        private string Validate()
        {
            // The site address is required only when there is at least one store, so an empty
            // store list saves with a blank address.
            if (stores.Count > 0 && string.IsNullOrWhiteSpace(txtUrl.Text)) {
                return Translator.GetString("Enter the SelveTor address.");
            }
            // Rows are checked in list order and the first failing check is returned, so the user
            // sees one message at a time.
            foreach (SelveTorStore store in stores) {
                string label = string.IsNullOrWhiteSpace(store.Name) ? "?" : store.Name;
                if (string.IsNullOrWhiteSpace(store.Name)) {
                    return Translator.GetString("Every store needs a name.");
                }
                if (string.IsNullOrWhiteSpace(store.User) || string.IsNullOrEmpty(store.Password)) {
                    return string.Format(Translator.GetString("Enter the user and password of the store \"{0}\"."), label);
                }
                // A location id the location cache cannot resolve, such as 0 on a newly added
                // store, fails here.
                if (Location.Cache.GetById(store.LocationId) == null) {
                    return string.Format(Translator.GetString("Choose the location of the store \"{0}\"."), label);
                }
                // A payment type is required only for stores that enter orders as sales;
                // restaurant stores need an orders table instead.
                if (!store.RestaurantMode && (store.PaymentTypeId <= 0 || PaymentType.Cache.GetById(store.PaymentTypeId) == null)) {
                    return string.Format(Translator.GetString("Choose the payment type of the store \"{0}\"."), label);
                }
                if (store.RestaurantMode && Location.Cache.GetById(store.OrdersTableId) == null) {
                    return string.Format(Translator.GetString("Choose the online orders table of the store \"{0}\"."), label);
                }
            }
            // Names compare trimmed and case-insensitively, so "Main" and " main " collide. This
            // runs after the loop, so every name is already known to be non-blank.
            if (stores.GroupBy(s => s.Name.Trim(), StringComparer.OrdinalIgnoreCase).FirstOrDefault(g => g.Count() > 1) is { } dupName) {
                return string.Format(Translator.GetString("There are two stores named \"{0}\"."), dupName.Key);
            }
            // Each location may belong to one store only; the loop above has already confirmed
            // that every LocationId resolves.
            if (stores.GroupBy(s => s.LocationId).FirstOrDefault(g => g.Count() > 1) is { } dupLocation) {
                return string.Format(Translator.GetString("Two stores use the location \"{0}\"."), dupLocation.First().LocationName);
            }
            return null;
        }

        /// <summary>
        /// Save the site settings and the stores to the database
        /// </summary>
        private bool Save()
        {
            // Nothing is written unless validation passes; the error is shown as information and
            // the caller keeps the dialog open.
            string error = Validate();
            if (error != null) {
                MessageError.ShowDialog(error, ErrorSeverity.Information, null, MessageButtons.Ok);
                return false;
            }
            config.BaseUrl = txtUrl.Text.Trim();
            config.AutoSync = chkAuto.Active;
            config.IntervalMinutes = spnInterval.ValueAsInt;
            // The site settings are committed first, on their own, before the stores are touched.
            config.CommitChanges();

            // The runner may have delivered something while the dialog was open — keep its
            // cursors, so the changes here won't redeliver anything already delivered.
            List<SelveTorStore> savedStores = SelveTorStore.GetAll();
            foreach (SelveTorStore store in stores) {
                // Rows are matched by name ignoring case, and the cursor only moves forward: a
                // later LastDelivered in the database replaces the one here, an earlier one is
                // ignored. A store renamed in the dialog finds no match and keeps its own value.
                SelveTorStore saved = savedStores.FirstOrDefault(s => string.Equals(s.Name, store.Name, StringComparison.OrdinalIgnoreCase));
                if (saved != null && saved.LastDelivered > store.LastDelivered) {
                    store.LastDelivered = saved.LastDelivered;
                }
            }
            SelveTorStore.SaveAll(stores);
            // Called only after both the settings and the stores are saved.
            SelveTorSyncLauncher.Reschedule();
            return true;
        }

        #endregion

        #region Ручная синхронизация

        /// <summary>
        /// Save the stores, and run the synchronization of every enabled store
        /// </summary>
        private void SyncNow()
        {
            // Synchronization always runs on saved data: an invalid form stops here, and a valid
            // one is committed first, so Cancel afterwards does not undo it.
            if (!Save()) {
                return;
            }
            // SyncAllAsync can still report a running synchronization by returning null, which the
            // callback below logs with the same message.
            if (SelveTorSync.IsRunning) {
                Log(Translator.GetString("A synchronization is already running."));
                return;
            }
            // Sync and OK stay disabled until the callback below re-enables them, so OK cannot
            // save over the rows while the task runs; the log starts empty for each run.
            btnSync.Sensitive = btnOK.Sensitive = false;
            txtLog.Buffer.Text = "";
            UiProgress progress = new UiProgress(Log);
            // The synchronization runs on a thread-pool task; widgets are touched only inside the
            // callback passed to UiProgress.OnUi.
            Task.Run(async () =>
            {
                List<SelveTorStoreResult> results = null;
                Exception error = null;
                try {
                    // Exceptions are caught and carried out of the try, so the buttons are
                    // re-enabled after a failure too.
                    results = await SelveTorSync.SyncAllAsync(progress);
                } catch (Exception e) {
                    error = e;
                }
                UiProgress.OnUi(() =>
                {
                    // An exception shows its message, null results mean a run was already in
                    // progress, and an empty list means no store is enabled.
                    if (error != null) {
                        Log(error.Message);
                    } else if (results == null) {
                        Log(Translator.GetString("A synchronization is already running."));
                    } else if (results.Count == 0) {
                        Log(Translator.GetString("There are no enabled stores."));
                    } else {
                        Log(Translator.GetString("Done."));
                    }
                    // What was synchronized meanwhile moved the cursors — keep the rows fresh.
                    List<SelveTorStore> freshStores = SelveTorStore.GetAll();
                    foreach (SelveTorStore store in stores) {
                        // Only LastDelivered is refreshed, matched by exact name; other edits in
                        // the rows are kept, and a row with no saved match keeps its cursor.
                        store.LastDelivered = freshStores.FirstOrDefault(f => f.Name == store.Name)?.LastDelivered ?? store.LastDelivered;
                    }
                    btnSync.Sensitive = btnOK.Sensitive = true;
                });
            });
        }

        private void Log(string text)
        {
            // Appends at the end, putting a newline before every entry but the first, then scrolls
            // to the new end; the end iterator is fetched again after Insert before scrolling.
            Gtk.TextBuffer buffer = txtLog.Buffer;
            Gtk.TextIter end = buffer.EndIter;
            buffer.Insert(ref end, (buffer.CharCount > 0 ? "\n" : "") + text);
            end = buffer.EndIter;
            txtLog.ScrollToIter(end, 0, false, 0, 0);
        }

        #endregion

        #region Обработчики

        [UsedImplicitly]
        protected void btnOK_Clicked(object o, EventArgs args)
        {
            // The dialog closes only after a successful Save; on a validation error it stays open
            // with the edits intact.
            if (Save()) {
                dlgSelveTorSync.Respond(Gtk.ResponseType.Ok);
            }
        }

        [UsedImplicitly]
        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            // Closes without saving, dropping in-memory edits; anything already saved by
            // Synchronize now stays saved.
            dlgSelveTorSync.Respond(Gtk.ResponseType.Cancel);
        }

        #endregion
    }
}
