/*
 * Builds a workbook page with a left rail of toggle buttons and a stack holding nine panels plus a
 * placeholder label, all keyed by shared section names. The constructor builds the layout and
 * wires each panel's change events so edits in one panel reload the related panels.
 * RefreshNavigation rebuilds the rail in gym or spa order and hides sections by mode and
 * permission. Show then selects a section, syncs the toggle buttons under the switching flag and
 * reloads that panel. Barcode scans, training requests and member picks route through Show into
 * the check-in or training panels.
 */
using System;
using System.Collections.Generic;
using App.Strings;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Component.WorkBook;
using Warehouse.Presentation;

namespace App.Gym
{
    public class MemberDeskPage : WbpBase
    {
        /// <summary>
        /// Both orders hold the same nine section keys; the spa order moves the appointments
        /// (AgendaView) key ahead of check-in, members, passes and classes.
        /// </summary>
        private static readonly string[] GymOrder = new string[] { StringTable.GetString1088(), StringTable.GetString1089(), StringTable.GetString1090(), StringTable.GetString1091(), StringTable.GetString1092(), StringTable.GetString1093(), StringTable.GetString394(), StringTable.GetString393(), StringTable.GetString1094() };
        private static readonly string[] SpaOrder = new string[] { StringTable.GetString1092(), StringTable.GetString1088(), StringTable.GetString1089(), StringTable.GetString1090(), StringTable.GetString1091(), StringTable.GetString1093(), StringTable.GetString394(), StringTable.GetString393(), StringTable.GetString1094() };
        /// <summary>
        /// Classes, lockers, equipment, exercises and training are hidden whenever
        /// MemberDisplay.ShowClassesAndLockers is false.
        /// </summary>
        private static readonly HashSet<string> GymOnly = new HashSet<string> { StringTable.GetString1091(), StringTable.GetString1093(), StringTable.GetString394(), StringTable.GetString393(), StringTable.GetString1094() };
        /// <summary>
        /// Every key in the two order arrays must be present here, or RefreshNavigation throws
        /// KeyNotFoundException when it looks up the section's restriction key.
        /// </summary>
        private static readonly Dictionary<string, string> SectionPermissions = new Dictionary<string, string> {
            { StringTable.GetString1088(), StringTable.GetString425() },
            { StringTable.GetString1089(), StringTable.GetString426() },
            { StringTable.GetString1090(), StringTable.GetString427() },
            { StringTable.GetString1091(), StringTable.GetString428() },
            { StringTable.GetString1092(), StringTable.GetString429() },
            { StringTable.GetString1093(), StringTable.GetString430() },
            { StringTable.GetString394(), StringTable.GetString431() },
            { StringTable.GetString393(), StringTable.GetString248() },
            { StringTable.GetString1094(), StringTable.GetString172() } };

        private readonly Stack stack;
        private readonly Box side;
        private readonly CheckInPanel checkIn;
        private readonly MemberPanel members;
        private readonly PassListPanel passes;
        private readonly ClassScheduleView classes;
        private readonly AgendaView appointments;
        private readonly LockerPanel lockers;
        private readonly EquipmentPanel equipment;
        private readonly ExercisePanel exercises;
        private readonly WorkoutPlanner training;
        /// <summary>
        /// Keys match the stack child names, so Show can set both the buttons and the visible child
        /// from one name.
        /// </summary>
        private readonly Dictionary<string, ToggleButton> navs = new Dictionary<string, ToggleButton>();
        private readonly Dictionary<string, Label> navLabels = new Dictionary<string, Label>();
        /// <summary>
        /// The switching flag is true while code itself sets button Active values, so the Toggled
        /// handler does not treat those changes as clicks.
        /// </summary>
        private bool switching;
        /// <summary>
        /// The closing flag is set once in OnPageClose so barcode events arriving afterwards are
        /// ignored.
        /// </summary>
        private bool closing;

        public override String PageTitle { get { return MemberDisplay.Title; } }
        protected override String PageDescription { get { return StringTable.GetString337(); } }
        protected override bool PersistGridsState { get { return false; } }

