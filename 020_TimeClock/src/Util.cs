/*
 * Builds the time-clock screens and their settings. Two list panels share one layout of a title
 * header above a scrolling list, and rebuild their rows from the HR business layer on every
 * Refresh. A click on a row or an add button opens an edit dialog; a true result rebuilds the list
 * and raises Changed. The attendance panel keeps a date range and a selected employee id as state
 * shared by Reload, which recomputes totals and per-employee summaries, and ShowDays, which lists
 * that employee's days with their punches. The file also holds the add-in configuration read by
 * the points panel and a permission check.
 */
namespace TimeClock
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::App.Resources;
    using global::Gtk;
    using global::Warehouse.AxisWidgets;
    using global::Warehouse.Business;
    using global::Warehouse.Business.Entities;
    using global::Warehouse.Presentation.Dialogs;
    using Hr = global::Warehouse.Business.Hr;

    /// <summary>
    /// Subclasses add their own controls to Header after this constructor has placed the title, and
    /// must refill List themselves in Refresh.
    /// </summary>
    public abstract class ListPanelBase : Box
    {
        /// <summary>
        /// Horizontal row whose first child is the title label; anything appended later sits after
        /// it.
        /// </summary>
        protected readonly Box Header;
        /// <summary>
        /// Vertical row container placed inside a scroll window that takes the remaining height.
        /// </summary>
        protected readonly Box List;

        /// <summary>
        /// Implementations clear List and rebuild it completely, so calling it again never
        /// duplicates rows.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Raised only through OnChanged, which subclasses call after an edit dialog reports
        /// success.
        /// </summary>
        public event EventHandler Changed;

        protected ListPanelBase(string title) : base(Orientation.Vertical, 12)
        {
            MarginTop = MarginBottom = MarginEnd = MarginStart = 16;
            Header = new Box(Orientation.Horizontal, 8);
            Label titleLabel = Theme.CreateLabel(StringResources.GetString1(), title, 0.0f);
            // The title takes all spare width, which pushes controls appended by subclasses to the
            // far end of the header.
            titleLabel.Hexpand = true;
            Header.Append(titleLabel);
            Append(Header);
            List = new Box(Orientation.Vertical, 6);
            ScrolledWindow scroll = AxisLayout.VerticalScroll(List, false);
            scroll.Vexpand = true;
            AxisLayout.Transparent(scroll);
            Append(scroll);
        }

        /// <summary>
        /// The null-conditional call makes raising the event harmless when nobody has subscribed.
        /// </summary>
        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps an already built row in a styled button; the click handler drops sender and args
        /// and just runs onClick.
        /// </summary>
        protected static Button CreateButton(Widget child, string name, Action onClick)
        {
            Button button = new Button { Child = child, Name = name };
            button.AddCssClass(StringResources.GetString2());
            button.Clicked += (sender, args) => onClick();
            return button;
        }

        protected static Box CreateRowBox()
        {
            Box row = new Box(Orientation.Horizontal, 10);
            row.AddCssClass(StringResources.GetString3());
            return row;
        }

        /// <summary>
        /// The detail label is added only for non-empty text, so a row with no detail shows a
        /// single line.
        /// </summary>
        protected static Box CreateNameBox(string name, string detail)
        {
            Box box = new Box(Orientation.Vertical, 2) { Hexpand = true };
            box.Append(Theme.CreateLabel(StringResources.GetString4(), name, 0.0f));
            if (!string.IsNullOrEmpty(detail))
                box.Append(Theme.CreateLabel(StringResources.GetString5(), detail, 0.0f));
            return box;
        }
    }

    public sealed class EmployeesPanel : ListPanelBase
    {
        /// <summary>
        /// Every text change triggers a full Refresh, so filtering is live and always re-queries
        /// employees.
        /// </summary>
        private readonly Entry txtFilter;

        public EmployeesPanel() : base(Translator.GetString(StringResources.GetString225()))
        {
            txtFilter = new Entry { Name = StringResources.GetString232(), PlaceholderText = Translator.GetString(StringResources.GetString233()), WidthRequest = 260 };
            txtFilter.AddCssClass(StringResources.GetString234());
            txtFilter.Changed += OnFilterChanged;
            Header.Append(txtFilter);
            Button btnAdd = Theme.CreateButton(Translator.GetString(StringResources.GetString75()), true, StringResources.GetString235(), StringResources.GetString236());
            btnAdd.Hexpand = false;
            btnAdd.Clicked += OnAddClicked;
            Header.Append(btnAdd);
        }

        /// <summary>
        /// PIN owners are loaded once into a set so each row's PIN chip is a constant-time lookup
        /// instead of a query per employee.
        /// </summary>
        public override void Refresh()
        {
            Theme.ClearChildren(List);
            HashSet<long> withPin = new HashSet<long>(Hr.EmployeePin.GetEmployeeIdsWithPin());
            // Trimming means a filter of only spaces counts as empty and shows everyone.
            string needle = (txtFilter.Text ?? string.Empty).Trim();
            // Matches the filter as a case-insensitive substring of either name or code, with null
            // treated as empty. Sorting on !IsActive puts false first, so active employees come
            // before inactive ones, then by name. Example: filter " ab " becomes "ab" and matches
            // name "Abel" or code "XAB1".
            List<Hr.Employee> employees = Hr.Employee.GetAll()
                .Where(employee => needle.Length == 0 ||
                    (employee.FullName ?? string.Empty).IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    (employee.Code ?? string.Empty).IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .OrderBy(employee => !employee.IsActive)
                .ThenBy(employee => employee.FullName)
                .ToList();
            // Two messages: one when there is no filter, another when the filter matched nothing.
            if (employees.Count == 0)
            {
                List.Append(Theme.CreateLabel(StringResources.GetString5(), needle.Length == 0 ? Translator.GetString(StringResources.GetString238()) : Translator.GetString(StringResources.GetString237()), 0.0f));
                return;
            }
            foreach (Hr.Employee employee in employees)
            {
                // The click delegate below captures this local, so each button edits its own
                // employee.
                Hr.Employee current = employee;
                Box row = CreateRowBox();
                row.Append(CreateNameBox(current.FullName, current.Code));
                if (!current.IsActive)
                    row.Append(Theme.CreateChip(Translator.GetString(StringResources.GetString239()), StringResources.GetString29()));
                // Every employee row gets exactly one of two chips, depending on whether its id is
                // in the PIN set.
                row.Append(withPin.Contains(current.Id)
                    ? Theme.CreateChip(Translator.GetString(StringResources.GetString178()), StringResources.GetString23())
                    : Theme.CreateChip(Translator.GetString(StringResources.GetString240()), StringResources.GetString20()));
                // The button name is a fixed prefix plus the id, unique per employee. The employee
                // is fetched again by id before editing, so the dialog gets a fresh record rather
                // than the one loaded for this list.
                List.Append(CreateButton(row, StringResources.GetString241() + current.Id.ToString(), delegate
                {
                    if (DialogBuilder.EditEmployee(Hr.Employee.GetById(current.Id)))
                    {
                        Refresh();
                        OnChanged();
                    }
                }));
            }
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Passing null asks the dialog to create a new employee instead of editing one.
        /// </summary>
        private void OnAddClicked(object sender, EventArgs e)
        {
            if (DialogBuilder.EditEmployee(null))
            {
                Refresh();
                OnChanged();
            }
        }
    }

    public sealed class PunchPointsPanel : ListPanelBase
    {
        public PunchPointsPanel() : base(Translator.GetString(StringResources.GetString170()))
        {
            Button btnAdd = Theme.CreateButton(Translator.GetString(StringResources.GetString90()), true, StringResources.GetString242(), StringResources.GetString243());
            btnAdd.Hexpand = false;
            btnAdd.Clicked += OnAddClicked;
            Header.Append(btnAdd);
        }

        /// <summary>
        /// A hint label always goes first, so the list is never blank even when there are no
        /// points. The point whose id equals the configured PointId is marked as this terminal's
        /// point.
        /// </summary>
        public override void Refresh()
        {
            Theme.ClearChildren(List);
            List.Append(Theme.CreateLabel(StringResources.GetString5(), Translator.GetString(StringResources.GetString244()), 0.0f));
            List<Hr.PunchPoint> points = Hr.PunchPoint.GetAll().ToList();
            long currentPointId = TimeClockConfiguration.Current.PointId;
            foreach (Hr.PunchPoint point in points)
            {
                Hr.PunchPoint current = point;
                Box row = CreateRowBox();
                // Only entry-only points get a detail line; null otherwise leaves the name alone.
                row.Append(CreateNameBox(current.Name, current.EntryOnly ? Translator.GetString(StringResources.GetString245()) : null));
                if (current.Id == currentPointId)
                    row.Append(Theme.CreateChip(Translator.GetString(StringResources.GetString246()), StringResources.GetString22()));
                // The inactive chip takes precedence; the availability check runs only for active
                // points, and any non-null result from it marks the point with a warning chip.
                if (!current.IsActive)
                    row.Append(Theme.CreateChip(Translator.GetString(StringResources.GetString239()), StringResources.GetString29()));
                else if (PunchService.ValidatePointAvailability(current) != null)
                    row.Append(Theme.CreateChip(Translator.GetString(StringResources.GetString247()), StringResources.GetString20()));
                List.Append(CreateButton(row, StringResources.GetString248() + current.Id.ToString(), delegate
                {
                    // Unlike the employees panel, the point object loaded for this list is handed
                    // straight to the dialog.
                    if (DialogBuilder.EditPunchPoint(current))
                    {
                        Refresh();
                        OnChanged();
                    }
                }));
            }
        }

        private void OnAddClicked(object sender, EventArgs e)
        {
            if (DialogBuilder.EditPunchPoint(null))
            {
                Refresh();
                OnChanged();
            }
        }
    }

    public sealed class AttendancePanel : Box
    {
        /// <summary>
        /// Inclusive date range; PickDate keeps from no later than to.
        /// </summary>
        private DateTime from;
        private DateTime to;
        private readonly Button btnFrom;
        private readonly Button btnTo;
        private readonly Box metrics;
        private readonly Box employeesList;
        private readonly Box daysList;
        private readonly Label lblDays;
        /// <summary>
        /// Zero means no employee selected; Reload replaces any id that has no summary in the
        /// current range.
        /// </summary>
        private long selectedEmployee;

        /// <summary>
        /// The range starts as the first of the current month through today. The date buttons get
        /// empty text here and show dates only once Reload runs.
        /// </summary>
        public AttendancePanel() : base(Orientation.Vertical, 12)
        {
            MarginTop = MarginBottom = MarginEnd = MarginStart = 16;
            to = DateTime.Today;
            from = new DateTime(to.Year, to.Month, 1);
            Box header = new Box(Orientation.Horizontal, 8);
            Label title = Theme.CreateLabel(StringResources.GetString1(), Translator.GetString(StringResources.GetString6()), 0.0f);
            title.Hexpand = true;
            header.Append(title);
            btnFrom = Theme.CreateButton(string.Empty, false, StringResources.GetString7(), StringResources.GetString8());
            btnFrom.Hexpand = false;
            btnFrom.Clicked += OnFromClicked;
            header.Append(btnFrom);
            btnTo = Theme.CreateButton(string.Empty, false, StringResources.GetString9(), StringResources.GetString8());
            btnTo.Hexpand = false;
            btnTo.Clicked += OnToClicked;
            header.Append(btnTo);
            Append(header);
            metrics = new Box(Orientation.Horizontal, 8);
            Append(metrics);
            Box body = new Box(Orientation.Horizontal, 12) { Vexpand = true };
            employeesList = new Box(Orientation.Vertical, 6);
            ScrolledWindow employeesScroll = AxisLayout.VerticalScroll(employeesList, false);
            employeesScroll.Hexpand = true;
            AxisLayout.Transparent(employeesScroll);
            body.Append(employeesScroll);
            Box daysCard = Theme.CreateCard(null);
            daysCard.Hexpand = false;
            // Fixed width of 340 for the day card; -1 leaves its height unconstrained.
            daysCard.SetSizeRequest(340, -1);
            lblDays = Theme.CreateLabel(StringResources.GetString1(), Translator.GetString(StringResources.GetString10()), 0.0f);
            daysCard.Append(lblDays);
            daysList = new Box(Orientation.Vertical, 6);
            ScrolledWindow daysScroll = AxisLayout.VerticalScroll(daysList, false);
            daysScroll.Vexpand = true;
            AxisLayout.Transparent(daysScroll);
            daysCard.Append(daysScroll);
            body.Append(daysCard);
            Append(body);
        }

        /// <summary>
        /// Cancelling leaves the range untouched and skips Reload. A reversed range is swapped:
        /// with from on the 10th and to on the 20th, choosing the 25th as from gives from the 20th
        /// and to the 25th.
        /// </summary>
        private void PickDate(bool pickFrom)
        {
            using (ChooseDate dialog = new ChooseDate(pickFrom ? from : to))
            {
                if ((int)dialog.Run() != (int)ResponseType.Ok)
                    return;
                if (pickFrom)
                    from = dialog.Selection.Date;
                else
                    to = dialog.Selection.Date;
            }
            if (from > to)
            {
                DateTime swap = from;
                from = to;
                to = swap;
            }
            Reload();
        }

        /// <summary>
        /// Rebuilds everything from one attendance query for the range. The four metrics are summed
        /// hours, summed overtime, the number of rows with an open day and the number of rows with
        /// lateness above zero.
        /// </summary>
        public void Reload()
        {
            Theme.SetButtonText(btnFrom, string.Format(Translator.GetString(StringResources.GetString11()), BusinessDomain.GetFormattedDate(from)));
            Theme.SetButtonText(btnTo, string.Format(Translator.GetString(StringResources.GetString12()), BusinessDomain.GetFormattedDate(to)));
            List<Hr.Attendance> rows = Hr.Attendance.Get(from, to).ToList();
            Dictionary<long, Hr.Employee> employees = Hr.Employee.GetAll().ToDictionary(employee => employee.Id);
            Theme.ClearChildren(metrics);
            metrics.Append(Theme.CreateMetric(Translator.GetString(StringResources.GetString13()), Theme.FormatTwoDecimals(rows.Sum(row => row.Hours))));
            metrics.Append(Theme.CreateMetric(Translator.GetString(StringResources.GetString14()), Theme.FormatTwoDecimals(rows.Sum(row => row.OvertimeHours))));
            metrics.Append(Theme.CreateMetric(Translator.GetString(StringResources.GetString15()), rows.Count(row => row.OpenDay).ToString()));
            metrics.Append(Theme.CreateMetric(Translator.GetString(StringResources.GetString16()), rows.Count(row => row.MinutesLate > 0).ToString()));
            Theme.ClearChildren(employeesList);
            // Groups rows by employee and falls back to the id as text when the employee is not in
            // the lookup. Days counts rows with hours or an open day. Example: rows of 8 hours, 0
            // hours open and 0 hours closed give Hours 8, Days 2, Open 1.
            List<cb<long, string, double, double, int, int>> summaries = rows
                .GroupBy(row => row.EmployeeId)
                .Select(group => new cb<long, string, double, double, int, int>(
                    group.Key,
                    employees.TryGetValue(group.Key, out Hr.Employee employee) ? employee.FullName : group.Key.ToString(),
                    group.Sum(row => row.Hours),
                    group.Sum(row => row.OvertimeHours),
                    group.Count(row => row.Hours > 0.0 || row.OpenDay),
                    group.Count(row => row.OpenDay)))
                .OrderBy(summary => summary.Name)
                .ToList();
            if (summaries.Count == 0)
                employeesList.Append(Theme.CreateLabel(StringResources.GetString5(), Translator.GetString(StringResources.GetString17()), 0.0f));
            // All is true for an empty list, so with no summaries the selection resets to 0;
            // otherwise a selection that vanished moves to the first employee by name.
            if (summaries.All(summary => summary.EmployeeId != selectedEmployee))
                selectedEmployee = summaries.Count > 0 ? summaries[0].EmployeeId : 0L;
            foreach (cb<long, string, double, double, int, int> summary in summaries)
            {
                long employeeId = summary.EmployeeId;
                Box row = new Box(Orientation.Horizontal, 10);
                row.AddCssClass(StringResources.GetString3());
                Box nameBox = new Box(Orientation.Vertical, 2) { Hexpand = true };
                nameBox.Append(Theme.CreateLabel(StringResources.GetString4(), summary.Name, 0.0f));
                nameBox.Append(Theme.CreateLabel(StringResources.GetString5(), string.Format(Translator.GetString(StringResources.GetString18()), summary.Days), 0.0f));
                row.Append(nameBox);
                if (summary.Open > 0)
                    row.Append(Theme.CreateChip(string.Format(Translator.GetString(StringResources.GetString19()), summary.Open), StringResources.GetString20()));
                if (summary.Overtime > 0.0)
                    row.Append(Theme.CreateChip(string.Format(Translator.GetString(StringResources.GetString21()), Theme.FormatTwoDecimals(summary.Overtime)), StringResources.GetString22()));
                row.Append(Theme.CreateChip(Theme.FormatTwoDecimals(summary.Hours), StringResources.GetString23()));
                Button button = new Button { Child = row, Name = StringResources.GetString24() + employeeId.ToString() };
                button.AddCssClass(StringResources.GetString2());
                // The handler captures this Reload's rows and lookup, so switching employee
                // redraws the day list without querying attendance again.
                button.Clicked += delegate
                {
                    selectedEmployee = employeeId;
                    ShowDays(rows, employees);
                };
                employeesList.Append(button);
            }
            // Redraws the day list so it follows the possibly changed selection.
            ShowDays(rows, employees);
        }

        /// <summary>
        /// Shows the selected employee's name, or a placeholder text when the id is not in the
        /// lookup.
        /// </summary>
        private void ShowDays(List<Hr.Attendance> rows, Dictionary<long, Hr.Employee> employees)
        {
            Theme.ClearChildren(daysList);
            lblDays.Text = employees.TryGetValue(selectedEmployee, out Hr.Employee employee) ? employee.FullName : Translator.GetString(StringResources.GetString10());
            // No punch query runs without a selection. The end passed is the day after to, so the
            // range reaches past the start of the last day.
            List<Hr.Punch> punches = selectedEmployee > 0 ? Hr.Punch.GetForEmployee(selectedEmployee, from, to.AddDays(1.0)) : new List<Hr.Punch>();
            // Only rows of the selected employee, newest day first.
            foreach (Hr.Attendance day in rows.Where(IsSelected).OrderByDescending(row => row.Date))
            {
                Box card = new Box(Orientation.Vertical, 2);
                card.AddCssClass(StringResources.GetString3());
                Box header = new Box(Orientation.Horizontal, 8);
                Label label = Theme.CreateLabel(StringResources.GetString4(), BusinessDomain.GetFormattedDate(day.Date), 0.0f);
                label.Hexpand = true;
                header.Append(label);
                if (day.OpenDay)
                    header.Append(Theme.CreateChip(Translator.GetString(StringResources.GetString25()), StringResources.GetString20()));
                if (day.MinutesLate > 0)
                    header.Append(Theme.CreateChip(string.Format(Translator.GetString(StringResources.GetString26()), day.MinutesLate), StringResources.GetString27()));
                // Days with automatic origin are marked with their own chip.
                if (day.Origin == Hr.AttendanceOrigin.Automatic)
                    header.Append(Theme.CreateChip(Translator.GetString(StringResources.GetString28()), StringResources.GetString29()));
                header.Append(Theme.CreateChip(Theme.FormatTwoDecimals(day.Hours), StringResources.GetString23()));
                card.Append(header);
                // Punches are matched to the day by calendar date, sorted by time, and each is
                // shown as a direction marker followed by the formatted time; a day with no
                // punches gets no text line.
                string text = string.Join(StringResources.GetString30(), punches
                    .Where(punch => punch.Moment.Date == day.Date.Date)
                    .OrderBy(punch => punch.Moment)
                    .Select(punch => (punch.Direction == Hr.PunchDirection.Entry ? StringResources.GetString250() : StringResources.GetString249()) + punch.Moment.ToString(StringResources.GetString46())));
                if (text.Length > 0)
                    card.Append(Theme.CreateLabel(StringResources.GetString5(), text, 0.0f));
                daysList.Append(card);
            }
        }

        private void OnFromClicked(object sender, EventArgs e)
        {
            PickDate(true);
        }

        private void OnToClicked(object sender, EventArgs e)
        {
            PickDate(false);
        }

        /// <summary>
        /// Used as the filter in ShowDays; it reads the selectedEmployee field at each call.
        /// </summary>
        private bool IsSelected(Hr.Attendance row)
        {
            return row.EmployeeId == selectedEmployee;
        }
    }

    /// <summary>
    /// Registered as a configuration add-in through the extension path on the attribute.
    /// </summary>
    [global::ValtaTro.Addins.Extension("/Warehouse/Business/Config")]
    public class TimeClockConfiguration : IConfigurationAddin
    {
        /// <summary>
        /// Looks up the shared instance from the application configuration's add-ins by this type
        /// and casts it.
        /// </summary>
        public static TimeClockConfiguration Current => (TimeClockConfiguration)BusinessDomain.AppConfiguration.Addins[typeof(TimeClockConfiguration)];

        /// <summary>
        /// The default in the attribute string and the field initialiser are both -1.
        /// </summary>
        [ConfigurationMember("-1")]
        public long PointId
        {
            get { return pointId; }
            set { pointId = value; }
        }

        /// <summary>
        /// Default of 6 both in the attribute string and in the field initialiser.
        /// </summary>
        [ConfigurationMember("6")]
        public int ResetSeconds
        {
            get { return resetSeconds; }
            set { resetSeconds = value; }
        }

        private long pointId = -1L;
        private int resetSeconds = 6;
    }

    /// <summary>
    /// The two constants are menu identifiers; CanManage reads its restriction key from
    /// StringResources, not from them.
    /// </summary>
    public static class TimeClockSecurity
    {
        public const string MenuTimeClock = "mnuTimeClock";
        public const string ManageTimeClock = "mnuTimeClockManage";

        public static bool CanManage()
        {
            // Short-circuits so the restriction tree is never queried when nobody is logged in;
            // only the Enabled state grants access.
            return BusinessDomain.LoggedUser != null && BusinessDomain.RestrictionTree.GetRestriction(StringResources.GetString31()) == UserRestrictionState.Enabled;
        }
    }
}
