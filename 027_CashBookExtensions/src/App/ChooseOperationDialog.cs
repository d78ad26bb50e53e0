/*
 * Shows a dialog for picking existing operations of one "from" operation type within a date range,
 * together with a target operation type and an annul flag. InitializeForm loads the Glade layout
 * and restores the last date and type filters saved in DocumentQueryState under queryStateKey. It
 * fills both type combos from the user's permissions, then builds the grid and the preview. Each
 * filter change goes through BuildDataQuery and LoadEntities into a new lazy list model.
 * ReloadEntities swaps that model into the grid and disposes the old one, then UpdateRowState
 * resets selection, row count and preview. On OK the chosen rows, target type and annul flag are
 * written to public fields for the caller before the dialog responds.
 */
using System;
using System.Collections.Generic;
using App.Localization;
using CashBookExtensions;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Reporting;
using Warehouse.Presentation.Preview;
using Warehouse.Presentation.Widgets;
using Gtk;

namespace App
{
    public partial class ChooseOperationDialog : DialogBase
    {
        #region Glade Widgets

        /// <summary>
        /// These widget fields are bound from the Glade layout by ComponentHelper.LoadLocalGlade at
        /// the start of InitializeForm, so none of them may be touched before that call has run.
        /// </summary>
        [Builder.Object]
        protected Dialog dlgChooseOperationTransformation;
        [Builder.Object]
        protected Button btnOK;
        [Builder.Object]
        protected Button btnCancel;
        [Builder.Object]
        protected Box vbxAdditionalButtons;
        [Builder.Object]
        protected Box algDialogIcon;
        [Builder.Object]
        protected Box algPreview;
        [Builder.Object]
        protected Box algPreviewWidget;
        [Builder.Object]
        protected Gtk.Grid tableFilter;
        [Builder.Object]
        protected ScrolledWindow scwGrid;
        [Builder.Object]
        protected Label lblHelp;
        [Builder.Object]
        protected Label lblFilter;
        [Builder.Object]
        protected Entry txtFilter;
        [Builder.Object]
        protected Button btnClear;
        [Builder.Object]
        protected Label lblRows;
        [Builder.Object]
        protected Label lblRowsValue;
        [Builder.Object]
        protected ComboBox cmbOperFrom;
        [Builder.Object]
        protected ComboBox cmbOperTo;
        [Builder.Object]
        protected CheckButton chkAnnul;
        [Builder.Object]
        protected Label lbOperFrom;
        [Builder.Object]
        protected Label lbOperTo;

        #endregion

        #region Fields

        /// <summary>
        /// Key under which this dialog's last DataQuery is saved to and restored from
        /// DocumentQueryState. It is read from GetQueryStateKey, so a subclass that overrides that
        /// method keeps its own saved filters apart from this one.
        /// </summary>
        protected string queryStateKey;

        /// <summary>
        /// Grid control.
        /// </summary>
        protected Warehouse.Component.ListView.ListView grid;

        /// <summary>
        /// True if grid filtering work is in progress.
        /// </summary>
        protected bool changingFilter = false;

        /// <summary>
        /// Filter for date range.
        /// </summary>
        protected ReportFilterDateRange reportFilterDateRange;

        /// <summary>
        /// Filter for operation type "from".
        /// </summary>
        protected ReportFilterChoose reportFilterOpertypeFrom;

        /// <summary>
        /// Flag indicates whether entity is shown only for reading.
        /// </summary>
        protected bool readOnlyView;

        /// <summary>
        /// List of entities.
        /// </summary>
        protected LazyListModel<Operation> entities;

        /// <summary>
        /// Flag indicating whether to highlight entities
        /// </summary>
        protected bool highlightEntities;

        /// <summary>
        /// Style used for highlighting
        /// </summary>
        protected PangoStyle highlight;

        /// <summary>
        /// Cache with Ids of highlighted entities
        /// </summary>
        private Dictionary<long, long> highlightedEntityIds = null;

        /// <summary>
        /// Preview button.
        /// </summary>
        protected PictureToggleButton btnPreview;

        /// <summary>
        /// The preview widget.
        /// </summary>
        private PreviewOperation previewWidget;

        /// <summary>
        /// Collection of operations.
        /// </summary>
        public IList<Operation> SelectedOperations;

        /// <summary>
        /// Target operation type read from cmbOperTo in btnOK_Clicked, just before the dialog
        /// responds with Ok; the caller reads it after the dialog closes.
        /// </summary>
        public OperationType SelectedToOpertype;

        /// <summary>
        /// Copy of the annul check box state, taken in btnOK_Clicked together with
        /// SelectedToOpertype.
        /// </summary>
        public bool IsAnnul;

        #endregion

        #region Constructor

        /// <summary>
        /// Parameterless form: highlighting stays off and the operation type stays at None.
        /// </summary>
        public ChooseOperationDialog()
            : this(false)
        {
        }

        /// <summary>
        /// Holds the operation_type constructor argument, None unless a caller passes another
        /// value.
        /// </summary>
        protected OperationType operationType = OperationType.None;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="highlightEntities">An <see cref="bool"/></param>
        /// <param name="operation_type">An <see cref="OperationType"/></param>
        public ChooseOperationDialog(bool highlightEntities, OperationType operation_type = OperationType.None)
        {
            // Both fields are stored before Initialize runs, because the form set-up it drives
            // (AddColumns among it) reads highlightEntities.
            this.highlightEntities = highlightEntities;
            this.operationType = operation_type;
            Initialize();
        }

        #endregion

        #region Metody