        public MemberDeskPage()
        {
            Styles.ApplyTheme();
            Box shell = new Box(Gtk.Orientation.Horizontal, 0) { Hexpand = true, Vexpand = true };
            shell.AddCssClass(StringTable.GetString1086());
            side = new Box(Gtk.Orientation.Vertical, 6) { Valign = Gtk.Align.Fill };
            side.AddCssClass(StringTable.GetString1087());
            shell.Append(side);
            stack = new Gtk.Stack() {
                Hexpand = true, Vexpand = true,
                TransitionType = Gtk.StackTransitionType.Crossfade, TransitionDuration = 150u
             };
            shell.Append(stack);

            checkIn = new CheckInPanel();
            members = new MemberPanel();
            passes = new PassListPanel();
            classes = new ClassScheduleView();
            appointments = new AgendaView();
            lockers = new LockerPanel();
            equipment = new EquipmentPanel();
            exercises = new ExercisePanel();
            training = new WorkoutPlanner();

            stack.AddNamed(checkIn, StringTable.GetString1088());
            stack.AddNamed(members, StringTable.GetString1089());
            stack.AddNamed(passes, StringTable.GetString1090());
            stack.AddNamed(classes, StringTable.GetString1091());
            stack.AddNamed(appointments, StringTable.GetString1092());
            stack.AddNamed(lockers, StringTable.GetString1093());
            stack.AddNamed(equipment, StringTable.GetString394());
            stack.AddNamed(exercises, StringTable.GetString393());
            stack.AddNamed(training, StringTable.GetString1094());
            Label blank = new Label(Translator.GetString(StringTable.GetString1095())) {
                Wrap = true, Valign = Gtk.Align.Center
            };
            // The placeholder gets its own key with no nav button; Home falls back to it when no
            // section is visible.
            stack.AddNamed(blank, StringTable.GetString615());

            AddNav(side, StringTable.GetString1088(), StringTable.GetString57(), MemberDisplay.DeskTitle);
            AddNav(side, StringTable.GetString1089(), StringTable.GetString269(), MemberDisplay.MembersWord);
            AddNav(side, StringTable.GetString1090(), StringTable.GetString96(), Translator.GetString(StringTable.GetString1096()));
            AddNav(side, StringTable.GetString1091(), StringTable.GetString46(), Translator.GetString(StringTable.GetString1097()));
            AddNav(side, StringTable.GetString1092(), StringTable.GetString37(), Translator.GetString(StringTable.GetString1098()));
            AddNav(side, StringTable.GetString1093(), StringTable.GetString164(), Translator.GetString(StringTable.GetString357()));
            AddNav(side, StringTable.GetString394(), StringTable.GetString306(), Translator.GetString(StringTable.GetString1099()));
            AddNav(side, StringTable.GetString393(), StringTable.GetString308(), Translator.GetString(StringTable.GetString1100()));
            AddNav(side, StringTable.GetString1094(), StringTable.GetString175(), Translator.GetString(StringTable.GetString173()));

            checkIn.Changed += OnDeskChanged; members.Changed += OnMembersChanged;
            passes.Changed += OnPassesChanged; classes.Changed += OnClassesChanged;
            appointments.Changed += OnAppointmentsChanged; lockers.Changed += OnLockersChanged;
            equipment.Changed += OnEquipmentChanged; exercises.Changed += OnExercisesChanged;
            checkIn.TrainingRequested += OnTrainingRequested; members.MemberChosen += OnMemberChosen;

            Add(shell);
            // RefreshNavigation runs after ShowAll so its per-button Visible settings are the last
            // ones applied.
            shell.ShowAll();
            RefreshNavigation();
            // Home reads button visibility, so it must follow RefreshNavigation.
            Show(Home);
            // Unsubscribed in OnPageClose; without that the static event would keep calling this
            // closed page.
            PresentationDomain.BarcodeRecognized += OnBarcodeRecognized;
        }

