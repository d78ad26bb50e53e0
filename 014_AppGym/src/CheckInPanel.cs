/*
 * Runs the gym desk's check-in screen: a search entry with a result area on one side, and the
 * day's figures with a list of the day's movements on the other. A search goes through RunSearch,
 * which shows a not-found view, a pick list or one member's status card; the card's button grid
 * calls the check-in, exit, membership, pass, locker and billing flows and redraws the card
 * through RefreshCurrent when a flow reports a change. Biometric entrance events and exact card
 * scans can put up a confirmation card, which a six-second GLib timeout replaces with the waiting
 * view. The fields current and hideTimer are shared by every result view, and each view resets
 * them before drawing. RefreshToday rebuilds the side column after each change and on a 30-second
 * timer, which keeps running until StopListening sets disposed.
 */
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Biometrics;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
    /// <summary>
    /// The gym desk's landing surface: search a member by name, phone, member
    /// number or card number and the overview of the day on the same screen.
    /// Scanning a card checks the member straight in when the desk is set up for it
    /// and shows the result for a few seconds before the desk goes back to waiting.
    /// </summary>
    /// <remarks>
    /// All the state is in memory — the last member found, the pending auto-hide.
    /// StopListening drops the biometric subscriber, and the slow refresh timer ends
    /// on its own once that has been called.
    /// </remarks>
    public sealed class CheckInPanel : Box
    {
        /// <summary>
        /// The only text input; SearchFromBox empties it before searching, so a scanner's next card
        /// lands in an empty box.
        /// </summary>
        readonly Entry txtSearch;
        /// <summary>
        /// resultHost holds one view at a time, because ShowWaiting, ShowNotFound, ShowMatches and
        /// ShowMemberStatus each clear it before appending; RefreshToday rebuilds todayList and
        /// metrics whole.
        /// </summary>
        readonly Box resultHost, todayList, metrics;
        readonly Label lblTodayTitle;

        /// <summary>
        /// The member the last search was for, so a check-in, a payment or a note can
        /// refresh the card in place rather than sending the operator back to the
        /// search box.
        /// </summary>
        MemberStatus current;

        /// <summary>
        /// The pending "back to the waiting screen" timer. Kept so that it can be
        /// cancelled the moment the operator does anything else — otherwise it fires
        /// on top of the result they are now reading. 0 when nothing is pending.
        /// </summary>
        uint hideTimer;

        /// <summary>
        /// Set by StopListening; the queued biometric callback checks it and returns early, and the
        /// refresh timer returns its negation to end the timeout source.
        /// </summary>
        bool disposed;

        /// <summary>
        /// Raised when the day changes — someone came in or left, or a charge was
        /// taken. The shell re-reads the list.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Raised when the desk asks for the member's training session.
        /// </summary>
        public event EventHandler<Partner> TrainingRequested;

        /// <summary>
        /// Builds both sides, draws the waiting view, fills the day column, then starts the
        /// 30-second refresh and subscribes to BiometricRouter.Recorded; both stay active until
        /// StopListening is called.
        /// </summary>
        public CheckInPanel()
            : base(Orientation.Horizontal, 16)
        {
            MarginStart = MarginEnd = MarginTop = MarginBottom = 16;

            // Search side: one box, the member comes up in it the moment it is found.
            Box search = new Box(Orientation.Vertical, 12) { Hexpand = true };

            Box bar = new Box(Orientation.Horizontal, 8);
            txtSearch = new Entry { Hexpand = true, Name = "txtSearch", PlaceholderText = Translator.GetString("Name, phone, member number or scan the card") };
            txtSearch.AddCssClass("gym-search-entry");
            // Enter in the entry and the Search button both go to OnSearch.
            txtSearch.Activated += OnSearch;
            bar.Append(txtSearch);
            Button btnSearch = Styles.CreateButton(Translator.GetString("Search"), true, "btnSearch", "search");
            btnSearch.Hexpand = false;
            btnSearch.Clicked += OnSearch;
            bar.Append(btnSearch);
            search.Append(bar);
            AxisKeyboard.Attach(txtSearch, 1d, false, true);

            resultHost = new Box(Orientation.Vertical, 12) { Vexpand = true };
            search.Append(resultHost);
            Append(search);

            // Overview side: numbers now, then the day's movements.
            Box side = new Box(Orientation.Vertical, 12);
            // A height of -1 leaves the side column at its natural height and fixes only its width
            // at 300.
            side.SetSizeRequest(300, -1);
            metrics = new Box(Orientation.Horizontal, 8);
            side.Append(metrics);

            Box left = Styles.CreateColumn(null);
            left.Vexpand = true;
            lblTodayTitle = Styles.CreateLabel(StringTable.GetString66(), Translator.GetString("Check-in"), 0);
            left.Append(lblTodayTitle);
            todayList = new Box(Orientation.Vertical, 6);
            ScrolledWindow scroll = AxisLayout.VerticalScroll(todayList, false);
            scroll.Vexpand = true;
            AxisLayout.Transparent(scroll);
            left.Append(scroll);
            side.Append(left);
            Append(side);

            // ShowWaiting runs first so the result area is never empty, and it also puts keyboard
            // focus in the search box.
            ShowWaiting();
            RefreshToday();

            // The overview is refreshed on a slow timer too, so news of someone
            // coming in is not missed while the desk is idle.
            GLib.Timeout.Add(30_000, OnRefreshTimer);

            BiometricRouter.Recorded += OnBiometric;
        }

        /// <summary>
        /// Drops the biometric subscription and lets the refresh timer end.
        /// </summary>
        public void StopListening() {
            // disposed is set before unsubscribing, so a callback already queued through
            // PresentationDomain.Invoke still sees it and does nothing.
            disposed = true;
            BiometricRouter.Recorded -= OnBiometric;
        }

        /// <summary>
        /// Handles a recorded movement from a biometric device; only gym-entrance devices reporting
        /// a member get past the first check.
        /// </summary>
        void OnBiometric(object sender, BiometricMovement e) {
            // Only entrance movements of members are taken here.
            if (e.Device.Purpose != BiometricPurpose.GymEntrance || e.PersonKind != BiometricPersonKind.Member)
                return;
            // A movement can arrive off the UI thread, and here it is turned into a
            // member card and a timer — both of which must be taken on it. The surface
            // may have been closed while the event was on its way.
            PresentationDomain.Invoke(delegate {
                // Re-checked inside the UI-thread delegate because StopListening may have run
                // between the event and the dispatch.
                if (disposed)
                    return;
                try {
                    // The day column and Changed are updated for every accepted movement, even
                    // when the member card is not shown.
                    RefreshToday();
                    Changed?.Invoke(this, EventArgs.Empty);
                    // Somebody already at the desk holds the screen.
                    if (current != null || !IsMapped)
                        return;
                    // An id the partner table does not know returns null; the movement still
                    // counts in the day list but puts no card up.
                    Partner member = Partner.GetById(e.PersonId);
                    if (member == null)
                        return;
                    // scanned hides the buttons meant for a manual visit; leaving comes from the
                    // device event, so an exit movement gets the exit banner.
                    ShowMemberStatus(GymService.GetStatus(member, DateTime.Today), e.Note, scanned: true, leaving: e.IsExit);
                    CancelHideTimer();
                    // The card goes back to the waiting view after 6000 ms unless the operator
                    // does something first.
                    hideTimer = GLib.Timeout.Add(6000, HideResult);
                }
                catch (Exception ex) {
                    // Errors from the lookups are logged rather than shown, so a failing movement
                    // leaves the screen as it was.
                    ErrorHandling.LogException(ex, ErrorSeverity.Error);
                }
            }, false, false);
        }

        /// <summary>
        /// current is null for the waiting, not-found and pick-list views, so any of those is
        /// replaced; a member card stays.
        /// </summary>
        public void ShowWelcomeIfIdle() {
            if (current == null)
                ShowWaiting();
        }

        public void FocusSearch() {
            txtSearch.GrabFocus();
        }

        /// <summary>
        /// Searches the given text without touching the search box, and the text is trimmed the
        /// same way.
        /// </summary>
        public void SearchMember(string text) {
            RunSearch(text, true);
        }

        /// <summary>
        /// The box is emptied before the search runs, so its text is gone even when the search
        /// finds nothing.
        /// </summary>
        void SearchFromBox(bool checkIn) {
            string text = txtSearch.Text;
            txtSearch.Text = string.Empty;
            RunSearch(text, checkIn);
        }

        void RunSearch(string text, bool checkIn) {
            // Null is treated as empty; an empty or all-blank search returns without changing the
            // current view.
            string needle = (text ?? string.Empty).Trim();
            if (needle.Length == 0)
                return;

            // Asks for at most 10 matches; none gives the not-found view and several give the pick
            // list.
            IList<Partner> found = GymService.FindMembers(needle, 10);
            if (found.Count == 0) {
                ShowNotFound(needle);
                return;
            }
            // With several matches nothing is recorded automatically, even when one of them has
            // the scanned card number.
            if (found.Count > 1) {
                ShowMatches(found);
                return;
            }

            // A card that matched exactly and that the desk is set up to take at the
            // counter is checked in on the scan itself — the desk does not have to
            // press a second button to record an entry.
            MemberStatus firstStatus = GymService.GetStatus(found[0], DateTime.Today);
            // All four must hold: the member has a card number, it equals the search text ignoring
            // case (card "AB12" scanned as "ab12" matches), the status allows entry, and
            // AutoCheckInOnScan is on; otherwise the card is shown with no entry recorded.
            if (!string.IsNullOrEmpty(found[0].CardNumber)
                && string.Equals(found[0].CardNumber, needle, StringComparison.OrdinalIgnoreCase)
                && firstStatus.MayEnter
                && SchedulingConfiguration.Current.AutoCheckInOnScan) {
                RecordEntry(firstStatus);
                return;
            }

            ShowMemberStatus(firstStatus, note: null);
        }

        /// <summary>
        /// Records an entry through CheckInFlows.CheckInMember; if it throws, the message goes to
        /// an error dialog and the screen is left as it was.
        /// </summary>
        void RecordEntry(MemberStatus status) {
            CheckIn record;
            try {
                record = CheckInFlows.CheckInMember(status, null);
            } catch (Exception ex) {
                MessageError.ShowDialog(ex.Message, ErrorSeverity.Error, ex, MessageButtons.OK);
                return;
            }

            ShowRecordedEntry(status.Partner, record);
        }

        /// <summary>
        /// Shows a confirmation of the entry just recorded and puts the day list back.
        /// </summary>
        void ShowRecordedEntry(Partner member, CheckIn record) {
            // The status is read again after recording so the card shows the new visit, and
            // record.Note feeds the confirmation banner.
            ShowMemberStatus(GymService.GetStatus(member, DateTime.Today), record.Note, scanned: true);
            RefreshToday();
            Changed?.Invoke(this, EventArgs.Empty);

            // The confirmation stays up just long enough to be seen, and then the desk
            // goes back to waiting for the next person.
            CancelHideTimer();
            // The confirmation stays for 6000 ms; any later view clears this timer through
            // CancelHideTimer.
            hideTimer = GLib.Timeout.Add(6000, HideResult);
        }

        /// <summary>
        /// Records a check-out under the logged-in user's id; a failure is shown as a warning and
        /// the card is not redrawn.
        /// </summary>
        void RecordExit(MemberStatus status) {
            try {
                GymService.RegisterCheckOut(status.Partner.Id, BusinessDomain.LoggedUser.Id, null);
            } catch (Exception ex) {
                MessageError.ShowDialog(ex.Message, ErrorSeverity.Warning, ex, MessageButtons.OK);
                return;
            }

            // leaving gives the exit banner and, through inside && !leaving in ShowMemberStatus,
            // removes the exit button from the redrawn card.
            ShowMemberStatus(GymService.GetStatus(status.Partner, DateTime.Today), note: null, scanned: true, leaving: true);
            RefreshToday();
            Changed?.Invoke(this, EventArgs.Empty);

            CancelHideTimer();
            hideTimer = GLib.Timeout.Add(6000, HideResult);
        }

        /// <summary>
        /// A non-null record goes to the timed confirmation; null redraws the card without a banner
        /// or timer but still refreshes the day column and raises Changed.
        /// </summary>
        void ShowCheckInResult(Partner member, CheckIn record) {
            if (record != null) {
                ShowRecordedEntry(member, record);
                return;
            }

            ShowMemberStatus(GymService.GetStatus(member, DateTime.Today), note: null);
            RefreshToday();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the card back up after the operator changed something on it, so the
        /// day's fee shows as paid or the pass's last session shows as used — a search
        /// over the same person, without the scan confirmation that put it on screen.
        /// </summary>
        void RefreshCurrent(bool refresh) {
            // refresh is the flow's own result, so false means nothing changed and the card stays;
            // with no member on screen there is nothing to redraw.
            if (!refresh || current == null)
                return;
            // note is null and scanned is false, so the redrawn card can show the
            // already-in-the-gym line and the full action grid.
            ShowMemberStatus(GymService.GetStatus(current.Partner, DateTime.Today), note: null);
            RefreshToday();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the auto-hide timer. Called by anything that puts a result of its own
        /// on screen, so the timer cannot fire on top of it.
        /// </summary>
        void CancelHideTimer() {
            // 0 is the "nothing pending" value, and a nonzero id is removed from the main loop
            // only once because the field is zeroed right after.
            if (hideTimer == 0)
                return;
            GLib.Source.Remove(hideTimer);
            hideTimer = 0;
        }

        /// <summary>
        /// Zeroes the field before ShowWaiting, whose CancelHideTimer would otherwise remove a
        /// source that is already finishing; returning false makes this a one-shot timeout.
        /// </summary>
        bool HideResult() {
            hideTimer = 0;
            ShowWaiting();
            return false;
        }

        /// <summary>
        /// Clearing current here makes the desk idle again, so the next biometric movement can take
        /// the screen.
        /// </summary>
        void ShowWaiting() {
            CancelHideTimer();
            current = null;
            Styles.ClearChildren(resultHost);

            Box box = Styles.CreateColumn(null);
            box.Append(Styles.CreateLabel(StringTable.GetString66(), MemberDisplay.DeskHeading, 0));
            box.Append(Styles.CreateLabel(StringTable.GetString53(), MemberDisplay.DeskHint, 0));

            Box actions = new Box(Orientation.Horizontal, 8) { MarginTop = 8 };
            Button btnSell = Styles.CreateButton(MemberDisplay.NewMember, false, "btnNewMember", StringTable.GetString55());
            btnSell.Clicked += OnNewMember;
            actions.Append(btnSell);
            box.Append(actions);

            resultHost.Append(box);
            txtSearch.GrabFocus();
        }

        /// <summary>
        /// CreatePartner(null) returns null when no member was created; the status is read again
        /// only if a membership was created, so the card shows it.
        /// </summary>
        void OnNewMember(object o, EventArgs e) {
            Partner member = CheckInFlows.CreatePartner(null);
            if (member == null)
                return;
            MemberStatus status = GymService.GetStatus(member, DateTime.Today);
            if (BookingDialogs.PromptNewMembership(member) != null)
                status = GymService.GetStatus(member, DateTime.Today);
            ShowMemberStatus(status, note: null);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shown when no member matches; the buttons pass the searched text on, so a scanned but
        /// unknown card number reaches CreatePartner.
        /// </summary>
        void ShowNotFound(string needle) {
            CancelHideTimer();
            current = null;
            Styles.ClearChildren(resultHost);

            Box box = Styles.CreateColumn("Member not found");
            box.Append(Styles.CreateLabel(StringTable.GetString115(), string.Format(MemberDisplay.NoMemberMatches, needle), 0));

            Box actions = new Box(Orientation.Horizontal, 8) { MarginTop = 8 };
            // Creates a member from the searched text and offers a new membership; the membership
            // dialog's result is not checked, and the card is drawn either way.
            Button btnWithCard = Styles.CreateButton(MemberDisplay.NewMemberWithCard, true, "btnNewMemberCard", StringTable.GetString55());
            btnWithCard.Clicked += delegate {
                Partner member = CheckInFlows.CreatePartner(needle);
                if (member == null)
                    return;
                BookingDialogs.PromptNewMembership(member);
                ShowMemberStatus(GymService.GetStatus(member, DateTime.Today), note: null);
                Changed?.Invoke(this, EventArgs.Empty);
            };
            actions.Append(btnWithCard);
            Button btnRetry = Styles.CreateButton(Translator.GetString(StringTable.GetString117()), false, StringTable.GetString118(), StringTable.GetString96());
            // Does nothing unless GetDayPassItem returns an item; otherwise it creates a member
            // from the searched text and checks them in with a pass, sending the record through
            // ShowCheckInResult.
            btnRetry.Clicked += delegate {
                if (CheckInFlows.GetDayPassItem() == null)
                    return;
                Partner member = CheckInFlows.CreatePartner(needle);
                if (member == null)
                    return;
                ShowCheckInResult(member, CheckInFlows.CheckInWithPass(member));
            };
            actions.Append(btnRetry);
            Button btnBack = Styles.CreateButton(Translator.GetString("Back"), false, "btnBack", "go-previous.svg");
            btnBack.Clicked += delegate { ShowWaiting(); };
            actions.Append(btnBack);
            box.Append(actions);

            resultHost.Append(box);
            txtSearch.GrabFocus();
        }

        /// <summary>
        /// Each row reads its member's status so the chip shows it; a click reads the status again
        /// at click time rather than reusing the one from when the list was drawn.
        /// </summary>
        void ShowMatches(IList<Partner> found) {
            CancelHideTimer();
            current = null;
            Styles.ClearChildren(resultHost);

            Box box = Styles.CreateColumn(null);
            box.Append(Styles.CreateLabel(StringTable.GetString66(), MemberDisplay.WhichMember, 0));
            foreach (Partner item in found) {
                Partner captured = item;
                MemberStatus status = GymService.GetStatus(item, DateTime.Today);

                Button b = new Button { Name = StringTable.GetString120() };
                b.AddCssClass("flat");
                Box row = new Box(Orientation.Horizontal, 10);
                row.AddCssClass(StringTable.GetString36());
                Box text = new Box(Orientation.Vertical, 2) { Hexpand = true };
                text.Append(Styles.CreateLabel(StringTable.GetString38(), item.Name, 0));
                text.Append(Styles.CreateLabel(StringTable.GetString86(), MemberDisplay.GetPartnerLabel(item), 0));
                row.Append(text);
                row.Append(Styles.CreateChip(MemberDisplay.GetStatusMessage(status), MemberDisplay.GetStatusStyle(status.Kind)));
                b.Child = row;
                b.Clicked += delegate { ShowMemberStatus(GymService.GetStatus(captured, DateTime.Today), note: null); };
                box.Append(b);
            }

            Button btnRetry = Styles.CreateButton(Translator.GetString("Back"), false, "btnBack", "go-previous.svg");
            btnRetry.Clicked += delegate { ShowWaiting(); };
            box.Append(btnRetry);
            resultHost.Append(box);
        }

        /// <summary>
        /// Draws the full member card: identity and status, membership and pass lines, account
        /// balance, the appointment and locker widgets, an already-inside line or a scan banner,
        /// and the action grid, and it makes this member current.
        /// </summary>
        public void ShowMemberStatus(MemberStatus status, string note, bool scanned = false, bool leaving = false) {
            CancelHideTimer();
            current = status;
            Styles.ClearChildren(resultHost);

            MemberStatusKind kind = status.Kind;
            // A pass is looked up only when the status carries none and its kind is None; if one
            // is found, the kind becomes SessionMarked. For example, a visitor with no membership
            // but a pass gets the success icon and the "Session marked" message instead of the
            // default.
            SessionPass knownPass = status.Pass != null || kind != MemberStatusKind.None
                ? null
                : MemberDisplay.GetLatestPartnerPass(status.Partner.Id);
            if (knownPass != null)
                kind = MemberStatusKind.SessionMarked;

            Box caption = Styles.CreateColumn(MemberDisplay.GetStatusLabel(kind));
            Box header = new Box(Orientation.Horizontal, 12);
            Label avatar = new Label(Styles.GetInitials(status.Partner.Name)) { Valign = Align.Center };
            avatar.AddCssClass("gym-member-avatar");
            header.Append(avatar);
            Box identity = new Box(Orientation.Vertical, 2) { Hexpand = true };
            identity.Append(Styles.CreateLabel(StringTable.GetString122(), status.Partner.Name, 0));
            identity.Append(Styles.CreateLabel(StringTable.GetString86(), MemberDisplay.GetPartnerLabel(status.Partner), 0));
            header.Append(identity);
            header.Append(Icons.CreateIcon(GetStatusIcon(kind), GetStatusCss(kind), 44));
            caption.Append(header);

            // The knownPass case has its own message, because GetStatusMessage was given a status
            // with no pass in it.
            caption.Append(Styles.CreateLabel(StringTable.GetString115(), knownPass != null ? Translator.GetString("Session marked from a pass.") : MemberDisplay.GetStatusMessage(status), 0));
            string movementNote = MemberDisplay.GetMembershipDescription(status);
            if (movementNote != null)
                caption.Append(Styles.CreateLabel(StringTable.GetString38(), movementNote, 0));
            // Describes the status's own pass first and falls back to the one found above; a null
            // description adds no line.
            string passSummary = MemberDisplay.GetPassDescription(status.Pass ?? knownPass);
            if (passSummary != null)
                caption.Append(Styles.CreateLabel(StringTable.GetString38(), passSummary, 0));

            // balance comes from GetDebt and shows as a chip only when it is nonzero, with one
            // style class for positive and another for negative; credit from GetDueAmount decides
            // the settle button in BuildActions.
            double balance = GymBilling.GetDebt(status.Partner.Id);
            double credit = GymBilling.GetDueAmount(status.Partner.Id);
            if (!Number.IsZero(balance)) {
                Box balanceRow = new Box(Orientation.Horizontal, 8);
                balanceRow.Append(Styles.CreateLabel(StringTable.GetString38(), Translator.GetString("Account"), 0));
                Label lblBalance = Styles.CreateChip(GymBilling.FormatCurrency(balance), balance > 0
                    ? StringTable.GetString126() : StringTable.GetString125());
                lblBalance.Name = "lblMemberBalance";
                lblBalance.Halign = Align.Start;
                balanceRow.Append(lblBalance);
                caption.Append(balanceRow);
            }

            // Either builder may return null and then adds nothing; their callbacks redraw the
            // card through RefreshCurrent(true) after a change.
            Widget chargeLine = AppointmentService.BuildAppointmentsWidget(status.Partner, delegate { RefreshCurrent(true); });
            if (chargeLine != null)
                caption.Append(chargeLine);
            Widget pricingSummary = LockerActions.BuildAssignmentWidget(status.Partner, delegate { RefreshCurrent(true); });
            if (pricingSummary != null)
                caption.Append(pricingSummary);

            CheckIn lastEntryToday = GymService.LastCheckInToday(status.Partner.Id);
            bool inside = GymService.IsInside(status.Partner.Id);
            // The already-here line appears only on a plain search, not on a scan or a note, and
            // only if the member has an entry today.
            if (lastEntryToday != null && !scanned && note == null) {
                CheckIn lastMovement = GymService.LastMovementToday(status.Partner.Id);
                // If the last movement is not a check-out, the member counts as inside and is told
                // a second entry counts as a second visit; otherwise both the entry and leaving
                // times are shown.
                caption.Append(Styles.CreateLabel(StringTable.GetString86(), !GymService.IsCheckOut(lastMovement)
                    ? string.Format(Translator.GetString("Already in the gym since {0}. Check in again to count a second visit."), lastEntryToday.At.ToString(StringTable.GetString129()))
                    : string.Format(Translator.GetString(StringTable.GetString128()), lastEntryToday.At.ToString(StringTable.GetString129()), lastMovement.At.ToString(StringTable.GetString129())), 0));
            }
            bool looked = scanned;
            if (looked) {
                Box result = new Box(Orientation.Horizontal, 0);
                result.AddCssClass(StringTable.GetString131());
                string blurb = note;
                // The exit style wins over the note style, and a scan with no note gets only the
                // base banner class.
                if (leaving) {
                    result.AddCssClass(StringTable.GetString132());
                } else if (!string.IsNullOrEmpty(blurb)) {
                    result.AddCssClass(StringTable.GetString133());
                }

                Label lbl = Styles.CreateLabel(StringTable.GetString134(), leaving
                    ? Translator.GetString(StringTable.GetString137())
                    : string.IsNullOrEmpty(blurb)
                        ? Translator.GetString(StringTable.GetString136())
                        : string.Format(Translator.GetString(StringTable.GetString135()), blurb), 0);
                result.Append(lbl);
                caption.Append(result);
            }

            // The exit button needs the member inside and this card not an exit confirmation; the
            // locker button is offered only when the locker widget returned null.
            caption.Append(BuildActions(status, looked, inside && !leaving, pricingSummary == null, credit));
            resultHost.Append(caption);
        }

        /// <summary>The icon that tells the state at a glance, without reading the caption.</summary>
        static string GetStatusIcon(MemberStatusKind kind) {
            // Active and SessionMarked share the success icon; any other kind, None included,
            // falls to the default.
            switch (kind) {
                case MemberStatusKind.Active:
                case MemberStatusKind.SessionMarked:
                    return "emblem-ok-symbolic";
                case MemberStatusKind.Overdue:
                    return "dialog-warning-symbolic";
                case MemberStatusKind.Frozen:
                    return StringTable.GetString138();
                default:
                    return "emblem-important-symbolic";
            }
        }

        /// <summary>
        /// The icon's CSS class for each state.
        /// </summary>
        static string GetStatusCss(MemberStatusKind kind) {
            // Uses the same grouping as GetStatusIcon, so icon and colour always agree.
            switch (kind) {
                case MemberStatusKind.Active:
                case MemberStatusKind.SessionMarked:
                    return Styles.Success;
                case MemberStatusKind.Overdue:
                    return Styles.Warning;
                case MemberStatusKind.Frozen:
                    return Styles.Accent;
                default:
                    return Styles.Danger;
            }
        }

        /// <summary>
        /// The desk's actions for a known presence, laid out in a grid of three
        /// columns.
        /// </summary>
        Widget BuildActions(MemberStatus status, bool recentlyScanned, bool mayLeave, bool mayCheckIn, double credit) {
            // add fills three columns left to right and wraps; the fourth button goes to column 0
            // of row 1, and the seventh to column 0 of row 2.
            Grid grid = new Grid { RowSpacing = 8, ColumnSpacing = 8, ColumnHomogeneous = true, MarginTop = 8 };
            int col = 0, row = 0;
            Action<Button> add = delegate (Button b) {
                grid.Attach(b, col, row, 1, 1);
                if (++col == 3) { col = 0; row++; }
            };

            // The exit button comes first, so when present it takes the top-left cell.
            if (mayLeave && !recentlyScanned) {
                Button btnHoldBack = Styles.CreateButton(Translator.GetString(StringTable.GetString140()), true, StringTable.GetString141(), StringTable.GetString142());
                btnHoldBack.Clicked += delegate { RecordExit(status); };
                add(btnHoldBack);
            }

            if (!recentlyScanned) {
                // The label depends on MayEnter, but the click calls RecordEntry either way,
                // leaving any refusal to CheckInMember; it is the highlighted button only when no
                // exit button is shown.
                Button b = Styles.CreateButton(status.MayEnter ? Translator.GetString(StringTable.GetString144()) : Translator.GetString(StringTable.GetString143()), !mayLeave, "btnEntry", "go-next.svg");
                b.Clicked += delegate { RecordEntry(status); };
                add(b);
            }
            if (status.HasMembership) {
                // Highlighted on a scanned card of a member who may not enter, since renewing is
                // then the likely next step.
                Button b = Styles.CreateButton(MemberDisplay.RenewFee, !status.MayEnter & recentlyScanned, "btnMembershipFee", StringTable.GetString148());
                b.Clicked += delegate { RefreshCurrent(CheckInFlows.RenewMembership(status)); };
                add(b);
            } else {
                Button b = Styles.CreateButton(MemberDisplay.NewMembership, false, "btnNewMembershipFee", "document-new.svg");
                b.Clicked += delegate { RefreshCurrent(BookingDialogs.PromptNewMembership(status.Partner) != null); };
                add(b);
            }
            if (!recentlyScanned) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString150()), false, "btnAdmission", StringTable.GetString96());
                // Checks in on a pass; a null record from the flow redraws the card without a
                // confirmation.
                b.Clicked += delegate { ShowCheckInResult(status.Partner, CheckInFlows.CheckInWithPass(status.Partner)); };
                add(b);
            }
            // Only on a plain search, and only when CheckInFlows.IsFreeTrialEligible accepts this
            // status.
            if (!recentlyScanned && CheckInFlows.IsFreeTrialEligible(status)) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString15()), false, StringTable.GetString152(), StringTable.GetString55());
                b.Clicked += delegate { ShowCheckInResult(status.Partner, CheckInFlows.CheckInNewPass(status.Partner)); };
                add(b);
            }
            Button btnPass = Styles.CreateButton(Translator.GetString(StringTable.GetString153()), false, "btnNewSessionPass", StringTable.GetString96());
            btnPass.Clicked += delegate { RefreshCurrent(BookingDialogs.PromptPassPurchase(status.Partner)); };
            add(btnPass);
            // Using a session needs a pass with sessions left; a pass at 0 gets only the purchase
            // button above.
            if (status.Pass != null && status.Pass.Remaining > 0) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString155()), false, "btnRenewSessionPass", StringTable.GetString157());
                b.Clicked += delegate { RefreshCurrent(CheckInFlows.UsePass(status)); };
                add(b);
            }
            // Cancelled memberships get no freeze button; for the rest, the label and icon follow
            // IsFrozen.
            if (status.HasMembership && status.Membership.Status != MembershipStatus.Cancelled) {
                Button b = Styles.CreateButton(status.IsFrozen ? Translator.GetString(StringTable.GetString159()) : Translator.GetString(StringTable.GetString158()), false, "btnFreezeMembership", status.IsFrozen ? StringTable.GetString161() : StringTable.GetString138());
                b.Clicked += delegate { RefreshCurrent(CheckInFlows.ToggleMembershipFreeze(status)); };
                add(b);
            }
            if (mayCheckIn) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString162()), false, StringTable.GetString163(), StringTable.GetString164());
                b.Clicked += delegate { RefreshCurrent(BookingDialogs.AssignLocker(status.Partner, null) != null); };
                add(b);
            }
            if (GymBilling.CanUseMemberAccount(status)) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString165()), false, StringTable.GetString166(), StringTable.GetString167());
                b.Clicked += delegate { RefreshCurrent(BookingDialogs.EditPartnerAgenda(status.Partner)); };
                add(b);
            }
            // credit is the due amount from GymBilling.GetDueAmount; the button is highlighted on
            // a scanned card so the desk can settle straight away.
            if (credit > 0) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString4()), recentlyScanned, "btnCloseOut", StringTable.GetString93());
                b.Clicked += delegate { RefreshCurrent(GymBilling.SettlePartnerDue(status.Partner)); };
                add(b);
            }
            // Enrollment is offered only when at least one gym-entrance biometric device exists.
            if (BiometricDevice.AnyFor(BiometricPurpose.GymEntrance)) {
                Button b = Styles.CreateButton(Translator.GetString(StringTable.GetString169()), false, "btnEnrollFace", "scanner.svg");
                b.Clicked += delegate { RefreshCurrent(BookingDialogs.PromptBiometricEnrollment(status.Partner)); };
                add(b);
            }
            if (MemberDisplay.ShowClassesAndLockers && GymAccessRestrictions.IsAccessAllowed(StringTable.GetString172())) {
                Button b = Styles.CreateButton(Translator.GetString("Fiche"), false, "btnFiche", "view-paged-symbolic");
                b.Clicked += delegate { TrainingRequested?.Invoke(this, status.Partner); };
                add(b);
            }
            Button btnCard = Styles.CreateButton(MemberDisplay.MemberCard, false, "btnMemberCard", StringTable.GetString177());
            // The card is redrawn only when EditPartner reports a change.
            btnCard.Clicked += delegate {
                if (CheckInFlows.EditPartner(status.Partner))
                    RefreshCurrent(true);
            };
            add(btnCard);
            // Back always comes last, so it takes the cell after every other button.
            Button btnBack = Styles.CreateButton(Translator.GetString("Back"), false, "btnBack", "go-previous.svg");
            btnBack.Clicked += delegate { ShowWaiting(); };
            add(btnBack);
            return grid;
        }

        /// <summary>
        /// Handles Enter in the box and the Search button; SearchFromBox empties the box first.
        /// </summary>
        void OnSearch(object o, EventArgs e) {
            SearchFromBox(false);
        }

        /// <summary>
        /// An unmapped panel skips the work but keeps the timer; errors are logged so the timer
        /// keeps its schedule.
        /// </summary>
        bool OnRefreshTimer() {
            if (!disposed && IsMapped) {
                try {
                    RefreshToday();
                } catch (Exception ex) {
                    ErrorHandling.LogException(ex, ErrorSeverity.Error);
                }
            }
            return !disposed;
        }

        /// <summary>
        /// Puts the day's numbers and the day's movements up. Runs on a timer as well as
        /// on every change, so news of someone coming in from another desk still appears.
        /// </summary>
        public void RefreshToday() {
            DateTime today = DateTime.Today;
            // Loads every movement from midnight today to midnight tomorrow; the figures use all
            // of them, while the list below shows at most 60.
            List<CheckIn> records = CheckIn.GetInRange(today, today.AddDays(1)).ToList();
            List<CheckIn> entered = GymService.EntriesToday(records);
            GymExitPolicy exitPolicy = GymExitPolicy.Load();
            // The inside count depends on the loaded exit policy and the current time, and it is
            // shown only when the policy's ShowsInside is set.
            int inside = GymService.CountInside(records, exitPolicy, DateTime.Now);
            // A warning setting of 0 or less skips the query and shows 0, and the caption still
            // prints the configured number of days.
            int expiring = SchedulingConfiguration.Current.ExpiryWarningDays > 0
                ? GymService.GetExpiring(SchedulingConfiguration.Current.ExpiryWarningDays, today).Count
                : 0;

            Styles.ClearChildren(metrics);
            metrics.Append(Styles.CreateLabeledField(Translator.GetString("Entries"), entered.Count.ToString(), false));
            if (exitPolicy.ShowsInside)
                metrics.Append(Styles.CreateLabeledField(Translator.GetString("Inside"), inside.ToString(), false));
            // The third argument highlights the field when at least one membership is about to
            // lapse.
            metrics.Append(Styles.CreateLabeledField(
                    string.Format(Translator.GetString("Lose membership in {0} days"), SchedulingConfiguration.Current.ExpiryWarningDays),
                expiring.ToString(), expiring > 0));

            Styles.ClearChildren(todayList);
            // With no records, a centred placeholder replaces the list and the loop is skipped.
            if (records.Count == 0) {
                todayList.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString("No movement yet today."), 0.5f));
                return;
            }
            // Only the first 60 records, in the order GetInRange returned them, are drawn.
            foreach (CheckIn r in records.Take(60)) {
                // Read from the partner cache; an id it does not know is shown under a fixed
                // placeholder name instead of failing.
                Partner person = Partner.Cache.GetById(r.PartnerId);
                Box row = new Box(Orientation.Horizontal, 8);
                row.AddCssClass(StringTable.GetString36());
                row.Append(Styles.CreateLabel(StringTable.GetString86(), r.At.ToString(StringTable.GetString129()), 0));
                Label lblMember = Styles.CreateLabel(StringTable.GetString38(), person != null ? person.Name : StringTable.GetString20(), 0);
                lblMember.Hexpand = true;
                lblMember.Ellipsize = Pango.EllipsizeMode.End;
                lblMember.Wrap = false;
                row.Append(lblMember);
                // Check-out rows get a "Left" chip; entry rows show their note, or the fee-paid
                // text when the note is empty, each with its own style class.
                if (GymService.IsCheckOut(r)) {
                    row.Append(Styles.CreateChip(Translator.GetString("Left"), StringTable.GetString183()));
                } else {
                    row.Append(Styles.CreateChip(string.IsNullOrEmpty(r.Note) ? MemberDisplay.FeePaid : r.Note,
                        string.IsNullOrEmpty(r.Note) ? StringTable.GetString125() : StringTable.GetString133()));
                }
                todayList.Append(row);
            }
        }
    }
}
