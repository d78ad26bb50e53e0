/*
 * Manages one cash register shift for a single cashbook location: it opens and closes the shift,
 * lists the shift's detail rows in a grid, lets the user add, edit and delete cashbook entries
 * while the shift is open, and previews or prints receipt reports. InitializeForm builds the
 * widgets and then picks the shift to show, either the one passed in or the last shift of the
 * location. currentShift is the state every handler reads, and opening or closing a shift also
 * writes the static Shift.CURRENT_SHIFTID and Shift.CURRENT_SHIFT. After each change, handlers
 * call Fill, ShowShiftPeriod and ControlValuesInModule to refresh the totals, the period labels
 * and the button states.
 */
namespace App.ItemImages;

using System;
using System.Collections.Generic;
using AccessRestrictions;
using App.Resources;
using Gtk;
using Newtonsoft.Json;
using Pango;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Action = System.Action;
using ListView = Warehouse.Component.ListView.ListView;

public partial class ShiftReceiptReportsDialog : DialogBase
{
    [Builder.Object] private Dialog dlgShiftReceiptReports;
    [Builder.Object] private Button btnPrint;
    [Builder.Object] private Button btnClose;
    [Builder.Object] private Button btnSelectShift;
    [Builder.Object] private Button btnOpenShift;
    [Builder.Object] private Button btnCloseShift;
    [Builder.Object] private Button btnAdd;
    [Builder.Object] private Button btnEdit;
    [Builder.Object] private Button btnDelete;

    [Builder.Object] private Label labelFrom;
    [Builder.Object] private Label labelTo;
    [Builder.Object] private ComboBox comboReportModule;
    [Builder.Object] private ScrolledWindow scwPreview;
    [Builder.Object] private ScrolledWindow scwGrid;
    [Builder.Object] private Box algDialogIcon;
    [Builder.Object] private TextView txvPreview;
    [Builder.Object] private Label lblInitial;
    [Builder.Object] private Label lblInitialValue;
    [Builder.Object] private Label lblPending;
    [Builder.Object] private Label lblPendingValue;
    [Builder.Object] private Label lblFinal;
    [Builder.Object] private Label lblFinalValue;
    [Builder.Object] private Label lblExpenses;
    [Builder.Object] private Label lblExpensesValue;
    [Builder.Object] private Label lblDiff;
    [Builder.Object] private Label lblDiffValue;

    public override Dialog DialogControl { get { return dlgShiftReceiptReports; } }

    /// <summary>
    /// Report modules offered in the combo; combo key i + 1 maps to reports[i], and key 0 is the
    /// entry grid.
    /// </summary>
    private List<ReceiptReport> reports;
    /// <summary>
    /// Report being previewed or printed, set by comboReportModule_changed or btnPrint_Clicked;
    /// ShowTextReport dereferences it, so it must be set before any preview refresh.
    /// </summary>
    private ReceiptReport receiptReport;
    private MessageProgress exportProgress;
    /// <summary>
    /// One-shot timer (AutoReset is false) that delays a preview refresh; its Elapsed handler
    /// passes the work back to the GTK main loop.
    /// </summary>
    private System.Timers.Timer filterTimer;
    /// <summary>
    /// Last shift of the location as read during InitializeForm; it is only read again in
    /// btnOpenShift_Clicked.
    /// </summary>
    private Shift lastShift;
    /// <summary>
    /// Shift shown and edited by every handler; null until a shift is opened, found or chosen, and
    /// every method that reads it either checks for null first or runs only after it is set.
    /// </summary>
    private Shift currentShift;
    private Shift shiftToShow;
    protected ListView grid;

    /// <summary>
    /// Cashbook location the shift belongs to; new shifts and entries are stamped with it, and the
    /// dialog title shows its name.
    /// </summary>
    private long cashbookLocationId;
    private long discountLocationId;
	
    public Shift CurrentShift { get { return currentShift; } }

    /// <summary>
    /// The fields are assigned before Initialize() so the form setup can read the location ids, the
    /// report list and the shift to show.
    /// </summary>
    public ShiftReceiptReportsDialog(long cashbookLocationId, long discountLocationId, List<ReceiptReport> reports, Shift shiftToShow = null)
    {
        this.cashbookLocationId = cashbookLocationId;
        this.discountLocationId = discountLocationId;
        this.reports = reports;
        this.shiftToShow = shiftToShow;
        Initialize();
        // The shift chooser button is shown only when this restriction resolves exactly to Allow.
        if (BusinessDomain.RestrictionTree.GetRestriction(StringTable.GetString105()) == UserRestrictionState.Allow)
        {
            btnSelectShift.Visible = true;
        }

        // Runs after Initialize, so it overrides the printer-based Sensitive value set in
        // InitializeForm; the same check also hides the pending value label.
        if (RestrictionChecks.RequireRestriction(RestrictionChecks.ShiftShowPendingQuantity, false, false))
        {
            btnPrint.Sensitive = false;
        }
    }