        /// <summary>
        /// Each button carries a muted and a highlighted icon in a small stack; the Toggled handler
        /// swaps them and drives section changes.
        /// </summary>
        private void AddNav(Box rail, string name, string iconPath, string label)
        {
            ToggleButton button = new ToggleButton { Name = StringTable.GetString1101() + name };
            button.AddCssClass(StringTable.GetString1102());
            Box content = new Box(Gtk.Orientation.Vertical, 4) { Halign = Gtk.Align.Center };
            Gtk.Image calm = Icons.CreateIcon(iconPath, Styles.InkMuted, 26);
            Gtk.Image lit = Icons.CreateIcon(iconPath, Styles.Primary, 26);
            Gtk.Stack icons = new Gtk.Stack() { Hhomogeneous = true, Vhomogeneous = true };
            icons.AddNamed(calm, StringTable.GetString1103()); icons.AddNamed(lit, StringTable.GetString1104());
            content.Append(icons);
            Label text = new Label(label) { Xalign = 0.5f };
            navLabels[name] = text;
            content.Append(text);
            button.Child = content;
            // The icon swap runs even during switching. A user click that turns off the active
            // section's button turns it back on, so the rail behaves like a radio group. Only
            // activation calls Show.
            button.Toggled += (o, x) => {
                icons.VisibleChildName = button.Active ? StringTable.GetString1104() : StringTable.GetString1103();
                if (switching) return;
                if (!button.Active) { if (stack.VisibleChildName == name) { switching = true; button.Active = true; switching = false; } return; }
                Show(name);
            };
            navs[name] = button;
            rail.Append(button);
        }

        /// <summary>
        /// Prefers appointments in spa mode, else check-in, if visible. Otherwise it takes the
        /// first visible section in mode order, else the placeholder; for example, in gym mode with
        /// check-in hidden and members visible, it returns members.
        /// </summary>
        private string Home
        {
            get
            {
                string first = MemberDisplay.IsSpa ? StringTable.GetString1092() : StringTable.GetString1088();
                if (navs[first].Visible) return first;
                string[] order = MemberDisplay.IsSpa ? SpaOrder : GymOrder;
                foreach (string nav in order) if (navs[nav].Visible) return nav;
                return StringTable.GetString615();
            }
        }

        /// <summary>
        /// Clearing and re-appending the rail in the current order is what reorders buttons when
        /// the spa/gym mode changes. A GymOnly section is hidden in non-gym mode regardless of
        /// permission.
        /// </summary>
        public void RefreshNavigation()
        {
            navLabels[StringTable.GetString1088()].Text = MemberDisplay.DeskTitle;
            navLabels[StringTable.GetString1089()].Text = MemberDisplay.MembersWord;
            bool gym = MemberDisplay.ShowClassesAndLockers;
            Styles.ClearChildren(side);
            string[] order = MemberDisplay.IsSpa ? SpaOrder : GymOrder;
            foreach (string name in order)
            {
                navs[name].Visible = (gym || !GymOnly.Contains(name)) && GymAccessRestrictions.IsAccessAllowed(SectionPermissions[name]);
                side.Append(navs[name]);
            }
            checkIn.ShowWelcomeIfIdle();
            members.UpdateLabels();
            appointments.Refresh();
            string current = stack.VisibleChildName;
            // Leaves the placeholder, or a section that just became hidden, by jumping to Home;
            // for example, revoking training access while training is shown moves to Home.
            if (current != null && (current == StringTable.GetString615() || (navs.TryGetValue(current, out ToggleButton _) && !navs[current].Visible))) Show(Home);
        }

        /// <summary>
        /// The iterator is lazy; with no main form or workbook it yields nothing.
        /// </summary>
        public static IEnumerable<MemberDeskPage> GetOpenDeskPages()
        {
            WorkBook wb = PresentationDomain.MainForm?.WorkBook;
            if (wb == null) yield break;
            for (int i = 0; i < wb.PagesCount; i++) if (wb.GetPageAt(i) is MemberDeskPage page) yield return page;
        }