        /// <summary>
        /// Initializes the form.
        /// </summary>
        protected override void InitializeForm()
        {
            // The layout must be loaded first, since every later step in this method reads or
            // wires a Glade-bound widget.
            ComponentHelper.LoadLocalGlade(this,
                StringTable.GetString405(),
                StringTable.GetString406());

            // The key must be known before ConfigureFilterControls and the type-filter restore
            // below, which both look up saved state by it.
            this.queryStateKey = GetQueryStateKey();

            btnOK.SetChildImage(FormHelper.LoadImage(StringTable.GetString407(), 24, 24));
            btnCancel.SetChildImage(FormHelper.LoadImage(StringTable.GetString32(), 24, 24));

            txtFilter.Changed += txtFilter_Changed;
            txtFilter.Activated += txtFilter_Activated;
            btnClear.Clicked += btnClear_Clicked;

            // Restores or defaults the date range filter. A saved query keeps that filter at index
            // 0, which is why the operation-type filter is read from index 1 below.
            this.ConfigureFilterControls();

            //generuji operation typy 
            var list = GetFromOperationTypes();
            // This choose filter is never attached to the form; it only supplies the DataFilter
            // object that BuildDataQuery fills with the combo's value.
            this.reportFilterOpertypeFrom = new ReportFilterChoose(true, true, 
                list, 
                DataFilterLabel.OperationType, new DbField[] { DataField.OperationType });

            DataFilter operDataFilter = null;
            // A query saved by an earlier opening holds [date filter, type filter]. Values[0] of
            // the second entry is the integer type that was last used, and it selects the same
            // "from" type again.
            if (DocumentQueryState.TryGetByClass(this.queryStateKey, out DataQuery querySet))
            {
                // With fewer than two saved filters nothing is restored, and the combo falls back
                // to the first permitted type.
                operDataFilter = querySet.Filters.Count > 1 ? querySet.Filters[1] : null;
            }

            // The combo holds the integer OperationType values built by GetFromOperationTypes, and
            // GetSelectedValue is cast back to OperationType wherever it is read.
            cmbOperFrom.Load(list, StringTable.GetString33(), StringTable.GetString34(), true);
            if (operDataFilter == null)
                cmbOperFrom.SetSelection(list[0]);
            else
                cmbOperFrom.SetSelection(operDataFilter.Values[0]);

            //generuji listu pro To (to je v tento moment natvrdo)
            var toList = GetToOperationTypes();
            cmbOperTo.Load(toList, StringTable.GetString33(), StringTable.GetString34(), true);
            // The handler is attached only after the initial selection is set. That way the
            // selection cannot start ReloadEntities before InitializeGrid has created the grid and
            // the entities model.
            cmbOperFrom.Changed += cmbOperFrom_Changed;

            lbOperFrom.Text = Translator.GetString(StringTable.GetString408());
            lbOperTo.Text = Translator.GetString(StringTable.GetString409());

            // Base initialization runs after the combos hold a selection and before the icon,
            // preview button and grid are built.
            base.InitializeForm();

            Image dialogIcon = this.CreateDialogIcon();
            dialogIcon.Show();
            algDialogIcon.Add(dialogIcon);

            this.btnPreview = new PictureToggleButton();
            this.btnPreview.Show();
            this.btnPreview.SetImage(FormHelper.LoadImage(StringTable.GetString410(), 24, 24));
            this.btnPreview.SetText(Translator.GetString(StringTable.GetString411()));
            this.btnPreview.Clicked += this.btnPreview_Clicked;
            // The preview toggle is packed into the additional button box. UpdateRowState disables
            // that box whenever the grid has no rows.
            this.vbxAdditionalButtons.PackStart(this.btnPreview, false, true, 0);
            this.chkAnnul.Label = Translator.GetString(StringTable.GetString412());
            this.dlgChooseOperationTransformation.Title = Translator.GetString(StringTable.GetString413());
            this.dlgChooseOperationTransformation.HeightRequest = 400;
            this.dlgChooseOperationTransformation.WidthRequest = 900;
            this.InitializeFormStrings();

            // InitializeGrid reads the "from" selection to build the query and the columns, so it
            // must follow the combo set-up. UpdatePreview then creates the preview widget that
            // matches the same selection.
            this.InitializeGrid();
            this.UpdatePreview();
            // The toggle starts inactive unless a subclass overrides IsPreviewEnabledByDefault.
            this.btnPreview.Active = this.IsPreviewEnabledByDefault();

            // Runs once every widget, the grid and the preview exist, and hands the finished
            // dialog over.
            ChooseOperation.OnOpened(this);
        }

        /// <summary>
        /// A new "from" type needs a new preview class and a new query, so the preview is rebuilt
        /// first. ReloadEntities then refreshes the grid and may load the focused row into that new
        /// preview widget.
        /// </summary>
        private void cmbOperFrom_Changed(object sender, EventArgs e)
        {
            this.UpdatePreview();
            this.ReloadEntities();
        }