    protected override void InitializeForm()
    {
        ComponentHelper.LoadLocalGlade(this, StringTable.GetString106(), StringTable.GetString107());
        dlgShiftReceiptReports.Title = Translator.GetString(StringTable.GetString108()) + StringTable.GetString109() + Location.Cache.GetById(cashbookLocationId).Name;
        btnPrint.SetChildImage(FormHelper.LoadImage(StringTable.GetString79(), 24, 24));
        btnClose.SetChildImage(FormHelper.LoadImage(StringTable.GetString59(), 24, 24));
        btnSelectShift.SetChildImage(FormHelper.LoadImage(StringTable.GetString110(), 24, 24));
        btnOpenShift.SetChildImage(FormHelper.LoadImage(StringTable.GetString111(), 24, 24));
        btnCloseShift.SetChildImage(FormHelper.LoadImage(StringTable.GetString111(), 24, 24));
        btnAdd.SetChildImage(FormHelper.LoadImage(StringTable.GetString112(), 24, 24));
        btnEdit.SetChildImage(FormHelper.LoadImage(StringTable.GetString113(), 24, 24));
        btnDelete.SetChildImage(FormHelper.LoadImage(StringTable.GetString114(), 24, 24));
        var dialogIcon = FormHelper.LoadImage(StringTable.GetString115(), 32, 32);
        algDialogIcon.Add(dialogIcon);
        dialogIcon.Show();
        txvPreview.SetFontCss(ExtraFonts.FromString(DataHelper.DefaultMonospaceFont));
        // Walks all siblings of the container two levels above the grid; only the preview and the
        // grid's parent get Vexpand, so they take the extra height. If either parent is missing,
        // firstChild is null and the loop does not run.
        Widget firstChild = scwGrid.Parent?.Parent?.FirstChild;
        for (Widget item = firstChild; item != null; item = item.NextSibling)
        {
            item.Vexpand = item == scwPreview || item == scwGrid.Parent;
        }

        // Printing starts enabled only when the customer order printer is enabled in
        // configuration.
        btnPrint.Sensitive = BusinessDomain.AppConfiguration.CustomerOrdersPrinterEnabled;
        base.InitializeForm();
        InitializeFormStrings();
        filterTimer = new System.Timers.Timer() {AutoReset = false};
        filterTimer.Elapsed += FilterTimerOnElapsed;

        // Key 0 is the entry grid and keys 1..n are the reports; with three reports the keys are 0
        // to 3, and key 2 selects reports[1].
        var reportModules = new List<KeyValuePair<int, string>>();
        reportModules.Add(new KeyValuePair<int, string>(0, Translator.GetString(StringTable.GetString116())));
        for (int i = 0; i < reports.Count; i++)
        {
            reportModules.Add(new KeyValuePair<int, string>(i + 1, reports[i].Title));
        }

        comboReportModule.Load(reportModules, StringTable.GetString60(), StringTable.GetString61(), true);
        comboReportModule.Changed += comboReportModule_changed;
        scwPreview.Visible = false;

        grid = new ListView();
        // The grid is a third of the screen width and 350 high; columns take 40/20/20/20 percent
        // of that width, so a 1920-wide screen gives 640, split into 256, 128, 128 and 128.
        grid.SetSizeRequest(PresentationDomain.ScreenSize.Value.Width / 3, 350);

        // Money cells use the configured currency precision and leave zero amounts blank.
        var priceCell = new CellTextDouble(StringTable.GetString117()) {Alignment = Pango.Alignment.Right, FixedFaction = BusinessDomain.AppConfiguration.CurrencyPrecision, HideZeroValues = true};
        var discountCell = new CellTextDouble(StringTable.GetString118()) {Alignment = Pango.Alignment.Right, FixedFaction = BusinessDomain.AppConfiguration.CurrencyPrecision, HideZeroValues = true};
        var descriptionColumn = new Column(Translator.GetString(StringTable.GetString119()), StringTable.GetString119(), grid.WidthRequest * 0.4);
        var timeStampColumn = new Column(Translator.GetString(StringTable.GetString120()), StringTable.GetString121(), grid.WidthRequest * 0.2);
        var priceColumn = new Column(Translator.GetString(StringTable.GetString117()), priceCell, grid.WidthRequest * 0.2);
        var discountColumn = new Column(Translator.GetString(StringTable.GetString118()), discountCell, grid.WidthRequest * 0.2);
        var columnController = new ColumnController();
        columnController.Add(descriptionColumn);
        columnController.Add(timeStampColumn);
        columnController.Add(priceColumn);
        columnController.Add(discountColumn);
        grid.ColumnController = columnController;
        scwGrid.Add(grid);
        grid.ShowAll();
        // Both shift buttons start disabled; the branches below enable only the one that fits the
        // shift's state.
        btnOpenShift.Sensitive = false;
        btnCloseShift.Sensitive = false;
        lblDiff.Visible = false;
        lblDiffValue.Visible = false;

        if (RestrictionChecks.RequireRestriction(RestrictionChecks.ShiftShowPendingQuantity, false, false))
        {
            lblPendingValue.Visible = false;
        }

        // With no shift given, the last shift of the location decides: if there is none or it is
        // closed, only opening is allowed; otherwise it becomes the current shift and the static
        // current shift values point to it.
        if (shiftToShow == null)
        {
            lastShift = Shift.GetLastShiftByLocationId(cashbookLocationId);
            if (lastShift == null || lastShift.IsClosed)
            {
                btnOpenShift.Sensitive = true;
            }
            else
            {
                currentShift = lastShift;
                btnCloseShift.Sensitive = true;
                Shift.CURRENT_SHIFTID = currentShift.Id;
                Shift.CURRENT_SHIFT = currentShift;
                Fill();
                ShowShiftPeriod();
            }
        }
        else
        {
            // A given shift is shown as is; for a closed shift the editing buttons are disabled
            // and the difference labels are shown, while an open one can be closed from here.
            currentShift = shiftToShow;
            if (shiftToShow.IsClosed)
            {
                btnAdd.Sensitive = false;
                btnEdit.Sensitive = false;
                btnDelete.Sensitive = false;
                lblDiff.Visible = true;
                lblDiffValue.Visible = true;
            }
            else
            {
                btnCloseShift.Sensitive = true;
            }

            Fill();
            ShowShiftPeriod();
        }

        // The combo is locked when there is no shift, or when the shift is open and the
        // pending-quantity check returns true. The next check runs second and re-enables it for a
        // closed shift when the Reports restriction is denied, so its result wins.
        if(CurrentShift == null || (CurrentShift.IsOpen && RestrictionChecks.RequireRestriction(RestrictionChecks.ShiftShowPendingQuantity, false, false)))
        {
            comboReportModule.Sensitive = false;
        }
        if (currentShift?.IsClosed == true && RestrictionChecks.IsRestrictionDenied(RestrictionChecks.Reports))
        {
            comboReportModule.Sensitive = true;
        }
        // Runs last so the add, edit and delete buttons match the shift chosen above.
        ControlValuesInModule();
    }