        /// <summary>
        /// Every button is set, so only the named one ends active, or none for the placeholder key.
        /// Only the target panel reloads, and the placeholder matches no branch.
        /// </summary>
        private void Show(string name)
        {
            switching = true;
            foreach (KeyValuePair<string, ToggleButton> nav in navs) nav.Value.Active = (nav.Key == name);
            switching = false;
            stack.VisibleChildName = name;
            if (name == StringTable.GetString1088()) { checkIn.RefreshToday(); checkIn.FocusSearch(); }
            else if (name == StringTable.GetString1089()) members.RebuildList();
            else if (name == StringTable.GetString1090()) passes.ReloadPasses();
            else if (name == StringTable.GetString1091()) classes.Refresh();
            else if (name == StringTable.GetString1092()) appointments.Rebuild();
            else if (name == StringTable.GetString1093()) lockers.Reload();
            else if (name == StringTable.GetString394()) equipment.Reload();
            else if (name == StringTable.GetString393()) exercises.Reload();
            else if (name == StringTable.GetString1094()) training.Refresh();
        }

        private void OnBarcodeRecognized(object sender, BarcodeScannedArgs x)
        {
            // The scan is dropped while closing, when another page is current or no main form
            // exists, for a null or blank code, or when check-in is hidden.
            if (closing || PresentationDomain.MainForm?.WorkBook.CurrentPage != this ||
                string.IsNullOrWhiteSpace(x?.Barcode) || !navs[StringTable.GetString1088()].Visible) return;
            Show(StringTable.GetString1088());
            // The trimmed barcode is passed as the check-in search text.
            checkIn.SearchMember(x.Barcode.Trim());
        }

        public override void OnPageAdding()
        {
            base.OnPageAdding();
            // Paired with CustomerScreen.Deactivate in OnPageClose.
            CustomerScreen.Activate();
        }

        protected override void OnPageClose()
        {
            // Closing is set and listening stopped before unsubscribing, so a scan raised during
            // teardown is still ignored.
            closing = true; checkIn.StopListening();
            PresentationDomain.BarcodeRecognized -= OnBarcodeRecognized;
            CustomerScreen.Deactivate();
            base.OnPageClose();
        }

        /// <summary>
        /// None of these handlers reloads the panel that raised the event. Equipment changes reload
        /// exercises, and exercise changes refresh training.
        /// </summary>
        private void OnDeskChanged(object o, EventArgs x) { members.RebuildList(); passes.ReloadPasses(); classes.Refresh(); appointments.Rebuild(); lockers.Reload(); }
        private void OnMembersChanged(object o, EventArgs x) { checkIn.RefreshToday(); passes.ReloadPasses(); classes.Refresh(); }
        private void OnPassesChanged(object o, EventArgs x) { checkIn.RefreshToday(); members.RebuildList(); classes.Refresh(); }
        private void OnClassesChanged(object o, EventArgs x) { checkIn.RefreshToday(); members.RebuildList(); passes.ReloadPasses(); }
        private void OnAppointmentsChanged(object o, EventArgs x) => checkIn.RefreshToday();
        private void OnLockersChanged(object o, EventArgs x) => checkIn.RefreshToday();
        private void OnEquipmentChanged(object o, EventArgs x) => exercises.Reload();
        private void OnExercisesChanged(object o, EventArgs x) => training.Refresh();

        private void OnTrainingRequested(object o, Partner member)
        {
            // A training request is ignored when the training section is hidden.
            if (!navs[StringTable.GetString1094()].Visible) return;
            Show(StringTable.GetString1094());
            training.SelectPartner(member);
        }

        private void OnMemberChosen(object o, MemberStatus status)
        {
            // A member pick is ignored when check-in is hidden; otherwise check-in is shown before
            // the status is displayed.
            if (!navs[StringTable.GetString1088()].Visible) return;
            Show(StringTable.GetString1088());
            checkIn.ShowMemberStatus(status, null, false, false);
        }
    }
}