        /// <summary>
        /// Builds (integer type, translated name) pairs for each operation type whose menu
        /// permission BusinessDomain.IsAllowed grants, in a fixed order. The ComplexProducing
        /// permission adds two entries, ComplexProducing and ProductionCostCalculation. If no
        /// permission is granted the array is empty.
        /// </summary>
        protected KeyValuePair<int, String>[] GetFromOperationTypes()
        {
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperSales))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Sale, Translator.GetOperationTypeGlobalName(OperationType.Sale)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperDeliveries))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Purchase, Translator.GetOperationTypeGlobalName(OperationType.Purchase)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperWaste))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Waste, Translator.GetOperationTypeGlobalName(OperationType.Waste)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuEditAdminRevision))
                list.Add(new KeyValuePair<int, string>((int)OperationType.AdminRevision, Translator.GetOperationTypeGlobalName(OperationType.AdminRevision)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperTransfer))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Transfer, Translator.GetOperationTypeGlobalName(OperationType.Transfer)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperProductionComplexProducing))
            {
                list.Add(new KeyValuePair<int, string>((int)OperationType.ComplexProducing, Translator.GetOperationTypeGlobalName(OperationType.ComplexProducing)));
                list.Add(new KeyValuePair<int, string>((int)OperationType.ProductionCostCalculation, Translator.GetOperationTypeGlobalName(OperationType.ProductionCostCalculation)));
            }
            if (BusinessDomain.IsAllowed(MenuItems.MnuWriteOff))
                list.Add(new KeyValuePair<int, string>((int)OperationType.WriteOff, Translator.GetOperationTypeGlobalName(OperationType.WriteOff)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuPurchaseOrder))
                list.Add(new KeyValuePair<int, string>((int)OperationType.PurchaseOrder, Translator.GetOperationTypeGlobalName(OperationType.PurchaseOrder)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuOffer))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Offer, Translator.GetOperationTypeGlobalName(OperationType.Offer)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuConsignment))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Consignment, Translator.GetOperationTypeGlobalName(OperationType.Consignment)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuConsignmentSale))
                list.Add(new KeyValuePair<int, string>((int)OperationType.ConsignmentSale, Translator.GetOperationTypeGlobalName(OperationType.ConsignmentSale)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuConsignmentReturn))
                list.Add(new KeyValuePair<int, string>((int)OperationType.ConsignmentReturn, Translator.GetOperationTypeGlobalName(OperationType.ConsignmentReturn)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuSalesOrder))
                list.Add(new KeyValuePair<int, string>((int)OperationType.SalesOrder, Translator.GetOperationTypeGlobalName(OperationType.SalesOrder)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuSaleReturn))
                list.Add(new KeyValuePair<int, string>((int)OperationType.SaleReturn, Translator.GetOperationTypeGlobalName(OperationType.SaleReturn)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuPurchaseReturn))
                list.Add(new KeyValuePair<int, string>((int)OperationType.PurchaseReturn, Translator.GetOperationTypeGlobalName(OperationType.PurchaseReturn)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuTransferOrder))
                list.Add(new KeyValuePair<int, string>((int)OperationType.TransferOrder, Translator.GetOperationTypeGlobalName(OperationType.TransferOrder)));

            return list.ToArray();
        }

        /// <summary>
        /// Nacita vsechny nabizene typy operaci pro cilovou transformaci
        /// </summary>
        /// <returns></returns>
        protected KeyValuePair<int, String>[] GetToOperationTypes()
        {
            // Builds the target list from the same permission checks, in the same order, as
            // GetFromOperationTypes, so the two combos offer the same types to a given user.
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperSales))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Sale, Translator.GetOperationTypeGlobalName(OperationType.Sale)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperDeliveries))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Purchase, Translator.GetOperationTypeGlobalName(OperationType.Purchase)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperWaste))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Waste, Translator.GetOperationTypeGlobalName(OperationType.Waste)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuEditAdminRevision))
                list.Add(new KeyValuePair<int, string>((int)OperationType.AdminRevision, Translator.GetOperationTypeGlobalName(OperationType.AdminRevision)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperTransfer))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Transfer, Translator.GetOperationTypeGlobalName(OperationType.Transfer)));
            if (BusinessDomain.IsAllowed(BusinessDomain.MnuOperProductionComplexProducing))
            {
                list.Add(new KeyValuePair<int, string>((int)OperationType.ComplexProducing, Translator.GetOperationTypeGlobalName(OperationType.ComplexProducing)));
                list.Add(new KeyValuePair<int, string>((int)OperationType.ProductionCostCalculation, Translator.GetOperationTypeGlobalName(OperationType.ProductionCostCalculation)));
            }
            if (BusinessDomain.IsAllowed(MenuItems.MnuWriteOff))
                list.Add(new KeyValuePair<int, string>((int)OperationType.WriteOff, Translator.GetOperationTypeGlobalName(OperationType.WriteOff)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuPurchaseOrder))
                list.Add(new KeyValuePair<int, string>((int)OperationType.PurchaseOrder, Translator.GetOperationTypeGlobalName(OperationType.PurchaseOrder)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuOffer))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Offer, Translator.GetOperationTypeGlobalName(OperationType.Offer)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuConsignment))
                list.Add(new KeyValuePair<int, string>((int)OperationType.Consignment, Translator.GetOperationTypeGlobalName(OperationType.Consignment)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuConsignmentSale))
                list.Add(new KeyValuePair<int, string>((int)OperationType.ConsignmentSale, Translator.GetOperationTypeGlobalName(OperationType.ConsignmentSale)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuConsignmentReturn))
                list.Add(new KeyValuePair<int, string>((int)OperationType.ConsignmentReturn, Translator.GetOperationTypeGlobalName(OperationType.ConsignmentReturn)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuSalesOrder))
                list.Add(new KeyValuePair<int, string>((int)OperationType.SalesOrder, Translator.GetOperationTypeGlobalName(OperationType.SalesOrder)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuSaleReturn))
                list.Add(new KeyValuePair<int, string>((int)OperationType.SaleReturn, Translator.GetOperationTypeGlobalName(OperationType.SaleReturn)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuPurchaseReturn))
                list.Add(new KeyValuePair<int, string>((int)OperationType.PurchaseReturn, Translator.GetOperationTypeGlobalName(OperationType.PurchaseReturn)));
            if (BusinessDomain.IsAllowed(MenuItems.MnuTransferOrder))
                list.Add(new KeyValuePair<int, string>((int)OperationType.TransferOrder, Translator.GetOperationTypeGlobalName(OperationType.TransferOrder)));

            return list.ToArray();
        }

        /// <summary>
        /// Vraci obrazek zobrazovany vlevo v dialogu.
        /// </summary>
        protected virtual Image CreateDialogIcon()
        {
            // A size of -1 for both dimensions is passed to FormHelper.LoadImage here instead of
            // the 24 by 24 used for the button images.
            return FormHelper.LoadImage(this.GetDialogIconName(), -1, -1);
        }

        /// <summary>
        /// Vraci ikonu pro nahled.
        /// </summary>
        protected virtual Image CreatePreviewIcon()
        {
            // Loads the same image name as CreateDialogIcon, since both read GetDialogIconName.
            return FormHelper.LoadImage(this.GetDialogIconName(), -1, -1);
        }


        /// <summary>
        /// Vraci nazev ikony pro levy obrazek v dialogu.
        /// </summary>
        protected virtual string GetDialogIconName()
        {
            // Returns the same image name that InitializeForm loads for the OK button.
            return StringTable.GetString407();
        }

        /// <summary>
        /// Vytvori objekt gridu.
        /// </summary>
        protected virtual void InitializeGrid()
        {
            // The grid is added to the scrolled window and shown before its model exists. The
            // model is assigned only after LoadEntities and AddColumns have run.
            this.grid = new Warehouse.Component.ListView.ListView();
            this.scwGrid.Add(this.grid);
            this.grid.Show();

            //Set attributes.
            this.grid.AllowSelect = true;
            // Multiple selection is what lets SelectedItems, and through it btnOK_Clicked, return
            // several operations at once.
            this.grid.AllowMultipleSelect = true;
            this.grid.CellsFucusable = false;
            this.grid.RulesHint = true;
            this.grid.SortColumnsHint = true;

            //Connect event handlers.
            this.grid.RowActivated += this.grid_RowActivated;
            // The auto-filter is kept in step with txtFilter in both directions by
            // grid_AutoFilterChanged and txtFilter_Changed.
            this.grid.EnableAutoFilter = true;
            this.grid.AutoFilterChanged += this.grid_AutoFilterChanged;
            this.grid.AutoFilterApplied += this.grid_AutoFilterApplied;
            // UpdateRowState first runs from grid_Realized, once the grid is realized, and selects
            // the first row at that point.
            this.grid.Realized += this.grid_Realized;
            this.grid.GrabFocus();

            // LoadEntities comes before AddColumns and the model assignment, because the columns'
            // style provider and the grid model both read this.entities.
            this.LoadEntities();
            this.AddColumns();

            this.grid.Model = this.entities;
            this.grid.AllowMultipleSelect = true;
        }

        /// <summary>
        /// Configures grid columns.
        /// </summary>
        protected void AddColumns()
        {
            // Columns are built only from InitializeGrid, so the column set follows the "from"
            // type selected when the dialog opens. Reloading after a combo change swaps only the
            // model.
            ColumnController controller = new ColumnController();
            this.AddDocumentNumberColumn(controller);

            OperationType selectedOperationFromType = (OperationType)cmbOperFrom.GetSelectedValue();
            // The extra column is added for the ten types listed here. For example, Waste,
            // Transfer, TransferOrder or PurchaseReturn get only the number, the second text
            // column and the date.
            if (selectedOperationFromType == OperationType.Purchase || selectedOperationFromType == OperationType.Sale
                || selectedOperationFromType == OperationType.WriteOff || selectedOperationFromType == OperationType.PurchaseOrder
                || selectedOperationFromType == OperationType.Offer || selectedOperationFromType == OperationType.Consignment
                || selectedOperationFromType == OperationType.ConsignmentSale || selectedOperationFromType == OperationType.ConsignmentReturn
                || selectedOperationFromType == OperationType.SalesOrder || selectedOperationFromType == OperationType.SaleReturn)
            {
                this.AddExtraColumn(controller);
            }

            controller.Add(new Column(Translator.GetString(StringTable.GetString29()),
                StringTable.GetString29(), 0.200, StringTable.GetString29())
            { MinWidth = 70 });

            Cell cell = null;
            // In 24-hour mode the cell shows date and time from one property key. Otherwise it
            // shows only the date from another key, which is also the column's sort key in both
            // modes.
            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                cell = new CellTextDateTime(StringTable.GetString122());
            }
            else
            {
                cell = new CellTextDate(StringTable.GetString123());
            }
            controller.Add(new Column(Translator.GetString(StringTable.GetString123()), cell,
                0.100, StringTable.GetString123())
            { MinWidth = 80 });

            // Highlighting is wired only when the dialog was constructed with highlightEntities,
            // so the highlight style and the id cache are never touched otherwise.
            if (this.highlightEntities)
            {
                this.highlight = new PangoStyle()
                {
                    Color = Colors.Red
                };
                this.grid.CellStyleProvider = this.grid_CellStyleProvider;
            }
            this.grid.ColumnController = controller;
            // Focus changes are hooked so that the preview can follow the focused row.
            this.grid.CellFocusIn += this.grid_CellFocusIn;
        }

        /// <summary>
        /// The number is shown padded to the configured DocumentNumberLength. The same property key
        /// is used as the id in grid_CellStyleProvider, SelectedItemId and the default sort.
        /// </summary>
        protected virtual void AddDocumentNumberColumn(ColumnController controller)
        {
            var cellA = new CellTextNumber(StringTable.GetString414()) { FixedDigits = BusinessDomain.AppConfiguration.DocumentNumberLength };
            controller.Add(new Column(Translator.GetString(StringTable.GetString415()), cellA,
                0.100, StringTable.GetString414())
            { MinWidth = 90 });

        }

        /// <summary>
        /// Virtual so that a subclass can replace or drop the column added for the types listed in
        /// AddColumns.
        /// </summary>
        protected virtual void AddExtraColumn(ColumnController controller)
        {
            controller.Add(new Column(Translator.GetString(StringTable.GetString150()),
                StringTable.GetString149(), 0.200, StringTable.GetString149())
            { MinWidth = 70 });
        }

        /// <summary>
        /// Builds grid model.
        /// </summary>
        protected virtual void LoadEntities()
        {
            // The query carries the date range filter (when present) and the "from" type filter
            // built from the combo's current value.
            DataQuery filter = this.BuildDataQuery();

            // Each call returns a new lazy model. ReloadEntities relies on that to dispose the
            // model it replaces.
            this.entities = BusinessDomain.DataAccessProvider.GetAllOperations<Operation>(filter);
            this.entities.FilterProperties.Add(StringTable.GetString414());
            this.entities.FilterProperties.Add(StringTable.GetString29());
            // The newest documents come first, because the rows are sorted descending on the
            // number/id property key.
            this.entities.Sort(StringTable.GetString414(), SortDirection.Descending);

            // The query is saved on every load, so the next opening of a dialog with the same key
            // restores these filters in InitializeForm and ConfigureFilterControls.
            DocumentQueryState.SetByClass(this.queryStateKey, filter);

            this.entities.FilterProperties.Add(StringTable.GetString149());
        }

        /// <summary>
        /// CellStyleProvider for <see cref="grid"/>
        /// </summary>
        protected void grid_CellStyleProvider(object sender, CellStyleQueryEventArgs args)
        {
            // The row's id is read from the model by the number/id property key. The cell gets the
            // red style only when that id is a key in HighlightedEntityIds.
            long id = (long)entities[args.Cell.Row, StringTable.GetString414()];
            if (this.HighlightedEntityIds.ContainsKey(id))
                args.Style = this.highlight;
        }

        /// <summary>
        /// Updates grid cursor.
        /// </summary>
        protected virtual void UpdateRowState()
        {
            // The old selection is cleared because rows may have changed. With rows present the
            // first (newest) row is selected and focused and OK is enabled; with none, the cell is
            // defocused and OK is disabled.
            this.grid.Selection.Clear();
            int rowNumber = this.grid.Model.Count;
            if (rowNumber > 0)
            {
                this.grid.Selection.Select(0);
                this.grid.FocusRow(0);
                btnOK.Sensitive = true;
            }
            else
            {
                this.grid.DefocusCell();
                btnOK.Sensitive = false;
            }

            // The row count label shows the model's count after filtering, for example 0 when the
            // date range matches nothing.
            this.lblRowsValue.SetText(rowNumber.ToString());
            bool active = this.grid.Model.Count > 0;
            this.vbxAdditionalButtons.Sensitive = active;
            // The preview pane is shown only when there are rows and the toggle is on. Only then
            // is the focused operation loaded into it.
            this.algPreview.Visible = active && this.btnPreview.Active;
            if (active && this.btnPreview.Active)
            {
                previewWidget.LoadOperation(TransformBusinessEntityToOperation(SelectedItem));
            }
        }

        /// <summary>
        /// Turning the toggle on loads the currently focused operation before the pane is shown, so
        /// the pane never shows a stale operation. Turning it off only hides the pane. Either way
        /// subclasses are told through OnPreviewVisibilityChanged.
        /// </summary>
        private void btnPreview_Clicked(object sender, System.EventArgs e)
        {
            if (this.btnPreview.Active)
            {
                previewWidget.LoadOperation(TransformBusinessEntityToOperation(SelectedItem));
                this.algPreview.Show();
            }
            else
            {
                this.algPreview.Hide();
            }
            this.OnPreviewVisibilityChanged(this.btnPreview.Active);
        }

        /// <summary>
        /// While the preview is on, each focus move loads the newly focused operation, so the
        /// preview follows the cursor.
        /// </summary>
        protected void grid_CellFocusIn(object sender, CellEventArgs args)
        {
            if (this.btnPreview.Active)
            {
                previewWidget.LoadOperation(TransformBusinessEntityToOperation(SelectedItem));
            }
        }

        /// <summary>
        /// Vraci, zda ma byt nahled ve vychozim stavu zapnuty.
        /// </summary>
        protected virtual bool IsPreviewEnabledByDefault()
        {
            // The base dialog opens with the preview toggle off.
            return false;
        }

        /// <summary>
        /// Volano pri zmene stavu tlacitka nahledu.
        /// </summary>
        protected virtual void OnPreviewVisibilityChanged(bool active)
        {
        }

        /// <summary>
        /// Reloads the preview widget.
        /// </summary>
        protected void UpdatePreview()
        {
            // Any previous preview widget is destroyed before the new one is created, so the pane
            // holds at most one child.
            this.algPreviewWidget.DestroyChild();
            this.previewWidget = this.CreatePreviewWidget();

            // A null widget, which only an override of CreatePreviewWidget can return, hides the
            // preview toggle altogether.
            if (this.previewWidget != null)
            {
                this.previewWidget.Show();
                this.algPreviewWidget.Add(this.previewWidget);
                this.btnPreview.Visible = true;
            }
            else
            {
                this.btnPreview.Visible = false;
            }
        }

        /// <summary>
        /// Vytvori objekt nahledu.
        /// </summary>
        protected virtual PreviewOperation CreatePreviewWidget()
        {
            // The preview class is chosen by the "from" type. Several types share one class:
            // Consignment and ConsignmentSale, Sale and SalesOrder, PurchaseOrder and
            // PurchaseReturn. Any other type, such as ProductionCostCalculation, falls to the
            // default and gets PreviewSale.
            var selectedOperationFromType = (OperationType)cmbOperFrom.GetSelectedValue();
            switch (selectedOperationFromType)
            {
                case OperationType.Sale:
                    return new PreviewSale();
                case OperationType.Purchase:
                    return new PreviewPurchase();
                case OperationType.Waste:
                    return new PreviewWaste();
                case OperationType.AdminRevision:
                    return new PreviewStockTaking();
                case OperationType.Transfer:
                    return new PreviewTransfer();
                case OperationType.WriteOff:
                    return new PreviewInvoiceReceived();
                case OperationType.Consignment:
                    return new ConsignmentPreview();
                case OperationType.ConsignmentSale:
                    return new ConsignmentPreview();
                case OperationType.ConsignmentReturn:
                    return new ConsignmentReturnPreview();
                case OperationType.SaleReturn:
                    return new PreviewSaleReturn();
                case OperationType.ComplexProducing:
                    return new PreviewProduction();
                case OperationType.Offer:
                    return new OfferPreview();
                case OperationType.SalesOrder:
                    return new PreviewSale();
                case OperationType.PurchaseOrder:
                    return new PurchaseOrderPreview();
                case OperationType.PurchaseReturn:
                    return new PurchaseOrderPreview();
                case OperationType.TransferOrder:
                    return new PreviewTransferOrder();
                default:
                    return new PreviewSale();
            }
        }

        /// <summary>
        /// Updates data in grid.
        /// </summary>
        protected virtual void ReloadEntities()
        {
            // The old model is kept aside so that it can be disposed only after the grid has been
            // switched to the new one.
            IDisposable oldModel = this.entities;

            //Build new list model.
            this.LoadEntities();

            //Handle list model.
            this.grid.Model = this.entities;

            //Obnovi kurzor.
            this.UpdateRowState();

            //Dispose old model.
            if (oldModel != null && oldModel != this.entities)
            {
                // Disposal happens only when a different model was built. If LoadEntities handed
                // back the same instance, it stays alive.
                oldModel.Dispose();
            }

            // The focused operation is loaded again when there are rows and the preview is on.
            if (entities.Count > 0 && btnPreview.Active)
                previewWidget.LoadOperation(TransformBusinessEntityToOperation(SelectedItem));
        }

        /// <summary>
        /// Checks whether selected item may be edited
        /// </summary>
        /// <returns>True or False</returns>
        /// True if the enitity may be edited. False when the user has no rights or document is closed for editing
        protected virtual bool ValidateSelectedOperation()
        {
            // CanEditOperation may fill closingTime and update readOnlyView through its ref
            // parameters. Only the focused row, SelectedItem, is checked.
            string closingTime = null;
            // When editing is allowed the method returns true at once. Otherwise any closing-time
            // message is shown as a warning, and the result is whatever readOnlyView holds after
            // the call.
            if (BusinessDomain.CanEditOperation(SelectedItem, ref closingTime, ref this.readOnlyView))
            {
                return true;
            }
            else if (!string.IsNullOrWhiteSpace(closingTime))
                MessageError.ShowDialog(closingTime, ErrorSeverity.Warning, null,
                    MessageButtons.Ok);

            return readOnlyView;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets reference to dialog control.
        /// </summary>
        public override Dialog DialogControl
        {
            // The Glade dialog is the control that DialogBase treats as this dialog.
            get { return this.dlgChooseOperationTransformation; }
        }

        /// <summary>
        /// Gets reference to additional button box.
        /// </summary>
        public Box AdditionalButtons
        {
            get { return this.vbxAdditionalButtons; }
        }

        /// <summary>
        /// Gets reference to selected object in grid.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                // The focused row is range-checked against the grid's current model: -1 (nothing
                // focused) or an index past the end, for example after a reload shrank the list,
                // gives null.
                if (this.grid.FocusedRow < 0 || this.grid.FocusedRow >= this.grid.Model.Count)
                    return null;

                return this.grid.Model[this.grid.FocusedRow];
            }
        }

        /// <summary>
        /// Gets read only view flag.
        /// </summary>
        public bool ReadOnlyView
        {
            // Reflects the value last set by ValidateSelectedOperation through CanEditOperation.
            get { return this.readOnlyView; }
        }

        #endregion

        #region Filtering methods

        /// <summary>
        /// Configures filter controls.
        /// </summary>
        private void ConfigureFilterControls()
        {
            //Sets value filter controls if possible.
            this.reportFilterDateRange = this.CreateDateRangeFilter();
            // Without a date range filter, which only an override of CreateDateRangeFilter can
            // cause, no date controls are attached. BuildDataQuery then sends only the type
            // filter.
            if (this.reportFilterDateRange == null)
                return;

            DataFilter dataFilter = null;
            // Index 0 of a saved query is the date filter whenever a date range filter was present
            // when the query was saved.
            if (DocumentQueryState.TryGetByClass(this.queryStateKey, out DataQuery querySet))
            {
                dataFilter = querySet.Filters.Count > 0 ? querySet.Filters[0] : null;
            }

            // Without saved state, the default filter (today) is applied.
            if (dataFilter == null)
                dataFilter = this.CreateDefaultDateFilter();
            // The filter value is set before the FilterChanged handler is attached, so restoring
            // it does not trigger a reload before the grid exists.
            this.reportFilterDateRange.SetDataFilter(dataFilter);

            //Connect event handlers.
            this.reportFilterDateRange.FilterChanged += this.reportFilter_FilterChanged;

            //Attach label and corresponding filter control.
            this.tableFilter.AttachLegacy(this.reportFilterDateRange.Label,
                0, 1, 2, 3, AttachOptions.Fill, AttachOptions.Shrink, 0, 0);

            // The entry widget is attached next to its label in the same row of the filter grid
            // and expands horizontally, while its height stays fixed.
            this.tableFilter.AttachLegacy(this.reportFilterDateRange.EntryWidget,
                1, 3, 2, 3, AttachOptions.Expand | AttachOptions.Fill, AttachOptions.Shrink, 0, 0);

            this.tableFilter.ShowAll();
        }

        /// <summary>
        /// Gets list of highlighted entities
        /// </summary>
        public Dictionary<long, long> HighlightedEntityIds
        {
            // The ids are computed once by GetHighlightedEntityIds on first access and then
            // cached. Later reloads reuse the same set.
            get { return highlightedEntityIds ?? (highlightedEntityIds = GetHighlightedEntityIds()); }
        }

        /// <summary>
        /// Vytvori objekt filtru intervalu.
        /// </summary>
        protected virtual ReportFilterDateRange CreateDateRangeFilter()
        {
            // The range filter works on the document date field.
            return new ReportFilterDateRange(true, true, DataFilterLabel.FilterDate, new DbField[] { DataField.DocumentDate });
        }

        /// <summary>
        /// Vraci vychozi filtracni hodnotu pro filtr intervalu (ValueFilterDateRange).
        /// </summary>
        protected virtual DataFilter CreateDefaultDateFilter()
        {
            // The first two values are left null and the third selects the Today range.
            // InitializeForm and btnClear_Clicked both fall back to this value.
            var filter =  new DataFilter();
            filter.Values = new object[] { null, null, FilterDateRange.DateRanges.Today };
            return filter;
        }

        #endregion

        #region Internationalization methods

        /// <summary>
        /// Initializes form strings.
        /// </summary>
        protected override void InitializeFormStrings()
        {
            // Sets the button captions and labels. The row count label starts empty and is filled
            // by UpdateRowState.
            this.btnOK.SetChildLabelText(Translator.GetString(StringTable.GetString416()));
            this.btnCancel.SetChildLabelText(Translator.GetString(StringTable.GetString36()));
            this.btnClear.SetChildLabelText(Translator.GetString(StringTable.GetString417()));
            this.lblFilter.SetText(Translator.GetString(StringTable.GetString418()));
            this.lblRows.SetText(Translator.GetString(StringTable.GetString419()));
            this.lblRowsValue.SetText(string.Empty);
            this.lblHelp.SetText(Translator.GetString(StringTable.GetString420()));
        }

        #endregion

        #region Data methods

        /// <summary>
        /// Builds filter for <see cref="LoadEntities"/>.
        /// </summary>
        protected DataQuery BuildDataQuery()
        {
            // The combo's value is copied into the choose filter's first value, since that
            // filter's own control is never shown. For example, picking Purchase stores
            // (int)OperationType.Purchase there.
            var selectedOperationFromType = (OperationType)cmbOperFrom.GetSelectedValue();

            DataFilter operFilter = reportFilterOpertypeFrom.GetDataFilter();
            //nastaveni vybrany operace type, protoze nevyuzivam vychozi naplnovani radiobuttonu z DataFilteru
            operFilter.Values[0] = (Int32)selectedOperationFromType;
            // The date filter goes first and the type filter second. InitializeForm and
            // ConfigureFilterControls depend on this order when they restore saved state.
            if (this.reportFilterDateRange == null)
                return new DataQuery(new[] { operFilter });
            else
                return new DataQuery(new[] { this.reportFilterDateRange.GetDataFilter(), operFilter });
        }

        #endregion

        #region List methods

        #region Event handling methods

        /// <summary>
        /// Hadles grid_RowActivated event.
        /// </summary>
        protected virtual void grid_RowActivated(object o, Warehouse.Data.RowActivatedArgs args)
        {
            // Activating a row only reads the focused operation in this class.
            object obj = this.SelectedItem;
        }

        /// <summary>
        /// Handles grid_AutoFilterChanged event.
        /// </summary>
        private void grid_AutoFilterChanged(object sender, EventArgs e)
        {
            // txtFilter_Changed and this handler write into each other's control. The
            // changingFilter flag stops the echo from one side from running the other handler
            // back, which would otherwise bounce between them.
            if (this.changingFilter)
                return;

            this.changingFilter = true;
            this.txtFilter.Text = this.grid.AutoFilterValue;
            this.changingFilter = false;
        }

        /// <summary>
        /// Handles grid_AutoFilterApplied event.
        /// </summary>
        private void grid_AutoFilterApplied(object sender, EventArgs e)
        {
            // Applying an auto-filter changes the visible rows, so the cursor, row count, OK state
            // and preview are reset.
            this.UpdateRowState();
        }

        protected void grid_Realized(object sender, EventArgs e)
        {
            this.UpdateRowState();
        }

        /// <summary>
        /// Handles txtFilter_Changed event.
        /// </summary>
        private void txtFilter_Changed(object sender, EventArgs e)
        {
            // Mirror of grid_AutoFilterChanged: the typed text becomes the grid's auto-filter
            // value, and the flag keeps that grid event from writing the text back.
            if (this.changingFilter)
                return;

            this.changingFilter = true;
            this.grid.AutoFilterValue = this.txtFilter.Text;
            this.changingFilter = false;
        }

        /// <summary>
        /// Handles txtFilter_Activated event.
        /// </summary>
        private void txtFilter_Activated(object sender, EventArgs e)
        {
            // Pressing Enter in the filter box activates the grid's current row.
            this.grid.ActivateRow();
        }

        /// <summary>
        /// Handles btnClear_Clicked event.
        /// </summary>
        private void btnClear_Clicked(object sender, EventArgs e)
        {
            // With a date filter, the grid's auto-filter is cleared while auto-filtering is
            // switched off and then back on. The text box is emptied under changingFilter so
            // txtFilter_Changed does not push it into the grid again. The date range returns to
            // its default. Without a date filter only the grid's auto-filter is cleared.
            if (this.reportFilterDateRange != null)
            {
                this.grid.EnableAutoFilter = false;
                this.grid.SetAutoFilter(string.Empty, false);
                this.grid.EnableAutoFilter = true;
                this.changingFilter = true;
                this.txtFilter.Text = string.Empty;
                this.changingFilter = false;
                this.reportFilterDateRange.SetDataFilter(this.CreateDefaultDateFilter());
            }
            else
            {
                this.grid.SetAutoFilter(string.Empty, false);
            }
        }

        /// <summary>
        /// Handles btnOK_Clicked event.
        /// </summary>
        protected virtual void btnOK_Clicked(object o, EventArgs args)
        {
            // A rejected license stops the OK action with a warning, and the dialog stays open.
            var license = new LicenseConsumer();
            if (license.Status == LicenseConsumerStatus.Rejection)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString421()), ErrorSeverity.Warning, null, MessageButtons.Ok);
                return;
            }

            if (!this.ValidateSelectedOperation())
                return;

            // Every selected row, not just the focused one, goes into SelectedOperations. This
            // list, the target type and the annul flag must be set before Respond, because the
            // caller reads them once the dialog returns Ok.
            this.SelectedOperations = new List<Operation>();
            foreach (var item in this.SelectedItems)
            {
                this.SelectedOperations.Add(this.TransformBusinessEntityToOperation(item));
            }

            this.SelectedToOpertype= (OperationType)cmbOperTo.GetSelectedValue();
            this.IsAnnul = this.chkAnnul.Active;

            this.dlgChooseOperationTransformation.Respond(ResponseType.Ok);
        }

        /// <summary>
        /// Handles btnCancel_Clicked event.
        /// </summary>
        protected virtual void btnCancel_Clicked(object o, EventArgs args)
        {
            // Cancel only responds. SelectedOperations, SelectedToOpertype and IsAnnul keep
            // whatever values they had.
            this.dlgChooseOperationTransformation.Respond(ResponseType.Cancel);
        }

        /// <summary>
        /// Gets Id of selected item (<see cref="grid"/>).
        /// </summary>
        public virtual long? SelectedItemId
        {
            get
            {
                // Gives null for no focus or an out-of-range row. Otherwise the id is read from
                // the number/id property key of the focused row.
                if (this.grid.FocusedRow < 0 || this.grid.FocusedRow >= this.entities.Count)
                    return null;

                return (long)this.entities[this.grid.FocusedRow, StringTable.GetString414()];
            }
        }

        /// <summary>
        /// Gets selected item (<see cref="grid"/>).
        /// </summary>
        public virtual Operation SelectedItem
        {
            get
            {
                // Same bounds rule as SelectedItemId, using the current entities model. This is
                // the operation handed to the preview and checked by ValidateSelectedOperation.
                if (this.grid.FocusedRow < 0 || this.grid.FocusedRow >= this.entities.Count)
                    return null;

                return this.entities[this.grid.FocusedRow];
            }
        }

        /// <summary>
        /// Gets selected items (<see cref="grid"/>).
        /// </summary>
        public virtual IList<Operation> SelectedItems
        {
            get
            {
                List<Operation> ret = new List<Operation>();
                // Selection indexes are checked against the grid model's count. A valid index adds
                // its Operation, and an index at or past the end is skipped.
                foreach (int row in this.grid.Selection)
                {
                    if (row < this.grid.Model.Count)
                    {
                        ret.Add((Operation)this.grid.Model[row]);
                    }
                    else
                    {
                        // For a skipped index, a non-public instance field of the model is read by
                        // reflection to describe the model, with a fixed fallback text when the
                        // field is absent. The class name, that text, the count and the index are
                        // logged as a fatal error, and the row is left out of the result.
                        System.Reflection.FieldInfo fi = this.grid.Model.GetType().GetField(StringTable.GetString422(), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        string modelInfo = StringTable.GetString423();
                        if (fi != null)
                            modelInfo = (string)fi.GetValue(this.grid.Model);
                        Warehouse.Business.ErrorHandling.LogError(string.Format(StringTable.GetString424(), base.GetType().Name, modelInfo, this.grid.Model.Count, row), ErrorSeverity.FatalError);
                    }
                }
                // May be shorter than the selection, and is empty when nothing is selected.
                return ret;
            }
        }

        #endregion

        #endregion

        protected virtual string GetQueryStateKey()
        {
            // The key is fixed for this class. Overriding it lets a subclass keep its own saved
            // filters in DocumentQueryState.
            return StringTable.GetString425();
        }

        #region Funkce

        /// <summary>
        /// A change of date range rebuilds the query and reloads the grid. LoadEntities also saves
        /// the new query for the next opening.
        /// </summary>
        void reportFilter_FilterChanged(object sender, EventArgs e)
        {
            this.ReloadEntities();
        }

        #endregion
    }
}
