/*
 * Shows a filtered cash book as a list of entries, plus a summary grid that totals income, expense
 * and balance per month, week or day, with opening and closing balances for the chosen date range.
 * Six report filters feed RefreshEntries. It reloads the entry grid, recomputes the footers and
 * balance labels, and calls RebuildSummary. Unless it is redrawing, it also saves the filters into
 * DocumentQueryState, and IniFilterPack restores them when the page is next built. Filter changes
 * go through a 500 ms one-shot timer whose elapsed handler hands the refresh to the GTK main loop.
 * The button handlers open entry, transfer and print dialogs, commit or delete entries, write
 * application log entries and then refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Timers;
using App;
using App.Localization;
using Gtk;
using Timer = System.Timers.Timer;
using Warehouse.Business;
using Warehouse.Business.Documenting;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Reporting;
using Grid = Warehouse.Component.ListView.ListView;
using Column = Warehouse.Component.ListView.Column;
using CashBookEntry = Warehouse.Business.Entities.CashBookEntry;

namespace CashBookExtensions
{
    internal partial class CashBookReportPage : WbpBase
    {
        /// <summary>
        /// Static, so every page instance shares the count read in the constructor. Together with
        /// the license status, it gates new, transfer, edit, delete and cash order printing at the
        /// threshold of 100.
        /// </summary>
        protected static long operationsCount = 0;

        /// <summary>
        /// One consumer shared by all instances; only its Status is read here.
        /// </summary>
        private static readonly LicenseConsumer License = new LicenseConsumer();

        [Builder.ObjectAttribute] protected Box hboxRoot;
        [Builder.ObjectAttribute] protected Box hboxFilter;
        [Builder.ObjectAttribute] protected ScrolledWindow scwGrid;
        [Builder.ObjectAttribute] protected Label lblSummary;
        [Builder.ObjectAttribute] protected ToggleButton tbtnMonthly;
        [Builder.ObjectAttribute] protected ToggleButton tbtnWeekly;
        [Builder.ObjectAttribute] protected ToggleButton tbtnDaily;
        [Builder.ObjectAttribute] protected ScrolledWindow scwSummary;
        [Builder.ObjectAttribute] protected Button btnDocument;
        [Builder.ObjectAttribute] protected Button btnClose;
        [Builder.ObjectAttribute] protected Button btnNew;
        [Builder.ObjectAttribute] protected Button btnTransfer;
        [Builder.ObjectAttribute] protected Button btnEdit;
        [Builder.ObjectAttribute] protected Button btnDelete;
        [Builder.ObjectAttribute] protected Button btnCashOrder;
        [Builder.ObjectAttribute] protected Button btnRefresh;
        [Builder.ObjectAttribute] protected Button btnEditCbTypes;
        [Builder.ObjectAttribute] protected Box algIcon;
        [Builder.ObjectAttribute] protected Label lblInitial;
        [Builder.ObjectAttribute] protected Label lblInitialValue;
        [Builder.ObjectAttribute] protected Label lblEnd;
        [Builder.ObjectAttribute] protected Label lblEndValue;

        /// <summary>
        /// Entry list. Each refresh replaces its Model with a LazyListModel of CashBookEntry, which
        /// RebuildSummary and the button handlers cast back to entries.
        /// </summary>
        protected readonly Grid grid;
        protected Column colIncome;
        protected Column colExpense;

        /// <summary>
        /// Summary grid. Each RebuildSummary run gives it a new BindingListModel of SummaryRow.
        /// </summary>
        protected readonly Grid secondGrid;
        protected Column colSummaryIncome;
        protected Column colSummaryExpense;
        protected Column colSummaryBalance;

        /// <summary>
        /// Either a date range or, in 24-hour mode, a date-time range. Its filter Values are read
        /// as an object array with the start at index 0 and the end at index 1.
        /// </summary>
        protected readonly ReportFilterDateRange reportFilterDateRange;
        protected readonly ReportFilterFind reportFilterLocation;
        protected readonly ReportFilterFind reportFilterLocationGroup;
        protected readonly ReportFilterFind reportFilterUser;
        protected readonly ReportFilterFind reportFilterDescription;
        protected readonly ReportFilterChoose reportFilterTurnoverType;
        /// <summary>
        /// Turnover type codes mapped to names, refilled by ReloadTurnoverTypes.
        /// </summary>
        protected Dictionary<int, string> LookupTypes = new Dictionary<int, string>();
        protected readonly bool editAllowed;
        protected readonly bool deleteAllowed;

        /// <summary>
        /// One-shot debounce timer created in IniFilterPack and restarted by every filter change.
        /// </summary>
        protected Timer timer;

        /// <summary>
        /// These delegates are created lazily from the static helper methods below on first use,
        /// then reused by every instance.
        /// </summary>
        protected static Func<CashBookEntry, DateTime> FuncMinDate;
        protected static Func<CashBookEntry, DateTime> FuncMaxDate;
        protected static Func<CashBookEntry, bool> FuncPaymentDirectionIsIncome;
        protected static Func<CashBookEntry, bool> FuncPaymentDirectionIsExpense;
        protected static Func<CashBookEntry, double> FuncCashBookEntryAmount1;
        protected static Func<CashBookEntry, double> FuncCashBookEntryAmount2;
        protected static Func<SummaryRow, double> FuncSummaryIncome;
        protected static Func<SummaryRow, double> FuncSummaryExpense;
        protected static Func<SummaryRow, double> FuncSummaryBalance;

        public override string PageTitle => Translator.GetString(StringTable.GetString20());

        protected override string PageDescription => Translator.GetString(StringTable.GetString20());

        public CashBookReportPage()
        {
            // A failed count query is ignored, leaving the count from an earlier page or the
            // initial zero.
            try
            {
                operationsCount = (long)BusinessDomain.DataAccessProvider.ExecuteScalar(StringTable.GetString94(), new DbParam[] { });
            }
            catch
            { 
            }

            // Both grids show footers for the totals set in RefreshEntries and RebuildSummary.
            // Each allows one selected row, which the handlers read as Selection[0].
            grid = new Grid
            {
                Name = StringTable.GetString95(),
                FooterVisible = true,
                AllowMultipleSelect = false
            };

            secondGrid = new Grid
            {
                Name = StringTable.GetString96(),
                FooterVisible = true,
                AllowMultipleSelect = false
            };

            // In 24-hour mode the filter works on the entry time stamp with a date-time range;
            // otherwise it works on the date field alone.
            if (BusinessDomain.AppConfiguration.Mode24Hours)
            {
                reportFilterDateRange = new ReportFilterDateTimeRange(true, true, DataFilterLabel.DateTimeRange,
                    DataField.TimeStamp);
            }
            else
            {
                reportFilterDateRange = new ReportFilterDateRange(true, true, DataFilterLabel.DateRange, DataField.Date);
            }

            reportFilterLocation =
                new ReportFilterFind(true, true, DataFilterLabel.Location, DataField.LocationName);
            reportFilterLocationGroup =
                new ReportFilterFind(true, true, DataFilterLabel.LocationGroup, DataField.LocationGroupName);
            reportFilterUser = new ReportFilterFind(true, true, DataFilterLabel.User, DataField.UserName);
            reportFilterDescription =
                new ReportFilterFind(true, true, DataFilterLabel.Description, DataField.Description);
            reportFilterTurnoverType = new ReportFilterChoose(true, true,
                CashBookEntry.GetAllTurnoverTypeFilters(), DataFilterLabel.PaymentType,
                DataField.PaymentTypeCode);

            // Loading the Glade layout fills the Builder-bound widget fields, and every step below
            // relies on them.
            ComponentHelper.LoadLocalGlade(this, StringTable.GetString97(), StringTable.GetString98());
            Add(hboxRoot);

            // Help is bound both to keys reaching the root box and to keys reported through
            // OuterKeyPressed.
            hboxRoot.KeyPressEvent += delegate (object sender, KeyPressEventArgs args)
            {
                if (KeyShortcuts.Equal(args.Event, KeyShortcuts.HelpKey))
                {
                    FormHelper.ShowWindowHelp(StringTable.GetString120());
                }
            };

            OuterKeyPressed += delegate (object o, KeyPressEventArgs args)
            {
                if (KeyShortcuts.Equal(args.Event, KeyShortcuts.HelpKey))
                {
                    FormHelper.ShowWindowHelp(StringTable.GetString120());
                }
            };

            var cashbookIcon = FormHelper.LoadImage(StringTable.GetString16(), 32, 32);
            algIcon.Add(cashbookIcon);
            cashbookIcon.Show();

            // New and transfer both follow the new-entry restriction. Edit and delete permissions
            // are stored here and applied later in UpdateButtonStates.
            btnTransfer.Sensitive =
                btnNew.Sensitive = BusinessDomain.RestrictionTree.GetRestriction(
                    MenuItems.CashBookNewEntry) == UserRestrictionState.Enabled;
            editAllowed = BusinessDomain.RestrictionTree.GetRestriction(
                MenuItems.CashBookEditEntry) ==
                          UserRestrictionState.Enabled;
            deleteAllowed = BusinessDomain.RestrictionTree.GetRestriction(
                MenuItems.CashBookDeleteEntry) ==
                            UserRestrictionState.Enabled;

            // Filters are packed and restored, and the timer created, before the first refresh
            // below reads them.
            IniFilterPack();
            IniColumnsPack();
            IniTurnoverSummaryPack();

            btnDocument.SetChildImage(FormHelper.LoadImage(StringTable.GetString57(), 24, 24));
            btnClose.SetChildImage(FormHelper.LoadImage(StringTable.GetString32(), 24, 24));

            btnNew.SetChildImage(FormHelper.LoadImage(StringTable.GetString27(), 24, 24));
            btnTransfer.SetChildImage(FormHelper.LoadImage(StringTable.GetString99(), 24, 24));
            btnEdit.SetChildImage(FormHelper.LoadImage(StringTable.GetString100(), 24, 24));

            btnDelete.SetChildImage(FormHelper.LoadImage(StringTable.GetString101(), 24, 24));
            btnCashOrder.SetChildImage(FormHelper.LoadImage(StringTable.GetString16(), 24, 24));
            btnRefresh.SetChildImage(FormHelper.LoadImage(StringTable.GetString102(), 24, 24));
            btnEditCbTypes.SetChildImage(FormHelper.LoadImage(StringTable.GetString103(), 24, 24));

            btnClose.SetChildLabelText(Translator.GetString(StringTable.GetString104()));
            btnDocument.SetChildLabelText(Translator.GetString(StringTable.GetString58()));
            btnNew.SetChildLabelText(Translator.GetString(StringTable.GetString105()));
            btnTransfer.SetChildLabelText(Translator.GetString(StringTable.GetString106()));
            btnEdit.SetChildLabelText(Translator.GetString(StringTable.GetString107()));
            btnDelete.SetChildLabelText(Translator.GetString(StringTable.GetString108()));
            btnCashOrder.SetChildLabelText(Translator.GetString(StringTable.GetString109()));
            btnRefresh.SetChildLabelText(Translator.GetString(StringTable.GetString110()));
            btnEditCbTypes.SetChildLabelText(Translator.GetString(StringTable.GetString111()));
            lblSummary.SetText(Translator.GetString(StringTable.GetString112()));
            tbtnMonthly.SetChildLabelText(Translator.GetString(StringTable.GetString113()));
            tbtnWeekly.SetChildLabelText(Translator.GetString(StringTable.GetString114()));
            tbtnDaily.SetChildLabelText(Translator.GetString(StringTable.GetString115()));

            // After the types editor closes, the turnover filter choices and the LookupTypes map
            // are reloaded so both reflect the edited types.
            btnEditCbTypes.Clicked += delegate
            {
                var editor = new ChooseEditCashbookType();
                editor.Run();

                reportFilterTurnoverType.SetNewValues(CashBookEntry.GetAllTurnoverTypeFilters());

                ReloadTurnoverTypes();
            };

            // initial and end period
            lblInitial.SetText(Translator.GetString(StringTable.GetString116()));
            // Both value labels start with the same text until GetInitialandEndPeriod writes the
            // balances during the first refresh.
            lblInitialValue.Text = StringTable.GetString117();

            lblEnd.SetText(Translator.GetString(StringTable.GetString118()));
            lblEndValue.Text = StringTable.GetString117();

            lblInitial.SetFontCss(ExtraFonts.FromString(StringTable.GetString119()));
            lblInitialValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString119()));

            lblEnd.SetFontCss(ExtraFonts.FromString(StringTable.GetString119()));
            lblEndValue.SetFontCss(ExtraFonts.FromString(StringTable.GetString119()));

            InitializePage();

            // Passing true loads the data without writing the just-restored filters back to
            // DocumentQueryState.
            RefreshEntries(true);
        }

        /// <summary>
        /// Lays out the date range on its own, then a four-column grid of label and entry pairs:
        /// location and location group on row 0, user and turnover type on row 1, description on
        /// row 2.
        /// </summary>
        private void IniFilterPack()
        {
            hboxFilter.PackStart(reportFilterDateRange.Label, false, true, 0);
            hboxFilter.PackStart(reportFilterDateRange.EntryWidget, false, true, 0);
            Gtk.Grid gridArea = new Gtk.Grid
            {
                ColumnSpacing = 4,
                RowSpacing = 4
            };

            // The AttachLegacy arguments are left, right, top and bottom cells, so 0, 1, 0, 1 is
            // column 0 of row 0.
            gridArea.AttachLegacy(reportFilterLocation.Label, 0, 1, 0, 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterLocation.EntryWidget, 1, 2, 0, 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterLocationGroup.Label, 2, 3, 0, 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterLocationGroup.EntryWidget, 3, 4, 0, 1, AttachOptions.Fill, AttachOptions.Fill, 0, 0);

            gridArea.AttachLegacy(reportFilterUser.Label, 0, 1, 1, 2, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterUser.EntryWidget, 1, 2, 1, 2, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterTurnoverType.Label, 2, 3, 1, 2, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterTurnoverType.EntryWidget, 3, 4, 1, 2, AttachOptions.Fill, AttachOptions.Fill, 0, 0);

            gridArea.AttachLegacy(reportFilterDescription.Label, 0, 1, 2, 3, AttachOptions.Fill, AttachOptions.Fill, 0, 0);
            gridArea.AttachLegacy(reportFilterDescription.EntryWidget, 1, 2, 2, 3, AttachOptions.Fill, AttachOptions.Fill, 0, 0);

            hboxFilter.PackStart(gridArea, false, true, 0);
            hboxFilter.ShowAll();

            // Saved queries are keyed by a type's full name and hold their filter at index 0,
            // matching what RefreshEntries stores. The description filter uses the string type as
            // its key.
            if (DocumentQueryState.TryGetByClass(typeof(DateTime).FullName, out DataQuery filter))
            {
                reportFilterDateRange.SetDataFilter(filter.Filters[0]);
            }

            if (DocumentQueryState.TryGetByClass(typeof(Location).FullName, out filter))
            {
                reportFilterLocation.SetDataFilter(filter.Filters[0]);
            }

            if (DocumentQueryState.TryGetByClass(typeof(LocationsGroup).FullName, out filter))
            {
                reportFilterLocationGroup.SetDataFilter(filter.Filters[0]);
            }

            if (DocumentQueryState.TryGetByClass(typeof(User).FullName, out filter))
            {
                reportFilterUser.SetDataFilter(filter.Filters[0]);
            }

            if (DocumentQueryState.TryGetByClass(typeof(string).FullName, out filter))
            {
                reportFilterDescription.SetDataFilter(filter.Filters[0]);
            }

            if (DocumentQueryState.TryGetByClass(typeof(TurnoverTypeMatcher).FullName, out filter))
            {
                reportFilterTurnoverType.SetDataFilter(filter.Filters[0]);
            }

            // Handlers are attached only after restoring, so restored values do not schedule a
            // refresh through them.
            reportFilterDateRange.FilterChanged += OnIncomeFilterChanged;
            reportFilterLocation.FilterChanged += OnLocationFilterChanged;
            reportFilterLocationGroup.FilterChanged += OnLocationGroupFilterChanged;
            reportFilterUser.FilterChanged += OnUserFilterChanged;
            reportFilterDescription.FilterChanged += OnDescriptionFilterChanged;
            reportFilterTurnoverType.FilterChanged += OnTurnoverTypeFilterChanged;

            // With AutoReset false the timer fires once per Start. Its Elapsed event runs off the
            // GTK thread, which is why OnRefreshTimerElapsed defers the work.
            timer = new Timer();
            timer.AutoReset = false;
            timer.Interval = 500;
            timer.Elapsed += OnRefreshTimerElapsed;
        }

        public void ReloadTurnoverTypes()
        {
            // Clearing first lets this run repeatedly. Dictionary.Add throws if the source yields
            // the same key twice.
            LookupTypes.Clear();

            foreach (KeyValuePair<int, string> row in CashBookEntry.GetAllTurnoverTypes())
            {
                LookupTypes.Add(row.Key, row.Value);
            }
        }

        /// <summary>
        /// Stopping and starting again resets the 500 ms interval. A burst of filter changes
        /// therefore ends in one refresh, 500 ms after the last change.
        /// </summary>
        protected void RestartRefreshTimer()
        {
            timer.Stop();
            timer.Start();
        }

        protected void OnRefreshTimerElapsed(object sender, ElapsedEventArgs args)
        {
            // A zero-delay GLib timeout runs OnRefreshTimeout on the GTK main loop, where widgets
            // may be changed.
            GLib.Timeout.Add(0, OnRefreshTimeout);
        }

        /// <summary>
        /// With bRedraw true, the data and totals are rebuilt but the filters are not saved. With
        /// false, each filter is also stored under its key for the next restore.
        /// </summary>
        protected void RefreshEntries(bool bRedraw)
        {
            DataFilter dateRangeDataFilter = reportFilterDateRange.GetDataFilter();
            DataFilter locationDataFilter = reportFilterLocation.GetDataFilter();
            DataFilter locationGroupDataFilter = reportFilterLocationGroup.GetDataFilter();
            DataFilter userDataFilter = reportFilterUser.GetDataFilter();
            DataFilter descriptionDataFilter = reportFilterDescription.GetDataFilter();
            DataFilter cashbookEntryTypesDataFilter = reportFilterTurnoverType.GetDataFilter();
            var filters = new[]
            {
                dateRangeDataFilter, locationDataFilter, locationGroupDataFilter,
                userDataFilter, descriptionDataFilter, cashbookEntryTypesDataFilter
            };

            // The range-end balances come from the data provider, not from the entry list loaded
            // next.
            GetInitialandEndPeriod();

            LazyListModel<CashBookEntry> list =
                CashBookEntry.GetAll(new DataQuery(filters));

            grid.Model = list;

            // The selection is cleared on an empty list, set to the first row when nothing is
            // selected, and moved to the last row when the old index is past the end. For example,
            // index 7 on a 5-row list becomes 4.
            if (grid.Model.Count == 0)
            {
                grid.Selection.Clear();
            }
            else if (grid.Selection.Count == 0)
            {
                grid.Selection.Select(0);
            }
            else if (grid.Selection[0] >= grid.Model.Count)
            {
                grid.Selection.Select(grid.Model.Count - 1);
            }

            // The footers sum the Income and Expense properties across all loaded entries.
            colIncome.FooterText =
                Currency.ToString(
                    list.Sum(entry => entry.Income), PriceType.Sale);
            colExpense.FooterText =
                Currency.ToString(
                    list.Sum(entry => entry.Expense), PriceType.Sale);

            // RebuildSummary reads grid.Model, so it must run after the new list is assigned.
            RebuildSummary();

            if (bRedraw)
            {
                return;
            }

            DocumentQueryState.SetByClass(typeof(DateTime).FullName, new DataQuery(dateRangeDataFilter));
            DocumentQueryState.SetByClass(typeof(Location).FullName, new DataQuery(locationDataFilter));
            DocumentQueryState.SetByClass(typeof(LocationsGroup).FullName, new DataQuery(locationGroupDataFilter));
            DocumentQueryState.SetByClass(typeof(User).FullName, new DataQuery(userDataFilter));
            DocumentQueryState.SetByClass(typeof(string).FullName, new DataQuery(descriptionDataFilter));
            DocumentQueryState.SetByClass(typeof(TurnoverTypeMatcher).FullName, new DataQuery(cashbookEntryTypesDataFilter));
        }

        /// <summary>
        /// Reads the range start and end, plus the first value of the location and location group
        /// filters. It turns those ids into strings, or null when absent, and asks the provider for
        /// the cash book balance at each end.
        /// </summary>
        private void GetInitialandEndPeriod()
        {
            // Index 0 is the range start and index 1 its end.
            DateTime startTime = (DateTime)((object[])reportFilterDateRange.GetDataFilter().Values)[0];
            DateTime endTime = (DateTime)((object[])reportFilterDateRange.GetDataFilter().Values)[1];

            // FirstOrDefault gives null when a filter has no values, which becomes a null id
            // below.
            object locationId = ((object[])reportFilterLocation.GetDataFilter().Values).FirstOrDefault();
            object locationGroupId = ((object[])reportFilterLocationGroup.GetDataFilter().Values).FirstOrDefault();

            double totalInitial = BusinessDomain.DataAccessProvider.GetCashbookBalance(startTime, locationId?.ToString(), locationGroupId?.ToString());
            double totalAccumulatedAmount = BusinessDomain.DataAccessProvider.GetCashbookBalance(endTime, locationId?.ToString(), locationGroupId?.ToString());

            lblInitialValue.Text = Currency.ToString(totalInitial, PriceType.Sale);
            lblEndValue.Text = Currency.ToString(totalAccumulatedAmount, PriceType.Sale);
        }

        /// <summary>
        /// Builds one SummaryRow per period, newest first, walking backwards from the end of the
        /// range to its start. An empty entry list yields no rows and zero footers.
        /// </summary>
        protected void RebuildSummary()
        {
            // The cast relies on RefreshEntries having assigned a LazyListModel.
            LazyListModel<CashBookEntry> list = (LazyListModel<CashBookEntry>)grid.Model;
            var summaryItems = new List<SummaryRow>();

            if (list.Count > 0)
            {
                PeriodFilter period = new PeriodFilter();
                DataFilter dateFilter = reportFilterDateRange.GetDataFilter();

                // An open start or end of the date filter falls back to the earliest or latest
                // entry Date in the list.
                object minValue = ((object[])dateFilter.Values)[0];
                if (minValue == null)
                {
                    if (FuncMinDate == null)
                    {
                        FuncMinDate = GetDateForMin;
                    }

                    minValue = list.Min(FuncMinDate);
                }

                DateTime minDate = (DateTime)minValue;

                object maxValue = ((object[])dateFilter.Values)[1];
                if (maxValue == null)
                {
                    if (FuncMaxDate == null)
                    {
                        FuncMaxDate = GetDateForMax;
                    }

                    maxValue = list.Max(FuncMaxDate);
                }

                DateTime maxDate = (DateTime)maxValue;
                // For monthly and weekly modes, the range is widened to whole periods before the
                // walk starts at maxDate.
                ClampRangeToPeriod(ref minDate, ref maxDate);
                period.MaxDate = maxDate;

                if (FuncPaymentDirectionIsIncome == null)
                {
                    FuncPaymentDirectionIsIncome = IsIncomeDirection;
                }

                // Entries are split by payment direction once, so each period only filters these
                // two lists. An entry in neither direction lands in no summary row.
                var incomes = list.Where(FuncPaymentDirectionIsIncome).ToList();

                if (FuncPaymentDirectionIsExpense == null)
                {
                    FuncPaymentDirectionIsExpense = IsExpenseDirection;
                }

                var expenses = list.Where(FuncPaymentDirectionIsExpense).ToList();

                // Monthly example for a non-leap year, range 15 March to 10 May. It is clamped to
                // 1 March through 31 May, giving rows for (30 April, 31 May], (31 March, 30 April]
                // and (28 February, 31 March]. The next MaxDate, 28 February, is before 1 March,
                // so the loop stops. A MinValue end, produced when a step back fails, also stops
                // it.
                while (period.MaxDate > DateTime.MinValue && minDate <= period.MaxDate)
                {
                    period.MinDate = PreviousPeriodStart(period.MaxDate);
                    // Each row is labelled with the end date of its period.
                    SummaryRow row = new SummaryRow { Date = period.MaxDate };

                    IEnumerable<CashBookEntry> periodIncomes = incomes.Where(period.IsWithinPeriod);
                    if (FuncCashBookEntryAmount1 == null)
                    {
                        FuncCashBookEntryAmount1 = GetEntryAmount;
                    }

                    row.Income = periodIncomes.Select(FuncCashBookEntryAmount1).Sum();

                    // Expenses are matched with the same half-open test as incomes.
                    IEnumerable<CashBookEntry> periodExpenses = expenses.Where(period.IsWithinPeriodForExpense);
                    if (FuncCashBookEntryAmount2 == null)
                    {
                        FuncCashBookEntryAmount2 = GetEntryAmountForExpense;
                    }

                    row.Expense = periodExpenses.Select(FuncCashBookEntryAmount2).Sum();

                    summaryItems.Add(row);
                    // Moving the window back by setting MaxDate to the old MinDate keeps the
                    // periods next to each other with no gap or overlap. In monthly mode, an end
                    // of 31 March steps to 28 or 29 February, the last day of the previous month.
                    period.MaxDate = period.MinDate;
                }
            }

            // A fresh model is assigned even when the list is empty, so old rows are cleared.
            secondGrid.Model = new BindingListModel(summaryItems);

            if (FuncSummaryIncome == null)
            {
                FuncSummaryIncome = SummaryIncomeOf;
            }

            // Since each row's Balance is its own income minus expense, the balance footer equals
            // the income total minus the expense total.
            colSummaryIncome.FooterText = Currency.ToString(summaryItems.Sum(FuncSummaryIncome), PriceType.Sale);

            if (FuncSummaryExpense == null)
            {
                FuncSummaryExpense = SummaryExpenseOf;
            }

            colSummaryExpense.FooterText = Currency.ToString(summaryItems.Sum(FuncSummaryExpense), PriceType.Sale);

            if (FuncSummaryBalance == null)
            {
                FuncSummaryBalance = SummaryBalanceOf;
            }

            colSummaryBalance.FooterText = Currency.ToString(summaryItems.Sum(FuncSummaryBalance), PriceType.Sale);
        }

        /// <summary>
        /// Monthly: 15 March becomes 1 March and 10 May becomes 31 May. Weekly: both ends move to
        /// the culture's first weekday on or after them (see StartOfWeek), and the end moves one
        /// week further. In daily mode, or with no toggle active, the range is unchanged.
        /// </summary>
        protected void ClampRangeToPeriod(ref DateTime minDate, ref DateTime maxDate)
        {
            if (tbtnMonthly.Active)
            {
                minDate = new DateTime(minDate.Year, minDate.Month, 1);
                maxDate = new DateTime(maxDate.Year, maxDate.Month, DateTime.DaysInMonth(maxDate.Year, maxDate.Month));
            }
            else
            {
                if (!tbtnWeekly.Active)
                {
                    return;
                }

                minDate = StartOfWeek(minDate);
                // AddDaysSafe caps at MaxValue instead of throwing near the end of the calendar.
                maxDate = AddDaysSafe(StartOfWeek(maxDate), 7);
            }
        }

        /// <summary>
        /// Returns the exclusive lower bound of the period ending at date. That is the last day of
        /// the previous month in monthly mode, 7 days earlier in weekly mode, and one day earlier
        /// otherwise.
        /// </summary>
        protected DateTime PreviousPeriodStart(DateTime date)
        {
            DateTime resultDate;

            if (tbtnMonthly.Active)
            {
                // Stepping back throws when the result would fall before year 1. MinValue is returned
                // instead so the summary loop condition ends the walk.
                try
                {
                    // Day 1 of the month minus one day is the previous month's last day, so any
                    // date in March gives the last day of February.
                    resultDate = new DateTime(date.Year, date.Month, 1).AddDays(-1);
                }
                catch (ArgumentOutOfRangeException)
                {
                    resultDate = DateTime.MinValue;
                }
            }
            else
            {
                return AddDaysSafe(date, tbtnWeekly.Active ? -7 : -1);
            }

            return resultDate;
        }

        /// <summary>
        /// Adds the days from date forward to the culture's first weekday, so a date already on
        /// that day is returned as is. With Monday first, a Wednesday gives 1 - 3 = -2, plus 7 = 5,
        /// which is the following Monday.
        /// </summary>
        protected static DateTime StartOfWeek(DateTime date)
        {
            int num =
                (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek -
                (int)
                date.DayOfWeek;

            if (num < 0)
            {
                num += 7;
            }

            return AddDaysSafe(date, num);
        }

        /// <summary>
        /// When the result would leave the DateTime range, clamps to MaxValue for positive days and
        /// MinValue otherwise.
        /// </summary>
        protected static DateTime AddDaysSafe(DateTime date, int days)
        {
            try
            {
                return date.AddDays(days);
            }
            catch (ArgumentOutOfRangeException)
            {
                return days > 0 ? DateTime.MaxValue : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Opens a print preview of the grid's rows, converted with ToDataTable, under a translated
        /// title and the current formatted date.
        /// </summary>
        protected static void PrintGrid(Grid grid)
        {
            FormHelper.PrintPreviewObject(new Report { ReportName = Translator.GetString(StringTable.GetString133()), ReportDate = BusinessDomain.GetFormattedDate(BusinessDomain.Now), ReportDetails = grid.ToDataTable(true) });
        }

        /// <summary>
        /// Picks the print dialog by turnover type. The first six types use CashBookPrintDialog and
        /// are subject to the license check before the preview. The balance-decrease and return
        /// types use CashBookEntryExpenseDialog. Any other type does nothing, and each dialog is
        /// disposed in finally.
        /// </summary>
        protected static void EditEntryByType(CashBookEntry entry)
        {
            switch (entry.TurnoverType)
            {
                case TurnoverType.EntryIncome:
                case TurnoverType.EntryExpense:
                case TurnoverType.PaymentIncome:
                case TurnoverType.PaymentExpense:
                case TurnoverType.Sale:
                case TurnoverType.Deposit:
                    var cashBookEntryIncomeDialog = new CashBookPrintDialog(entry);

                    try
                    {
                        if (cashBookEntryIncomeDialog.Run() == ResponseType.Ok)
                        {
                            // At 100 or more operations with an invalid license, only a warning is
                            // shown and no preview opens.
                            if (operationsCount >= 100 && License.Status == LicenseConsumerStatus.Invalid)
                            {
                                MessageError.ShowDialog(Translator.GetString(StringTable.GetString134()), ErrorSeverity.Warning);
                            }
                            else
                            {
                                FormHelper.PrintPreviewObject(cashBookEntryIncomeDialog.GetDocument());
                            }
                        }
                    }
                    finally
                    {
                        ((IDisposable)cashBookEntryIncomeDialog)?.Dispose();
                    }
                    break;
                case TurnoverType.EntryBalanceDecrease:
                case TurnoverType.PaymentBalanceDecrease:
                case TurnoverType.Return:
                    var cashBookEntryExpenseDialog = new CashBookEntryExpenseDialog(entry);

                    try
                    {
                        if (cashBookEntryExpenseDialog.Run() == ResponseType.Ok)
                        {
                            FormHelper.PrintPreviewObject(cashBookEntryExpenseDialog.GetDocument());
                        }
                    }
                    finally
                    {
                        ((IDisposable)cashBookEntryExpenseDialog)?.Dispose();
                    }
                    break;
            }
        }

        /// <summary>
        /// Makes the three period buttons act as one group: turning one on turns the other two off
        /// and rebuilds the summary.
        /// </summary>
        [UsedImplicitly]
        protected void tbtnSummary_Toggled(object o, EventArgs args)
        {
            ToggleGroupFilter toggleFilter = new ToggleGroupFilter { toggledButton = (ToggleButton)o };
            // Turning a button off returns here, so clearing the other buttons below does not
            // rebuild each time. If the user turns the active one off, none stays active, and the
            // next rebuild groups by day.
            if (!toggleFilter.toggledButton.Active)
            {
                return;
            }

            // IsOtherToggle compares by reference, so the toggled button is left alone and only
            // the other two are cleared.
            foreach (ToggleButton toggleButton in new ToggleButton[] { tbtnMonthly, tbtnWeekly, tbtnDaily }.Where(toggleFilter.IsOtherToggle))
            {
                toggleButton.Active = false;
            }

            RebuildSummary();
        }

        /// <summary>
        /// Prints the entry list, then the summary, as two separate previews.
        /// </summary>
        [UsedImplicitly]
        protected void btnPrint_Clicked(object o, EventArgs args)
        {
            PrintGrid(grid);
            PrintGrid(secondGrid);
        }

        [UsedImplicitly]
        protected void btnClose_Clicked(object o, EventArgs args)
        {
            base.RequestClose();
        }

        /// <summary>
        /// Shift.DisableShiftID and EnableShiftID bracket the dialog. An OK result commits the
        /// entry, refreshes, and opens the print flow when the dialog reports a cash order printed.
        /// A non-OK result still refreshes when IsSaveAndNew is set.
        /// </summary>
        [UsedImplicitly]
        protected void btnNew_Clicked(object o, EventArgs args)
        {
            if (operationsCount >= 100 && License.Status == LicenseConsumerStatus.Invalid)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString135()), ErrorSeverity.Warning);
            }
            else
            {
                Shift.DisableShiftID();

                using (var cbe = new EditCashBookEntryDialog())
                {
                    if (cbe.Run() == ResponseType.Ok)
                    {
                        // The commit happens before the refresh, so the new entry is in the
                        // reloaded list.
                        cbe.GetCashBookEntry().CommitChanges();
                        RefreshEntries(false);

                        if (cbe.IsCashOrderPrinted())
                        {
                            EditEntryByType(cbe.GetCashBookEntry());
                        }
                    }
                    else if (cbe.IsSaveAndNew)
                    {
                        RefreshEntries(false);
                    }
                }

                Shift.EnableShiftID();
            }
        }

        /// <summary>
        /// Opens an empty transfer dialog. On OK, the from entry commits together with the to entry
        /// and the list reloads.
        /// </summary>
        [UsedImplicitly]
        protected void btnTransfer_Clicked(object o, EventArgs args)
        {
            if (operationsCount >= 100 && License.Status == LicenseConsumerStatus.Invalid)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString135()), ErrorSeverity.Warning);
            }
            else
            {
                Shift.DisableShiftID();

                using (var cashbookTransferDialog = new TransferCashBookDialog(null, null))
                {
                    if (cashbookTransferDialog.Run() == ResponseType.Ok)
                    {
                        cashbookTransferDialog.GetFromEntry().CommitTransferChanges(cashbookTransferDialog.GetToEntry());
                        RefreshEntries(false);
                    }
                }

                Shift.EnableShiftID();
            }
        }

        /// <summary>
        /// After the license check, an empty list makes this do nothing. Transfer entries,
        /// recognised by their source document id prefix, are reloaded by number with their second
        /// part and edited in the transfer dialog. Other entries use the entry dialog, where OK
        /// commits, optionally prints, and logs the old and new turnover type and amount.
        /// </summary>
        [UsedImplicitly]
        protected void btnEdit_Clicked(object o, EventArgs args)
        {
            if (operationsCount >= 100 && License.Status == LicenseConsumerStatus.Invalid)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString136()), ErrorSeverity.Warning);
                return;
            }

            if (grid.Model.Count == 0)
            {
                return;
            }

            Shift.DisableShiftID();

            // Selection holds at most one index because multiple selection is off.
            CashBookEntry entry = (CashBookEntry)grid.Model[grid.Selection[0]];

            if (entry.SrcDocId.StartsWith(StringTable.GetString137()))
            {
                entry = CashBookEntry.GetCashBookEntryById(entry.Number);
                CashBookEntry c = entry.GetCashBookEntryTansferPart2();

                using (var cashbookTransferDialog = new TransferCashBookDialog(entry, c))
                {
                    if (cashbookTransferDialog.Run() == ResponseType.Ok)
                    {
                        cashbookTransferDialog.GetFromEntry().CommitTransferChanges(cashbookTransferDialog.GetToEntry());
                    }
                }
            }
            else
            {
                // Type and amount are captured before the dialog can change the entry, so the log
                // can show both versions.
                var turnoverTypeBefore = entry.TurnoverType;
                var amountBefore = entry.Amount;

                var cashBookEntryEditDialog = new EditCashBookEntryDialog(entry);

                try
                {
                    if (cashBookEntryEditDialog.Run() == ResponseType.Ok)
                    {
                        cashBookEntryEditDialog.GetCashBookEntry().CommitChanges();
                        if (cashBookEntryEditDialog.IsCashOrderPrinted())
                        {
                            EditEntryByType(cashBookEntryEditDialog.GetCashBookEntry());
                        }

                        ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString138()),
                                Enum.GetName(typeof(TurnoverType), turnoverTypeBefore),
                                Enum.GetName(typeof(TurnoverType), cashBookEntryEditDialog.GetCashBookEntry().TurnoverType), amountBefore, cashBookEntryEditDialog.GetCashBookEntry().Amount),
                            StringTable.GetString139());
                    }
                }
                finally
                {
                    ((IDisposable)cashBookEntryEditDialog)?.Dispose();
                }
            }

            Shift.EnableShiftID();

            // Refreshes in both branches and whatever the dialog result, also saving the current
            // filters.
            btnRefresh_Clicked(o, args);
        }

        /// <summary>
        /// Refuses entries dated before the close-operations time, comparing TimeStamp in 24-hour
        /// mode and Date otherwise. Transfers are deleted as a pair by source document id, other
        /// entries by number. Each path first asks for Yes and logs only when the delete call
        /// returns true.
        /// </summary>
        [UsedImplicitly]
        protected void btnDelete_Clicked(object o, EventArgs args)
        {
            if (operationsCount >= 100 && License.Status == LicenseConsumerStatus.Invalid)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString140()), ErrorSeverity.Warning);
                return;
            }

            CashBookEntry entry = (CashBookEntry)grid.Model[grid.Selection[0]];
            DateTime closeOperationsDatetime = BusinessDomain.GetCloseOperationsDatetime();

            if ((BusinessDomain.AppConfiguration.Mode24Hours ? entry.TimeStamp : entry.Date).CompareTo(closeOperationsDatetime) < 0)
            {
                MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString47()), BusinessDomain.GetFormattedDateTime(closeOperationsDatetime)), ErrorSeverity.Warning);
                return;
            }

            if (entry.SrcDocId.StartsWith(StringTable.GetString137()))
            {
                if (Message.ShowDialog(Translator.GetString(StringTable.GetString141()), string.Empty, Translator.GetString(StringTable.GetString142()), StringTable.GetString101(), MessageButtons.YesNo) != ResponseType.Yes)
                {
                    return;
                }

                // The amount is read before deleting so the log message can still show it.
                var amount = entry.Amount;

                if (CashBookEntry.DeleteTransfer(entry.SrcDocId))
                {
                    ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString143()),
                            amount),
                        StringTable.GetString139());
                }
            }
            else
            {
                if (Message.ShowDialog(Translator.GetString(StringTable.GetString144()), string.Empty, Translator.GetString(StringTable.GetString145()), StringTable.GetString101(), MessageButtons.YesNo) != ResponseType.Yes)
                {
                    return;
                }

                var turnoverType = entry.TurnoverType;
                var amount = entry.Amount;

                if (CashBookEntry.Delete(entry.Number))
                {
                    ApplicationLogEntry.AddNew(string.Format(Translator.GetString(StringTable.GetString146()),
                            Enum.GetName(typeof(TurnoverType), turnoverType), amount),
                        StringTable.GetString139());
                }
            }

            btnRefresh_Clicked(o, args);
            RefreshEntries(false);
        }

        [UsedImplicitly]
        protected void btnCashOrder_Clicked(object o, EventArgs args)
        {
            // Reprints the selected entry through the same type-based flow used after saving.
            EditEntryByType((CashBookEntry)grid.Model[grid.Selection[0]]);
        }

        [UsedImplicitly]
        protected void btnRefresh_Clicked(object o, EventArgs args)
        {
            RefreshEntries(false);
        }

        /// <summary>
        /// Every filter handler only restarts the debounce timer; the reload itself happens in
        /// OnRefreshTimeout.
        /// </summary>
        protected void OnIncomeFilterChanged(object sender, EventArgs e)
        {
            RestartRefreshTimer();
        }

        protected void OnLocationFilterChanged(object sender, EventArgs e)
        {
            RestartRefreshTimer();
        }

        protected void OnLocationGroupFilterChanged(object sender, EventArgs e)
        {
            RestartRefreshTimer();
        }

        protected void OnUserFilterChanged(object sender, EventArgs e)
        {
            RestartRefreshTimer();
        }

        protected void OnDescriptionFilterChanged(object sender, EventArgs e)
        {
            RestartRefreshTimer();
        }

        protected void OnTurnoverTypeFilterChanged(object sender, EventArgs e)
        {
            RestartRefreshTimer();
        }

        /// <summary>
        /// Edit and delete need a selection and their permission. Cash order also needs edit
        /// permission and stays off for loan entries.
        /// </summary>
        protected void UpdateButtonStates(object sender, EventArgs e)
        {
            btnEdit.Sensitive = grid.Selection.Count > 0 && editAllowed;
            btnDelete.Sensitive = grid.Selection.Count > 0 && deleteAllowed;
            btnCashOrder.Sensitive = grid.Selection.Count > 0 && editAllowed && ((CashBookEntry)grid.Model[grid.Selection[0]]).TurnoverType != TurnoverType.Loan;
        }

        /// <summary>
        /// Row activation acts as the Edit button, and only while that button is enabled.
        /// </summary>
        protected void OnRowActivated(object sender, RowActivatedArgs e)
        {
            if (btnEdit.Sensitive)
            {
                btnEdit.Click();
            }
        }

        /// <summary>
        /// Returning false removes the GLib timeout, so the refresh runs once per timer expiry.
        /// </summary>
        protected bool OnRefreshTimeout()
        {
            RefreshEntries(false);
            return false;
        }

        protected static double GetIncome(CashBookEntry entry)
        {
            return entry.Income;
        }

        protected static double GetExpense(CashBookEntry entry)
        {
            return entry.Expense;
        }

        /// <summary>
        /// Both date helpers read Date rather than TimeStamp, even in 24-hour mode.
        /// </summary>
        protected static DateTime GetDateForMin(CashBookEntry entry)
        {
            return entry.Date;
        }

        protected static DateTime GetDateForMax(CashBookEntry entry)
        {
            return entry.Date;
        }

        protected static bool IsIncomeDirection(CashBookEntry entry)
        {
            return entry.PaymentDirection == TurnoverDirection.Income;
        }

        protected static bool IsExpenseDirection(CashBookEntry entry)
        {
            return entry.PaymentDirection == TurnoverDirection.Expense;
        }

        /// <summary>
        /// Summary rows sum Amount; the direction split decides whether it counts as income or
        /// expense.
        /// </summary>
        protected static double GetEntryAmount(CashBookEntry entry)
        {
            return entry.Amount;
        }

        protected static double GetEntryAmountForExpense(CashBookEntry entry)
        {
            return entry.Amount;
        }

        protected static double SummaryIncomeOf(SummaryRow row)
        {
            return row.Income;
        }

        protected static double SummaryExpenseOf(SummaryRow row)
        {
            return row.Expense;
        }

        protected static double SummaryBalanceOf(SummaryRow row)
        {
            return row.Balance;
        }

        /// <summary>
        /// A period is the half-open span (MinDate, MaxDate]: an entry on MinDate belongs to the
        /// older period, one on MaxDate to this one. Both methods apply the same test, one used for
        /// incomes and one for expenses.
        /// </summary>
        protected class PeriodFilter
        {
            public DateTime MinDate;
            public DateTime MaxDate;

            public bool IsWithinPeriod(CashBookEntry entry)
            {
                return entry.Date > MinDate && entry.Date <= MaxDate;
            }

            public bool IsWithinPeriodForExpense(CashBookEntry entry)
            {
                return entry.Date > MinDate && entry.Date <= MaxDate;
            }
        }

        /// <summary>
        /// One summary line: the period end date, summed income and expense, and Balance as their
        /// difference. For example, 500 income and 200 expense give 300.
        /// </summary>
        protected class SummaryRow
        {
            protected DateTime summaryDateTime;
            protected double income;
            protected double expense;

            public DateTime Date
            {
                get => summaryDateTime;
                set => summaryDateTime = value;
            }

            public double Income
            {
                get => income;
                set => income = value;
            }

            public double Expense
            {
                get => expense;
                set => expense = value;
            }

            public double Balance => Income - Expense;
        }

        /// <summary>
        /// Holds the button whose event fired; IsOtherToggle selects the other buttons by comparing
        /// object identity.
        /// </summary>
        protected class ToggleGroupFilter
        {
            public ToggleButton toggledButton;

            public bool IsOtherToggle(ToggleButton button)
            {
                return (object)button != toggledButton;
            }
        }

        /// <summary>
        /// Its full type name is the key under which the turnover type filter is saved and
        /// restored. MatchesTurnoverType tests a lookup pair's key against the enum's integer
        /// value.
        /// </summary>
        protected class TurnoverTypeMatcher
        {
            public TurnoverType turnoverType;

            public TurnoverTypeMatcher(TurnoverType type)
            {
                turnoverType = type;
            }

            public bool MatchesTurnoverType(KeyValuePair<int, string> pair)
            {
                return pair.Key == (int)turnoverType;
            }
        }
    }
}