    /// <summary>
    /// Add, edit and delete are enabled only while currentShift exists and is open.
    /// </summary>
    private void ControlValuesInModule()
    {
        if (currentShift == null || currentShift.IsClosed)
        {
            btnAdd.Sensitive = false;
            btnEdit.Sensitive = false;
            btnDelete.Sensitive = false;
        }
        else
        {
            btnAdd.Sensitive = true;
            btnEdit.Sensitive = true;
            btnDelete.Sensitive = true;
        }
    }

    /// <summary>
    /// Sets the translated button and caption texts, resets every value label to the same
    /// placeholder text, and gives all caption and value labels the same font.
    /// </summary>
    protected override void InitializeFormStrings()
    {
        btnPrint.SetChildLabelText(Translator.GetString(StringTable.GetString85()), false);
        btnClose.SetChildLabelText(Translator.GetString(StringTable.GetString122()), false);
        btnSelectShift.SetChildLabelText(Translator.GetString(StringTable.GetString47()), false);
        btnOpenShift.SetChildLabelText(Translator.GetString(StringTable.GetString103()), false);
        btnCloseShift.SetChildLabelText(Translator.GetString(StringTable.GetString71()), false);
        btnAdd.SetChildLabelText(Translator.GetString(StringTable.GetString18()), false);
        btnEdit.SetChildLabelText(Translator.GetString(StringTable.GetString123()), false);
        btnDelete.SetChildLabelText(Translator.GetString(StringTable.GetString124()), false);
        lblInitial.Text = Translator.GetString(StringTable.GetString125());
        lblPending.Text = Translator.GetString(StringTable.GetString74());
        lblFinal.Text = Translator.GetString(StringTable.GetString75());
        lblExpenses.Text = Translator.GetString(StringTable.GetString118());
        lblDiff.Text = Translator.GetString(StringTable.GetString126());
        lblInitialValue.Text = StringTable.GetString104();
        lblPendingValue.Text = StringTable.GetString104();
        lblFinalValue.Text = StringTable.GetString104();
        lblExpensesValue.Text = StringTable.GetString104();
        lblDiffValue.Text = StringTable.GetString104();
        lblInitial.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblInitialValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblFinal.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblFinalValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblPending.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblPendingValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblExpenses.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblExpensesValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblDiff.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
        lblDiffValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString127()));
    }

    /// <summary>
    /// Reloads the grid and the totals from currentShift and does nothing when there is no shift.
    /// </summary>
    private void Fill()
    {
        if (currentShift == null)
        {
            return;
        }

        // Pending quantities are loaded only when the ShiftShowPendingQuantity restriction is
        // denied.
        var fillPendingQty = RestrictionChecks.IsRestrictionDenied(RestrictionChecks.ShiftShowPendingQuantity);

        var shiftDetails = currentShift.LoadDetails(fillPendingQty);
        // btnEdit_Clicked and btnDelete_Clicked look up the selected row in
        // currentShift.ShiftDetails by its grid index.
        grid.Model = shiftDetails;

        lblFinalValue.Text = Currency.ToString(currentShift.TotalFinal);
        lblPendingValue.Text = Currency.ToString(currentShift.Pending());
        
                
        lblExpensesValue.Text = Currency.ToString(currentShift.Expenses());

        // The difference is shown only when something was withdrawn; when TotalWithdrawal is zero
        // the labels keep their earlier visibility and text.
        if (currentShift.TotalWithdrawal > 0)
        {
            lblDiff.Visible = true;
            lblDiffValue.Visible = true;
            // Example: pending 120 and withdrawal 100 give diff 20, shown in red with the first
            // caption; pending 80 gives -20, shown in black with the second caption. Both cases
            // display 20, because the value label uses the absolute difference.
            var diff = currentShift.Pending() - currentShift.TotalWithdrawal;
            PangoStyle style = new PangoStyle
            {
                Bold = true,
                Size = PangoStyle.TextSize.Normal,
            };
            if (diff > 0)
            {
                style.Color = Colors.Red;
                lblDiff.Markup = style.GetMarkup(Translator.GetString(StringTable.GetString81()));
            }
            else
            {
                style.Color = Colors.Black;
                lblDiff.Markup = style.GetMarkup(Translator.GetString(StringTable.GetString82()));
            }
            
            lblDiffValue.Markup = style.GetMarkup(Currency.ToString(Math.Abs(diff)));
        }


    }

    /// <summary>
    /// Restarts the one-shot timer with a 500 ms interval, so a burst of changes causes a single
    /// refresh 500 ms after the last one.
    /// </summary>
    private void OnFilterChanged(object sender, EventArgs e)
    {
        filterTimer.Stop();
        filterTimer.Interval = 500;
        filterTimer.Start();
    }

    /// <summary>
    /// Elapsed is raised on a thread pool thread, so the refresh is queued on the GLib main loop
    /// instead of touching widgets here.
    /// </summary>
    private void FilterTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        GLib.Timeout.Add(1, PrepareTextReport);
    }

    /// <summary>
    /// Returning false makes GLib run this timeout only once.
    /// </summary>
    private bool PrepareTextReport()
    {
        ShowTextReport();
        return false;
    }

    /// <summary>
    /// Renders the lines of receiptReport into the preview; receiptReport must already be set.
    /// </summary>
    private void ShowTextReport()
    {
        txvPreview.Buffer.Text = receiptReport.Display(receiptReport.GetReportLines());
    }

    /// <summary>
    /// Does nothing without a shift. A report entry swaps the grid and the entry buttons for the
    /// preview; key 0 swaps them back.
    /// </summary>
    [UsedImplicitly]
    private void comboReportModule_changed(object o, EventArgs args)
    {
        if (currentShift == null)
        {
            return;
        }

        var index = comboReportModule.GetSelection();
        if (index > 0)
        {
            scwPreview.Visible = true;
            scwGrid.Visible = false;
            btnAdd.Visible = false;
            btnEdit.Visible = false;
            btnDelete.Visible = false;
            receiptReport = reports[index - 1];
            // Filters are cleared and the shift is set before rendering, so the preview shows the
            // whole current shift.
            receiptReport.Filters.Clear();
            receiptReport.CurrentShift = currentShift;
            ShowTextReport();
        }
        else
        {
            scwPreview.Visible = false;
            scwGrid.Visible = true;
            btnAdd.Visible = true;
            btnEdit.Visible = true;
            btnDelete.Visible = true;
        }
    }

    [UsedImplicitly]
    private void btnOpenShift_Clicked(object o, EventArgs args)
    {
        using (ShiftOpenDialog dialog = new ShiftOpenDialog())
        {
            if (dialog.Run() == ResponseType.Ok)
            {
                Shift newShift = null;
                if(lastShift == null)
                {
                    newShift = new Shift
                    {
                        DateTimeOpen = BusinessDomain.Now,
                        DateTimeClose = DateTime.MaxValue,
                        LocationId = cashbookLocationId,
                        DiscountLocationId = discountLocationId,
                        UserId = BusinessDomain.LoggedUser.Id,
                        TotalOpen = dialog.Total
                    };
                    newShift.CommitChanges();
                }
                else
                {
                    newShift = new Shift
                    {
                        DateTimeOpen = BusinessDomain.Now,
                        DateTimeClose = DateTime.MaxValue,
                        LocationId = cashbookLocationId,
                        DiscountLocationId = discountLocationId,
                        UserId = BusinessDomain.LoggedUser.Id,
                        TotalOpen = dialog.Total
                    };
                    newShift.CommitChanges();
                }

                currentShift = newShift;
                Shift.CURRENT_SHIFTID = newShift.Id;
                Shift.CURRENT_SHIFT = newShift;
                btnOpenShift.Sensitive = false;
                btnCloseShift.Sensitive = true;
                Fill();
                ShowShiftPeriod();
            }
        }
        // Runs even when the dialog is cancelled, so the button states always match currentShift.
        ControlValuesInModule();
    }

    [UsedImplicitly]
    private void btnCloseShift_Clicked(object o, EventArgs args)
    {
        if (!ValidateConfigurationForShiftTransfers())
        {
            return;
        }

        // Any pending sales transaction is committed before the count dialog reads the shift.
        SalesPage.TryCommitTransaction();
        using (ShiftCountDialog dialog = new ShiftCountDialog(currentShift))
        {
            if (dialog.Run() == ResponseType.Ok)
            {
                using (var tx = new DbTransaction(BusinessDomain.DataAccessProvider))
                {
                    currentShift.DateTimeClose = BusinessDomain.Now;
                    currentShift.Status = ShiftStatus.CLOSED;
                    currentShift.TotalFinal = dialog.TotalFinal;
                    currentShift.TotalWithdrawal = dialog.TotalWithDrawal;
                    // The count summary is stored as JSON in Details.
                    currentShift.Details = JsonConvert.SerializeObject(dialog.BuildSummary());
                    currentShift.DiffClose = dialog.Pending;

                    // Withdrawn money is moved to the transfer till only when the profile enables
                    // it and the withdrawal is above zero.
                    if (ShiftSettingsProfileDB.CurrentProfile(false).TransferWithdrawal && currentShift.TotalWithdrawal > 0)
                    {
                        AddRestitutionEntryNew(dialog.CurrencyWithdrawal);
                    }

                    // Fill runs before CommitChanges, so the labels show the closing values while
                    // the transaction is still open.
                    Fill();
                    currentShift.CommitChanges();
                    Shift.CURRENT_SHIFTID = 0;
                    Shift.CURRENT_SHIFT = null;
                    // The saved count record, keyed by the shift id, is deleted; tx.Complete is
                    // reached only when every step above ran without throwing.
                    CustomConfig.Delete(ShiftCountRecord.DEFAULT_CATEGORY_NAME, CurrentShift.Id.ToString());
                    tx.Complete();
                }

                // Every report is given the closed shift, and only those whose type name is listed
                // in ShiftEnablePrintsAtClose are printed.
                var closeReports = new List<ReceiptReport>();
                foreach (var item in reports)
                {
                    item.CurrentShift = currentShift;
                    if (ShiftSettingsProfileDB.CurrentProfile(false).ShiftEnablePrintsAtClose.Contains(item.GetType().Name))
                    {
                        closeReports.Add(item);
                    }
                }
                PrintReports(closeReports);
                btnOpenShift.Sensitive = true;
                btnCloseShift.Sensitive = false;
                ShowShiftPeriod();
                Fill();
            }
        }
        ControlValuesInModule();
    }

    /// <summary>
    /// For each currency row with a non-zero total, records a decrease at this cashbook using the
    /// configured outgoing transfer type, then mirrors it into the transfer till through
    /// AddSpecializedTransfer.
    /// </summary>
    private void AddRestitutionEntryNew(List<CurrencyCountRow> reportsList)
    {
        var tills = Location.GetAllByType(LocationType.CashBook);
        var tillMain = Location.GetById(ShiftSettingsProfileDB.CurrentProfile(false).ShiftTransferEntity);
        foreach (var item in reportsList)
        {
            if (item.Total != 0)
            {
                var type = new CashBookEntry();
                type.LocationId = cashbookLocationId;
                type.UserId = BusinessDomain.LoggedUser.Id;
                type.Date = BusinessDomain.Now.Date;
                type.TimeStamp = BusinessDomain.Now;
                type.Amount = item.Total;
                type.Description = Translator.GetString(StringTable.GetString128()) + StringTable.GetString11() + item.Currency.Name;
                type.PaymentDirection = TurnoverDirection.Decrease;

                var transferCBType = CashbookType.Cache.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeOut);
                type.TurnoverType = transferCBType.BaseType;
                type.TurnoverSubType = transferCBType.Id;
                var amountToSave = type.Amount;
                // For a currency whose id is not 1, the target becomes the cash book till whose
                // name starts with the first four characters of tillMain's name and whose currency
                // matches, and the amount is divided by the exchange rate: total 100 at rate 2
                // saves 50. If tillMain's name has four characters or fewer, or no till matches,
                // the configured transfer entity and the full amount are kept. tillMain persists
                // across rows, so later rows match against the till chosen earlier.
                if(item.Currency.Id != 1)
                {
                    foreach (var till in tills)
                    {
                        if (tillMain.Name.Length > 4 && till.Name.StartsWith(tillMain.Name.Substring(0,4)))
                        {
                            if (till.CurrencyId.Equals(item.Currency.Id))
                            {
                                tillMain = till;
                                amountToSave = amountToSave/item.Currency.ExchangeRate;
                                break;
                            }
                        }
                    }
                }

                AddSpecializedTransfer(type, tillMain.Id, amountToSave);
            }
        }
    }

    /// <summary>
    /// Shows the opening total and the start time; the end time is shown only for a closed shift,
    /// otherwise a translated text takes its place.
    /// </summary>
    private void ShowShiftPeriod()
    {
        if (currentShift == null)
        {
            return;
        }
        lblInitialValue.Text = Currency.ToString(currentShift.TotalOpen);
        labelFrom.Text = string.Format(Translator.GetString(StringTable.GetString129()), BusinessDomain.GetFormattedDateTime(currentShift.DateTimeOpen));
        labelTo.Text = string.Format(Translator.GetString(StringTable.GetString130()), currentShift.IsClosed ? BusinessDomain.GetFormattedDateTime(currentShift.DateTimeClose) : Translator.GetString(StringTable.GetString131()));
    }

    [UsedImplicitly]
    private void btnSelectShift_Clicked(object o, EventArgs args)
    {
        using (ShiftChooser dialog = new ShiftChooser())
        {
            if (dialog.Run() == ResponseType.Ok)
            {
                if (dialog.SelectedItems.Length > 0)
                {
                    currentShift = dialog.SelectedItems[0];
                    btnOpenShift.Sensitive = false;
                    btnCloseShift.Sensitive = false;
                    if (CurrentShift == null || (CurrentShift.IsOpen && RestrictionChecks.RequireRestriction(RestrictionChecks.ShiftShowPendingQuantity, false, false)))
                    {
                        comboReportModule.Sensitive = false;
                    }

                    if (currentShift?.IsClosed == true && RestrictionChecks.IsRestrictionDenied(RestrictionChecks.Reports))
                    {
                        comboReportModule.Sensitive = true;
                    }
                    Fill();
                    ShowShiftPeriod();
                    ControlValuesInModule();
                }
            }
        }
    }

    [UsedImplicitly]
    private void btnAdd_Clicked(object o, EventArgs args)
    {
        if (!ValidateConfigurationForShiftTransfers())
        {
            return;
        }

        var cashBookEntry = new CashBookEntry();
        using (EditShiftEntryDialog dialog = new EditShiftEntryDialog(cashBookEntry))
        {
            if (dialog.Run() == ResponseType.Ok)
            {
                cashBookEntry.LocationId = cashbookLocationId;
                cashBookEntry.UserId = BusinessDomain.LoggedUser.Id;
                cashBookEntry.Date = BusinessDomain.Now.Date;
                cashBookEntry.TimeStamp = BusinessDomain.Now;
                // When the lowest bit of the type option is set, the entry is saved together with
                // a transfer through SaveCashBookEntryWiithCurrency; otherwise it is committed
                // alone.
                if (((int) dialog.CurrentType.TypeOption & 1) != 0)
                {
                    var currency = dialog.GetSelectedCurrency();
                    SaveCashBookEntryWiithCurrency(cashBookEntry, currency);
                }
                else
                {
                    cashBookEntry.CommitChanges();
                }
                
                AddTransferEntryWteitherITIsEnabled(cashBookEntry, dialog.PrintPrintEntry);
                
                Fill();
            }
        }
    }

    /// <summary>
    /// Picks the transfer till and amount with the same four-character name prefix and currency
    /// rule as AddRestitutionEntryNew; for example, amount 300 at exchange rate 3 saves 100. The
    /// entry is not committed here; AddSpecializedTransfer commits it with its counterpart.
    /// </summary>
    private void SaveCashBookEntryWiithCurrency(CashBookEntry cashBookEntry, Currency currency)
    {
        var tills = Location.GetAllByType(LocationType.CashBook);
        var tillMain = Location.GetById(ShiftSettingsProfileDB.CurrentProfile(false).ShiftTransferEntity);
        var amountToSave = cashBookEntry.Amount;
        if(currency.Id != 1)
        {
            foreach (var till in tills)
            {
                if (tillMain.Name.Length > 4 && till.Name.StartsWith(tillMain.Name.Substring(0,4)))
                {
                    if (till.CurrencyId.Equals(currency.Id))
                    {
                        tillMain = till;
                        amountToSave = amountToSave/currency.ExchangeRate;
                        break;
                    }
                }
            }
        }

        AddSpecializedTransfer(cashBookEntry, tillMain.Id, amountToSave);
    }
    
    
    /// <summary>
    /// Builds the counter-entry in the target location with the same date, description and user as
    /// the source, then commits source and target together through CommitTransferChanges.
    /// </summary>
    private void AddSpecializedTransfer(CashBookEntry source, long locationId, double amount)
    {
        var target = new CashBookEntry();
        target.Date = source.Date;
        target.Amount = amount;
        target.Description = source.Description;
        target.LocationId = locationId;
        target.UserId = source.UserId;

        CashbookType transferCBType = null;
        // For the listed turnover types, the target increases and uses the incoming transfer type;
        // any other type gives a decrease with the outgoing transfer type. A missing type in the
        // cache would leave transferCBType null, and ValidateConfigurationForShiftTransfers checks
        // for that case only when EnablePaymentTypeToCashbook is on.
        if (source.TurnoverType == TurnoverType.Cash || source.TurnoverType == TurnoverType.CreditNote || source.TurnoverType == TurnoverType.Debit || source.TurnoverType == TurnoverType.Payment || source.TurnoverType == TurnoverType.Collection || source.TurnoverType == TurnoverType.CreditCard)
        {
            target.PaymentDirection = TurnoverDirection.Increase;
            var creditCard = ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeIn;

            transferCBType = CashbookType.Cache.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeIn);
        }
        else
        {
            target.PaymentDirection = TurnoverDirection.Decrease;
            transferCBType = CashbookType.Cache.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeOut);
        }

        target.TurnoverType = transferCBType.BaseType;
        target.TurnoverSubType = transferCBType.Id;

        var baseLocation = Location.Cache.GetById(source.LocationId);
        var targetLocation = Location.Cache.GetById(target.LocationId);
        // A currency rate is set only when the target location's currency is not the default
        // currency, using the source and target amounts.
        if(targetLocation.CurrencyId != Currency.Default.Id)
        {
            target.SetCalculateCurrencyRate(baseLocation, targetLocation, source.Amount, target.Amount);
        }



        source.CommitTransferChanges(target);
    }

    [UsedImplicitly]
    private void btnEdit_Clicked(object o, EventArgs args)
    {
        if (!ValidateConfigurationForShiftTransfers())
        {
            return;
        }

        if (grid.Selection.Count > 0)
        {
            var detail = currentShift.ShiftDetails[grid.Selection[0]];
            if (detail.CashbookID == 0)
            {
                return;
            }

            var cashBookEntry = CashBookEntry.GetCashBookEntryById(detail.CashbookID);
            using (EditShiftEntryDialog dialog = new EditShiftEntryDialog(cashBookEntry))
            {
                if (dialog.Run() == ResponseType.Ok)
                {
                    // An entry whose SrcDocId starts with this prefix is removed through
                    // DeleteTransfer by SrcDocId; any other entry is deleted by its id.
                    if (cashBookEntry.SrcDocId.StartsWith(StringTable.GetString148()))
                    {
                        CashBookEntry.DeleteTransfer(cashBookEntry.SrcDocId);
                    }
                    else
                    {
                        CashBookEntry.Delete(detail.CashbookID);
                    }

                    cashBookEntry.Number = -1;

                    if (((int) dialog.CurrentType.TypeOption & 1) != 0)
                    {
                        var currency = dialog.GetSelectedCurrency();
                        SaveCashBookEntryWiithCurrency(cashBookEntry, currency);
                    }
                    else
                    {
                        cashBookEntry.CommitChanges();
                    }

                    AddTransferEntryWteitherITIsEnabled(cashBookEntry, dialog.PrintPrintEntry);

                    Fill();
                }
            }
        }
    }

    [UsedImplicitly]
    private void btnDelete_Clicked(object o, EventArgs args)
    {
        var responseID = Message.ShowQuestionDialog(Translator.GetString(StringTable.GetString149()), Translator.GetString(StringTable.GetString150()), 
            StringTable.GetString80(),
            StringTable.GetString53(), MessageButtons.OkCancel);
        if (responseID != ResponseType.Ok)
        {
            return;
        }
        
        if (grid.Selection.Count > 0)
        {
            var detail = currentShift.ShiftDetails[grid.Selection[0]];
            if (detail.CashbookID == 0)
            {
                return;
            }

            var cashBookEntry = CashBookEntry.GetCashBookEntryById(detail.CashbookID);
            if (cashBookEntry.SrcDocId.StartsWith(StringTable.GetString148()))
            {
                CashBookEntry.DeleteTransfer(cashBookEntry.SrcDocId);
            }
            else
            {
                CashBookEntry.Delete(detail.CashbookID);
            }

            Fill();
        }
    }

    /// <summary>
    /// Sends each report to the customer order printer. The controller's interface decides between
    /// the fiscal and the kitchen print path, and any other printer type prints nothing. The
    /// finally block disposes the progress window even if a print throws.
    /// </summary>
    private void PrintReports(List<ReceiptReport> reportsList)
    {
        try
        {
            exportProgress = new MessageProgress(Translator.GetString(StringTable.GetString151()), null);
            exportProgress.Show();
            foreach (var repo in reportsList)
            {
                BusinessDomain.DeviceManager.TryReceiptPrinterCommand((r) =>
                {
                    var device = BusinessDomain.DeviceManager;
                    if (device.CustomerOrderPrinter is ICashReceiptPrinterController printer)
                    {
                        PrintShiftReportWithFiscalPrinter(device, printer, repo, true);
                    }
                    else if (device.CustomerOrderPrinter is IKitchenPrinterController kitchenPrinter)
                    {
                        PrintShiftReportWithKitchenPrinter(device, kitchenPrinter, repo, true);
                    }
                }, false);
            }
        }
        finally
        {
            exportProgress.Dispose();
            exportProgress = null;
        }
    }
    
    [UsedImplicitly]
    private void btnPrint_Clicked(object o, EventArgs args)
    {
        if (currentShift == null)
        {
            return;
        }

        if (currentShift.IsOpen && !ShiftSettingsProfileDB.CurrentProfile(false).AllowPrintInOpenShift)
        {
            MessageError.ShowDialog(Translator.GetString(StringTable.GetString152()), ErrorSeverity.ApplicationWarning, null);
            return;
        }
        
        if (comboReportModule.GetSelection() == 0)
        {
            foreach (var item in reports)
            {
                if (item.GetType() == typeof (ShiftCashbookReport))
                {
                    item.CurrentShift = currentShift;
                    receiptReport = item;
                    break;
                }
            }
        }


        // The preview is rendered again and its text is the gate: an empty report is not printed.
        ShowTextReport();
        if (string.IsNullOrEmpty(txvPreview.Buffer.Text))
        {
            return;
        }

        try
        {
            exportProgress = new MessageProgress(Translator.GetString(StringTable.GetString151()), null);
            exportProgress.Show();
            BusinessDomain.DeviceManager.TryReceiptPrinterCommand(r =>
            {
                var device = BusinessDomain.DeviceManager;
                if (device.CustomerOrderPrinter is ICashReceiptPrinterController printer)
                {
                    PrintShiftReportWithFiscalPrinter(device, printer, receiptReport, true);
                }
                else if (device.CustomerOrderPrinter is IKitchenPrinterController kitchenPrinter)
                {
                    PrintShiftReportWithKitchenPrinter(device, kitchenPrinter, receiptReport, true);
                }
            }, false);
        }
        finally
        {
            exportProgress.Dispose();
            exportProgress = null;
        }
    }

    /// <summary>
    /// The progress value is set through PresentationDomain.Invoke instead of directly from the
    /// caller.
    /// </summary>
    private void PrintingProgress(double progress)
    {
        PresentationDomain.Invoke(() => { exportProgress.Progress = progress; });
    }

    [UsedImplicitly]
    protected void btnClose_Clicked(object o, EventArgs args)
    {
        // Closing answers the dialog with Cancel.
        dlgShiftReceiptReports.Respond(ResponseType.Cancel);
    }

    [UsedImplicitly]
    protected void btnClear_Clicked(object o, EventArgs args)
    {
        // Restarts the timer with its current interval, which is 500 ms after OnFilterChanged has
        // run or the library default of 100 ms before, so the preview refreshes once it elapses.
        filterTimer.Stop();
        filterTimer.Start();
    }
    
    /// <summary>
    /// Checks the transfer settings only when EnablePaymentTypeToCashbook is on. It fails with a
    /// warning when the transfer entity is the shift's own entity, or when either transfer cashbook
    /// type is missing from the cache. Closing, adding and editing call it first.
    /// </summary>
    private bool ValidateConfigurationForShiftTransfers()
    {
        if (ShiftSettingsGlobalDB.CurrentProfile(false).EnablePaymentTypeToCashbook)
        {
            if (ShiftSettingsProfileDB.CurrentProfile(false).ShiftTransferEntity == ShiftSettingsProfileDB.CurrentProfile(false).ShiftEntity)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString153()), ErrorSeverity.ApplicationWarning, null);
                return false;
            }

            var cbTypeOut = CashbookType.Cache.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeOut);
            var cbTypeIn = CashbookType.Cache.GetById(ShiftSettingsGlobalDB.CurrentProfile(false).TransferCBTypeIn);
            if (cbTypeOut == null || cbTypeIn == null)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString154()), ErrorSeverity.ApplicationWarning, null);
                return false;
            }
        }

        return true;
    }
}
