/*
 * Shows kitchen order tickets as a board of fixed-width tiles that refreshes itself on a timer.
 * The constructor loads this terminal's settings, carrying an older order-assistant profile across
 * on first run. It then builds the bar, banner, settings panel, scrolling tile flow and footer,
 * and starts a first load, the poll timer and a one-second clock. Each Refresh runs
 * KdsService.Load through DataHelper.FireAndForget and queues the result on the main loop for
 * ApplyLoad, which either shows the offline banner or sounds for new pending lines, rebuilding
 * tiles only when their content signature changed. Between loads the clock re-ages tiles from the
 * loaded ages plus local elapsed time, and clicks on lines send marks through KdsService.Mark
 * before asking for another load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.Business;
using static Warehouse.Business.BusinessDomain;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace App.KitchenDisplay
{
    /// <summary>
    /// The page's fields are only touched from the main loop: the load worker fills locals and
    /// hands its result back through a queued GLib timeout.
    /// </summary>
    public class KitchenDisplayPage : Warehouse.Presentation.WbpBase
    {
        public const String SettingsRestriction = "mnuOrderAssistantSettings";

        private readonly String terminal;
        /// <summary>
        /// Current settings for this terminal, replaced by SaveSettings with the result of
        /// KdsSettings.Normalize and read at use time by Band, BuildTicket, ScheduleNext and the
        /// station label.
        /// </summary>
        private KdsSettings settings;

        public KdsSettings Settings
        {
            get { return settings; }
        }
        /// <summary>
        /// The checkbox's view toggle; it starts from settings.ShowPrepared and overrides it on
        /// every Refresh, but toggling it does not write the settings store.
        /// </summary>
        private bool showPrepared;

        // What is already on screen, so the poller can tell new work apart, and how it was drawn
        // last time so an unchanged board is not rebuilt.
        private HashSet<Int64> knownPending;
        /// <summary>
        /// Null forces the next successful load to redraw; SaveSettings and MarkLines clear it for
        /// that reason.
        /// </summary>
        private String lastSignature;

        // Connection state: the offline banner appears after the first failed refresh instead of
        // leaving the list frozen on whatever it last showed.
        private DateTime? offlineSince;
        /// <summary>
        /// Count of consecutive failed loads, reset to zero by the first successful one and shown
        /// in the banner from the second failure on.
        /// </summary>
        private Int32 failures;

        // Kept for teardown and for restarting the poll when the refresh interval changes.
        private UInt32 pollTimer;

        /// <summary>
        /// Sound file played by AnnounceNewWork, resolved once under the application folder.
        /// </summary>
        private readonly String notifySound = StoragePaths.AppFolder + StringDecoder.GetString199();

        private readonly Gtk.Label lblStation = new Gtk.Label();
        private readonly Gtk.Label lblPending = new Gtk.Label();
        private readonly Gtk.CheckButton chkShowPrepared = new Gtk.CheckButton { Name = StringDecoder.GetString200() };
        private readonly Gtk.Button btnSettings = new Gtk.Button { Name = StringDecoder.GetString201() };
        private readonly Gtk.Button btnFullscreen = new Gtk.Button { Name = StringDecoder.GetString202() };
        /// <summary>
        /// Hidden until a load fails and hidden again by the next successful one.
        /// </summary>
        private readonly Gtk.Box banner = new Gtk.Box(Gtk.Orientation.Vertical, 0) { Visible = false };
        private readonly Gtk.Label lblBanner = new Gtk.Label { Wrap = true };
        private readonly KdsSettingsPanel settingsPanel =
            new KdsSettingsPanel { Visible = false };
        private readonly Gtk.ScrolledWindow scroll = new Gtk.ScrolledWindow
        {
            Hexpand = true,
            Vexpand = true,
            HscrollbarPolicy = Gtk.PolicyType.Never,
        };

        // A tile is a fixed width, so the flow places as many as the window allows and moves the
        // rest to a new row on its own.
        private readonly Gtk.FlowBox cards = new Gtk.FlowBox
        {
            Name = StringDecoder.GetString203(),
            SelectionMode = Gtk.SelectionMode.None,
            Homogeneous = true,
            MinChildrenPerLine = 1,
            MaxChildrenPerLine = 24,
            ColumnSpacing = 12,
            RowSpacing = 12,
            Valign = Gtk.Align.Start,
        };
        /// <summary>
        /// Shown by Redraw only when a load returned no tickets.
        /// </summary>
        private readonly Gtk.Label lblEmpty = new Gtk.Label { Visible = false };
        private readonly Gtk.Label lblUpdated = new Gtk.Label();

        /// <summary>
        /// Last successfully loaded tickets; ApplyLoad replaces the list whole, and MarkableWith
        /// and RecomputeClocks read it.
        /// </summary>
        private List<KdsTicket> tickets = new List<KdsTicket>();
        /// <summary>
        /// One entry per tile currently in the flow, in tile order; Redraw clears it and
        /// BuildTicket refills it, and ApplyClocks walks it every second.
        /// </summary>
        private readonly List<TicketCard> clocks = new List<TicketCard>();
        /// <summary>
        /// When tickets was last set; ApplyClocks adds the seconds since then to each loaded age.
        /// </summary>
        private DateTime loadedAt = DateTime.Now;

        // Leaving the page does not stop an in-flight pass, so the pass checks this instead of
        // assuming the widgets are still there.
        private bool running = true;

        /// <summary>
        /// Settings must be loaded before BuildBar, which reads showPrepared for the checkbox and
        /// the settings for the station label.
        /// </summary>
        public KitchenDisplayPage()
        {
            ThemeManager.ApplyTheme();

            // The terminal id keys the settings store for both LoadSettings and SaveSettings.
            terminal = TerminalSettings.EnsureTerminalId();
            settings = LoadSettings(terminal);
            showPrepared = settings.ShowPrepared;

            var page = new Gtk.Box(Gtk.Orientation.Vertical, 12) { Hexpand = true, Vexpand = true };
            page.AddCssClass(StringDecoder.GetString85());

            var content = new Gtk.Box(Gtk.Orientation.Vertical, 12) { Hexpand = true, Vexpand = true };
            content.AddCssClass(StringDecoder.GetString204());
            page.Append(content);

            content.Append(BuildBar());

            banner.AddCssClass(StringDecoder.GetString205());
            banner.Append(lblBanner);
            content.Append(banner);

            settingsPanel.Saved += SaveSettings;
            settingsPanel.Cancelled += () => settingsPanel.Visible = false;
            content.Append(settingsPanel);

            lblEmpty.Text = Translator.GetString(StringDecoder.GetString206());
            lblEmpty.AddCssClass(StringDecoder.GetString207());

            // The box stacks the empty-state label above the flow inside the single scrolled
            // child, so either can show without swapping the child.
            var the = new Gtk.Box(Gtk.Orientation.Vertical, 0);
            the.Append(lblEmpty);
            the.Append(cards);
            scroll.Child = the;
            content.Append(scroll);

            var footer = new Gtk.Box(Gtk.Orientation.Horizontal, 12);
            footer.AddCssClass(StringDecoder.GetString208());
            footer.Append(lblUpdated);
            footer.Append(new Gtk.Label
            {
                Text = Translator.GetString(StringDecoder.GetString209()),
                Xalign = 0,
            });
            content.Append(footer);

            this.Add(page);
            page.Show();

            // The first load is not silent, so a failure on opening shows a dialog as well as the
            // banner; polls after it are silent.
            Refresh(silent: false);
            // The poll's id is kept in pollTimer; the one-second clock below has no stored id and
            // stops itself through Alive.
            ScheduleNext();

            GLib.Timeout.Add(1000, TickClock);
        }

        /// <summary>
        /// Builds the top row: title, station name, an expanding spacer that pushes the rest right,
        /// pending count, show-prepared toggle, refresh, settings, fullscreen and close.
        /// </summary>
        private Gtk.Widget BuildBar()
        {
            var bar = new Gtk.Box(Gtk.Orientation.Horizontal, 12);

            var title = new Gtk.Label { Text = Translator.GetString(StringDecoder.GetString193()) };
            title.AddCssClass(StringDecoder.GetString210());
            bar.Append(title);

            lblStation.AddCssClass(StringDecoder.GetString211());
            lblStation.Valign = Gtk.Align.Center;
            bar.Append(lblStation);

            bar.Append(new Gtk.Box(Gtk.Orientation.Horizontal, 0) { Hexpand = true });

            lblPending.AddCssClass(StringDecoder.GetString212());
            bar.Append(lblPending);

            chkShowPrepared.Label = Translator.GetString(StringDecoder.GetString213());
            chkShowPrepared.AddCssClass(StringDecoder.GetString214());
            chkShowPrepared.Active = showPrepared;
            // Toggling only changes what the next load asks for; the stored ShowPrepared stays as
            // it is until settings are saved.
            chkShowPrepared.Toggled += (sender, e) =>
            {
                showPrepared = chkShowPrepared.Active;
                Refresh(silent: true);
            };
            bar.Append(chkShowPrepared);

            var refresh = PlainButton(Translator.GetString(StringDecoder.GetString215()), StringDecoder.GetString216());
            refresh.Clicked += OnRefreshClick;
            bar.Append(refresh);

            btnSettings.Label = Translator.GetString(StringDecoder.GetString217());
            btnSettings.AddCssClass(StringDecoder.GetString37());
            // Visibility follows the restriction read here as Allowed, and is taken once when the
            // bar is built.
            btnSettings.Visible = BusinessDomain.RestrictionTree.GetRestriction(StringDecoder.GetString197()) == UserRestrictionState.Allowed;
            btnSettings.Clicked += OnSettingsClick;
            bar.Append(btnSettings);

            btnFullscreen.AddCssClass(StringDecoder.GetString37());
            btnFullscreen.Clicked += OnFullscreenClick;
            bar.Append(btnFullscreen);
            // If the page has no window yet, Root is null and the label starts in the
            // non-fullscreen wording.
            RefreshFullscreenButton();

            var close = PlainButton(Translator.GetString(StringDecoder.GetString218()), StringDecoder.GetString219());
            close.AddCssClass(StringDecoder.GetString220());
            close.Clicked += OnCloseClick;
            bar.Append(close);

            RefreshStationLabel();

            return bar;
        }

        private static Gtk.Button PlainButton(String label, String name)
        {
            var button = new Gtk.Button { Label = label, Name = name };
            button.AddCssClass(StringDecoder.GetString37());
            return button;
        }

        /// <summary>
        /// A set Name wins, else the group prefixes parsed from settings.Groups joined by a
        /// separator, else a translated fallback; for example, an empty Name with two parsed
        /// prefixes shows both joined.
        /// </summary>
        private void RefreshStationLabel()
        {
            var prefixes = KdsStation.ParsePrefixes(settings.Groups);

            var name = !String.IsNullOrEmpty(settings.Name)
                ? settings.Name
                : prefixes.Count > 0
                    ? String.Join(StringDecoder.GetString222(), prefixes)
                    : Translator.GetString(StringDecoder.GetString221());

            lblStation.Text = name;

            // Only the fallback case carries the extra class, and it is removed again once a name
            // or prefix exists.
            if (String.IsNullOrEmpty(settings.Name) && prefixes.Count == 0)
                lblStation.AddCssClass(StringDecoder.GetString223());
            else
                lblStation.RemoveCssClass(StringDecoder.GetString223());
        }

        private void OnFullscreenClick(Object sender, EventArgs e)
        {
            // When the page is not under a Gtk.Window nothing is toggled, but the label refresh is
            // still scheduled.
            var window = Root as Gtk.Window;
            if (window != null)
            {
                if (window.IsFullscreen)
                    window.Unfullscreen();
                else
                    window.Fullscreen();
            }

            // The state flips on the window, not as part of the click, so the wording is corrected
            // from a quiet moment afterwards.
            GLib.Timeout.Add(300, () =>
            {
                RefreshFullscreenButton();
                return false;
            });
        }

        private void RefreshFullscreenButton()
        {
            var window = Root as Gtk.Window;
            Boolean fullscreen = window != null && window.IsFullscreen;

            btnFullscreen.Label = fullscreen
                ? Translator.GetString(StringDecoder.GetString225())
                : Translator.GetString(StringDecoder.GetString224());
        }

        private void OnCloseClick(Object sender, EventArgs e)
        {
            // Cleared first so a pending load result, the poll and the clock stop touching
            // widgets.
            running = false;

            // Closes the enclosing OrderAssistantWindow when there is one, otherwise the page
            // itself.
            var window = Root as OrderAssistantWindow;
            if (window != null)
                window.Close();
            else
                Close();
        }

        // ---------------------------------------------------------------- settings

        // The standard terminal settings store. Losing it (corruption, a restored profile) is not
        // a reason to stop serving the kitchen, so the failure is logged and the defaults used.
        private static KdsSettings LoadSettings(String terminal)
        {
            try
            {
                // A stored entry is used as saved; carry-over and the save below run only when
                // none exists, so once that save succeeds the legacy profile is not read again for
                // this terminal.
                if (KdsSettingsStore.Exists(terminal))
                    return KdsSettingsStore.Load(terminal);

                // First run under this package. Carry the restaurant's screen configuration
                // across once, so an upgrade does not hand the kitchen back to everything.
                var settings = CarriedOverGroups();
                KdsSettingsStore.Save(terminal, settings);
                return settings;
            }
            catch (Exception exp)
            {
                ErrorHandling.LogException(exp, ErrorSeverity.Warning);
                // Defaults are returned without being saved, so the next start tries the store
                // again.
                return new KdsSettings();
            }
        }

        // ----------------------------------------------- carrying the upgrade forward

        // The settings of the older order assistant profile, translated into the new ones.
        private static KdsSettings CarriedOverGroups()
        {
            // Plain defaults are returned when no legacy profiles exist or the default one does
            // not load.
            var settings = new KdsSettings();

            if (CustomConfig.GetAllProfiles(StringDecoder.GetString189()).Length == 0)
                return settings;

            var legacy = new OrderAssistantProfile().LoadDefaultProfile();
            if (legacy == null)
                return settings;

            // The legacy profile stored an index into these intervals, clamped so out-of-range
            // values map to the ends: index 2 gives 60 seconds, 7 gives 300 and -1 gives 15.
            int[] seconds = { 15, 30, 60, 180, 300 };
            settings.RefreshSeconds = seconds[Math.Clamp(legacy.RefreshTimerIndex, 0, seconds.Length - 1)];
            settings.ShowPrepared = legacy.ShowPrepared;
            settings.Sound = legacy.PlaySound;
            // Values of 1 or less become 0: 1 gives 0 and 5 stays 5.
            settings.LocationGroupId = legacy.LocationGroup > 1 ? legacy.LocationGroup : 0;
            // Legacy group ids become group codes joined by a separator; ids with no group or an
            // empty code are dropped, and a null dictionary yields an empty string.
            settings.Groups = String.Join(StringDecoder.GetString40(), (legacy.GoodsGroups ?? new Dictionary<Int64, String>())
                .Keys.Select(id => ItemsGroup.GetById(id)?.Code).Where(code => !String.IsNullOrEmpty(code)));
            // -1 stands for no extended display; when one was used a negative index is raised to
            // 0, so -2 gives 0 and 1 stays 1.
            settings.Monitor = legacy.UseExtendedDisplay ? Math.Max(0, legacy.ExtendedDisplay) : -1;
            return KdsSettings.Normalize(settings);
        }

        /// <summary>
        /// The store is written first, so a failing save leaves the page on its old settings and
        /// shows the error instead.
        /// </summary>
        private void SaveSettings(KdsSettings settings)
        {
            try
            {
                KdsSettingsStore.Save(terminal, settings);
                // The normalized values are kept in memory, while the store received the panel's
                // values as they came.
                this.settings = KdsSettings.Normalize(settings);

                showPrepared = this.settings.ShowPrepared;
                // Setting the checkbox can raise Toggled and start a silent load at once; the
                // Refresh below is then dropped by loadInFlight, and the cleared lastSignature
                // still makes that load redraw.
                chkShowPrepared.Active = showPrepared;
                settingsPanel.Visible = false;

                RefreshStationLabel();
                // Forces a full rebuild, since mode and thresholds change how tiles are drawn even
                // when the ticket content is the same.
                lastSignature = null;
                ScheduleNext();
                Refresh(silent: true);
            }
            catch (Exception exp)
            {
                ErrorHandling.LogException(exp, ErrorSeverity.Error);
                MessageError.ShowDialog(exp.Message, ErrorSeverity.Error, exp);
            }
        }

        /// <summary>
        /// False once the page is closed or no longer has a root; the load callback, the poll and
        /// the clock check it before touching widgets.
        /// </summary>
        private Boolean Alive => running && Root != null;

        /// <summary>
        /// Keeps the running source when the interval is unchanged, otherwise removes it and starts
        /// a new repeating one; moving from 30 to 60 seconds removes the 30000 ms source and adds a
        /// 60000 ms one.
        /// </summary>
        private void ScheduleNext()
        {
            if (pollTimer != 0 && pollSeconds == settings.RefreshSeconds)
                return;

            if (pollTimer != 0)
                GLib.Source.Remove(pollTimer);

            pollSeconds = settings.RefreshSeconds;
            pollTimer = GLib.Timeout.Add((UInt32)(pollSeconds * 1000), OnPollTick);
        }

        /// <summary>
        /// Interval the current pollTimer was started with, compared by ScheduleNext.
        /// </summary>
        private Int32 pollSeconds;
        // One ticket query at a time: a slow database must not pile queries up behind the screen.
        private Boolean loadInFlight;

        private void Refresh(Boolean silent)
        {
            // A call made while a load is running is dropped, not queued; the next poll or click
            // loads again.
            if (loadInFlight)
                return;

            // The settings for this pass are fixed before the work is handed off, with the
            // checkbox state taking the place of the stored ShowPrepared.
            var effective = KdsSettings.Normalize(settings);
            effective.ShowPrepared = showPrepared;

            loadInFlight = true;
            // The worker only writes locals; an exception is caught so it still reaches ApplyLoad.
            DataHelper.FireAndForget(() =>
            {
                List<KdsTicket> loaded = null;
                Exception error = null;
                try
                {
                    loaded = KdsService.Load(effective);
                }
                catch (Exception exp)
                {
                    error = exp;
                }

                // The result is applied where the widgets can be touched.
                GLib.Timeout.Add(0, () =>
                {
                    // Cleared even when the page is gone, so the flag never stays set.
                    loadInFlight = false;
                    if (Alive)
                        ApplyLoad(loaded, error, silent);
                    return false;
                });
            });
        }

        private void ApplyLoad(List<KdsTicket> loaded, Exception error, Boolean silent)
        {
            // A null list with no exception also counts as a failure, with a generic exception
            // logged in its place.
            if (error != null || loaded == null)
            {
                var exp = error ?? new InvalidOperationException(StringDecoder.GetString226());
                ErrorHandling.LogException(exp, ErrorSeverity.Warning);

                failures++;
                // Keeps the time of the first failure across repeated ones, so the banner reports
                // when the outage began.
                offlineSince ??= DateTime.Now;
                ShowOffline();

                // Only user-started loads show a dialog; silent polls just update the banner.
                if (!silent)
                    MessageError.ShowDialog(Translator.GetString(StringDecoder.GetString227()),
                        ErrorSeverity.Error, exp);

                return;
            }

            var wasOffline = offlineSince.HasValue;
            offlineSince = null;
            failures = 0;
            banner.Visible = false;
            cards.RemoveCssClass(StringDecoder.GetString228());

            if (wasOffline)
                lblUpdated.Text = Translator.GetString(StringDecoder.GetString229());

            // Runs before tickets is replaced, so new pending line ids are compared with the
            // previous pass.
            AnnounceNewWork(loaded);

            tickets = loaded;
            loadedAt = DateTime.Now;

            // Same content as last pass, nothing to rebuild.
            var signature = SignatureOf(loaded);
            // An identical signature skips the rebuild, which keeps tiles and scroll untouched;
            // only the clocks and colours are refreshed.
            if (signature != lastSignature)
            {
                lastSignature = signature;
                Redraw();
            }
            else
            {
                RecomputeClocks(); // content unchanged, colors may not have
            }

            // The pending count is summed over all loaded tickets, prepared lines shown or not.
            lblPending.Text = String.Format(
                Translator.GetString(StringDecoder.GetString230()), tickets.Sum(t => t.PendingCount));
            lblUpdated.Text = String.Format(
                Translator.GetString(StringDecoder.GetString231()),
                DateTime.Now.ToString(StringDecoder.GetString232(), System.Globalization.CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Called only after offlineSince is set. With one failure the banner gives only the start
        /// time; from two on it appends the count, and the class added to the flow is removed by
        /// the next successful load.
        /// </summary>
        private void ShowOffline()
        {
            var since = String.Format(Translator.GetString(StringDecoder.GetString233()),
                offlineSince.Value.ToString(StringDecoder.GetString232(), System.Globalization.CultureInfo.CurrentCulture));

            if (failures > 1)
                since += StringDecoder.GetString234() + String.Format(Translator.GetString(StringDecoder.GetString235()), failures);

            lblBanner.Text = since;
            banner.Visible = true;
            cards.AddCssClass(StringDecoder.GetString228());
        }

        // Plays when a line id that was not on screen before shows up as pending. The first pass
        // only records the starting point so opening the screen does not sound an alarm.
        private void AnnounceNewWork(List<KdsTicket> loaded)
        {
            // Pending means not prepared, and only DetailIds are compared, so a line that was
            // prepared and turns pending again counts as new.
            var pending = new HashSet<Int64>(loaded
                .SelectMany(t => t.Courses).SelectMany(c => c.Lines)
                .Where(l => !l.Prepared).Select(l => l.DetailId));

            // No sound on the first pass, while knownPending is still null, or when Sound is off;
            // known {1, 2} and now {2, 3} plays once for 3, and a playback failure is only logged.
            if (knownPending != null && settings.Sound && pending.Any(id => !knownPending.Contains(id)))
            {
                try
                {
                    SoundHelper.Play(notifySound);
                }
                catch (Exception exp)
                {
                    ErrorHandling.LogException(exp, ErrorSeverity.Warning);
                }
            }

            // Updated even when nothing played, so turning Sound on later does not announce the
            // backlog already on screen.
            knownPending = pending;
        }

        /// <summary>
        /// Text covering each ticket's key, location and order id and each line's id, state,
        /// quantity, name, modifiers and notes; a change in any of these makes ApplyLoad redraw.
        /// Ages are not part of it and reach the screen through RecomputeClocks. Quantity uses the
        /// invariant culture so the text does not vary with the user's locale.
        /// </summary>
        private static String SignatureOf(List<KdsTicket> loaded)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var ticket in loaded)
            {
                sb.Append(ticket.Key).Append('|').Append(ticket.LocationName).Append('|').Append(ticket.OrderId).Append(';');
                foreach (var course in ticket.Courses)
                    foreach (var line in course.Lines)
                        sb.Append(line.DetailId).Append(line.Prepared ? '+' : '-')
                          .Append(line.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture))
                          .Append(line.ItemName).Append(String.Join(StringDecoder.GetString40(), line.Modifiers))
                          .Append(line.Note).Append(line.ChangeNote).Append(',');
                sb.Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds every tile from tickets, refilling clocks through BuildTicket, then labels them
        /// at once with ApplyClocks so new tiles do not wait for the next tick.
        /// </summary>
        private void Redraw()
        {
            // Taken before the flow is emptied, since emptying it shrinks the adjustment.
            var scrollTo = scroll.Vadjustment?.Value ?? 0;

            while (cards.FirstChild != null)
                cards.Remove(cards.FirstChild);

            clocks.Clear();

            foreach (var ticket in tickets)
            {
                cards.Append(BuildTicket(ticket));

                // The flow child around a tile takes no focus, so the view does not jump
                // between tiles on every poll.
                if (cards.LastChild is Gtk.FlowBoxChild child)
                    child.Focusable = false;
            }

            lblEmpty.Visible = tickets.Count == 0;

            ApplyClocks();

            // Stay where the cook was unless that position is past the new content.
            GLib.Idle.Add(() =>
            {
                // Runs after layout: at 800 with Upper 900 and PageSize 400 the view moves to 500,
                // the furthest valid position, while a value within range stays.
                if (scroll.Vadjustment != null)
                    scroll.Vadjustment.Value = Math.Min(scrollTo,
                        Math.Max(0, scroll.Vadjustment.Upper - scroll.Vadjustment.PageSize));
                return false;
            });
        }

        /// <summary>
        /// Builds one 320-pixel tile and registers its clock and course age labels in clocks, so
        /// Redraw must clear clocks before calling it.
        /// </summary>
        private Gtk.Widget BuildTicket(KdsTicket ticket)
        {
            var card = new Gtk.Box(Gtk.Orientation.Vertical, 0) { Valign = Gtk.Align.Start, WidthRequest = 320 };
            card.AddCssClass(StringDecoder.GetString236());
            // A ticket with nothing pending gets the same extra class as a prepared line.
            if (ticket.PendingCount == 0)
                card.AddCssClass(StringDecoder.GetString237());

            var header = new Gtk.Grid { ColumnSpacing = 8 };
            header.AddCssClass(StringDecoder.GetString238());

            // Falls back to a prefix plus LocationId when the location has no name.
            var title = new Gtk.Label
            {
                Text = String.IsNullOrEmpty(ticket.LocationName)
                    ? StringDecoder.GetString239() + ticket.LocationId
                    : ticket.LocationName,
                Xalign = 0,
                Hexpand = true,
                Ellipsize = Pango.EllipsizeMode.End,
            };
            title.AddCssClass(StringDecoder.GetString240());
            header.Attach(title, 0, 0, 1, 1);

            var meta = new Gtk.Box(Gtk.Orientation.Horizontal, 8);
            if (!String.IsNullOrEmpty(ticket.OrderId))
                meta.Append(MetaChip(StringDecoder.GetString239() + ticket.OrderId));

            // The operation-type label appears only in one settings mode; OperType 2 selects one
            // translated text and any other value the other.
            if (settings.Mode == StringDecoder.GetString45())
            {
                var oper = new Gtk.Label
                {
                    Text = (ticket.OperType == 2
                        ? Translator.GetString(StringDecoder.GetString242())
                        : Translator.GetString(StringDecoder.GetString241())).ToUpper(),
                };
                oper.AddCssClass(StringDecoder.GetString243());
                meta.Append(oper);
            }
            if (!String.IsNullOrEmpty(ticket.OperatorName))
                meta.Append(MetaChip(ticket.OperatorName));
            if (!String.IsNullOrEmpty(ticket.PartnerName))
                meta.Append(MetaChip(ticket.PartnerName));
            header.Attach(meta, 0, 1, 1, 1);

            var clock = new Gtk.Label { Xalign = 1, Valign = Gtk.Align.Center };
            clock.AddCssClass(StringDecoder.GetString244());
            // The clock spans both header rows in column 1.
            header.Attach(clock, 1, 0, 1, 2);
            card.Append(header);

            // Courses are added below in the same order as ticket.Courses, and RecomputeClocks
            // pairs them by that index.
            var clocked = new TicketCard
            {
                Ticket = ticket,
                Clock = clock,
                Header = header,
                Card = card,
                BaseAge = ticket.AgeSeconds,
            };
            clocks.Add(clocked);

            // Taken when the tile is built; the bulk button appears only when at least one line
            // can be marked and is not yet prepared, and it always marks as prepared.
            var markable = ticket.Courses.SelectMany(c => c.Lines).Where(l => l.CanMark && !l.Prepared).ToList();
            if (markable.Count > 0)
            {
                var bulk = new Gtk.Box(Gtk.Orientation.Vertical, 0);
                bulk.AddCssClass(StringDecoder.GetString245());

                var all = new Gtk.Button { Label = Translator.GetString(StringDecoder.GetString246()), Hexpand = true };
                all.AddCssClass(StringDecoder.GetString247());
                if (all.Child is Gtk.Label bulkLabel) bulkLabel.Xalign = 0;
                all.Clicked += (sender, e) => MarkLines(markable, true);
                bulk.Append(all);

                card.Append(bulk);
            }

            foreach (var course in ticket.Courses)
            {
                var body = new Gtk.Box(Gtk.Orientation.Vertical, 0);
                body.AddCssClass(StringDecoder.GetString248());
                // Courses after the first get an extra class.
                if (course.Number > 1)
                    body.AddCssClass(StringDecoder.GetString249());

                // A course that has sat for minutes is marked separately from the card total.
                // Colour comes from the shared thresholds.
                var courseBar = new Gtk.Box(Gtk.Orientation.Horizontal, 8);
                var courseTitle = new Gtk.Label
                {
                    Text = String.Format(Translator.GetString(StringDecoder.GetString250()),
                        course.Number, course.StartedAt.ToString(StringDecoder.GetString251(), System.Globalization.CultureInfo.CurrentCulture)).ToUpper(),
                    Xalign = 0,
                    Hexpand = true,
                };
                courseTitle.AddCssClass(StringDecoder.GetString252());
                courseBar.Append(courseTitle);

                var courseAge = new Gtk.Label { Xalign = 1 };
                courseAge.AddCssClass(StringDecoder.GetString253());
                courseBar.Append(courseAge);

                body.Append(courseBar);
                clocked.Courses.Add((course, courseAge, course.AgeSeconds));

                // Only the first line of each course gets the leading-row class in BuildLine.
                var first = true;
                foreach (var line in course.Lines)
                {
                    body.Append(BuildLine(line, first));
                    first = false;
                }

                card.Append(body);
            }

            return card;
        }

        private static Gtk.Label MetaChip(String text)
        {
            var chip = new Gtk.Label { Text = text, Ellipsize = Pango.EllipsizeMode.End };
            chip.AddCssClass(StringDecoder.GetString254());
            return chip;
        }

        /// <summary>
        /// Builds one line row: quantity column, name, modifier and not-markable chips, note and
        /// change note; markable lines are wrapped in a flat button that toggles the prepared
        /// state, others in a plain box.
        /// </summary>
        private Gtk.Widget BuildLine(KdsLine line, Boolean first)
        {
            var row = new Gtk.Grid { ColumnSpacing = 8 };
            var qty = new Gtk.Label
            {
                Markup = line.HeaderOnly ? String.Empty : Markup(line.Quantity.ToString(StringDecoder.GetString255(), System.Globalization.CultureInfo.CurrentCulture) + StringDecoder.GetString256(), line.Prepared),
                Xalign = 1,
                Valign = Gtk.Align.Start,
                WidthChars = 4,
            };
            qty.AddCssClass(StringDecoder.GetString257());
            // Components are indented by 18 pixels and their names get a prefix.
            if (line.IsComponent)
                qty.MarginStart = 18;
            row.Attach(qty, 0, 0, 1, 1);

            var content = new Gtk.Box(Gtk.Orientation.Vertical, 4) { Hexpand = true };
            var name = new Gtk.Label
            {
                Markup = Markup((line.IsComponent ? StringDecoder.GetString258() : String.Empty) + line.ItemName, line.Prepared),
                Xalign = 0,
                Wrap = true,
                Hexpand = true,
            };
            name.AddCssClass(line.IsComponent ? StringDecoder.GetString260() : StringDecoder.GetString259());
            content.Append(name);

            var groups = new List<Gtk.Widget>();
            foreach (var modifier in line.Modifiers)
                groups.Add(MiniWidget(modifier, null));

            // A line that cannot be marked says so with its own chip.
            if (!line.CanMark)
                groups.Add(MiniWidget(Translator.GetString(StringDecoder.GetString261()),
                    StringDecoder.GetString262()));

            if (groups.Count > 0)
            {
                var flow = new Gtk.FlowBox
                {
                    SelectionMode = Gtk.SelectionMode.None,
                    RowSpacing = 4,
                    ColumnSpacing = 4,
                    MaxChildrenPerLine = 12,
                    Halign = Gtk.Align.Start,
                };
                foreach (var label in groups)
                {
                    flow.Append(label);

                    // Plain information closes off both ways: the tile does not request focus, so
                    // clicks pass through to the row's own button.
                    if (flow.LastChild is Gtk.FlowBoxChild child)
                    {
                        child.Focusable = false;
                        child.CanTarget = false;
                    }
                }
                // The whole chip flow ignores pointer input too, so a click anywhere on the row
                // reaches the button.
                flow.CanTarget = false;
                content.Append(flow);
            }

            if (!String.IsNullOrEmpty(line.Note))
            {
                var note = new Gtk.Label { Text = line.Note, Xalign = 0, Wrap = true };
                note.AddCssClass(StringDecoder.GetString263());
                content.Append(note);
            }

            if (!String.IsNullOrEmpty(line.ChangeNote))
            {
                var change = new Gtk.Box(Gtk.Orientation.Horizontal, 6);
                change.Append(MiniWidget(Translator.GetString(StringDecoder.GetString264()), StringDecoder.GetString265()));

                var note = new Gtk.Label { Text = line.ChangeNote, Xalign = 0, Wrap = true };
                note.AddCssClass(StringDecoder.GetString266());
                change.Append(note);
                content.Append(change);
            }

            row.Attach(content, 1, 0, 1, 1);

            Gtk.Widget outer;

            if (line.CanMark)
            {
                var button = new Gtk.Button { Child = row, HasFrame = false };
                button.Name = StringDecoder.GetString267() + line.DetailId;
                button.TooltipText = line.Prepared
                    ? Translator.GetString(StringDecoder.GetString269())
                    : Translator.GetString(StringDecoder.GetString268());

                // The click asks for the opposite of the state seen when the tile was built,
                // taking along the component lines found by MarkableWith.
                button.Clicked += (sender, e) => MarkLines(MarkableWith(line), !line.Prepared);
                outer = button;
            }
            else
            {
                var readonlyRow = new Gtk.Box(Gtk.Orientation.Vertical, 0);
                readonlyRow.Append(row);
                outer = readonlyRow;
            }

            outer.AddCssClass(StringDecoder.GetString270());
            if (first)
                outer.AddCssClass(StringDecoder.GetString271());
            if (line.Prepared)
                outer.AddCssClass(StringDecoder.GetString237());

            return outer;
        }

        // A line carries the markable lines of its components with the same operation type,
        // so they are marked together.
        private List<KdsLine> MarkableWith(KdsLine line)
        {
            // Starts with the clicked line itself; a line with no components, or a call before any
            // load, returns just that.
            var lines = new List<KdsLine> { line };

            if (line.ComponentIds.Count == 0 || tickets == null)
                return lines;

            // Searches every ticket on screen, not only this tile's, and does not filter on
            // Prepared, so matching components get the same target state.
            foreach (var ticket in tickets)
                foreach (var course in ticket.Courses)
                    foreach (var candidate in course.Lines)
                        if (candidate.CanMark && line.ComponentIds.Contains(candidate.DetailId)
                            && candidate.OperType == line.OperType)
                            lines.Add(candidate);

            return lines;
        }

        /// <summary>
        /// A small labelled chip; extraClass is optional and null adds only the base class.
        /// </summary>
        private static Gtk.Widget MiniWidget(String text, String extraClass)
        {
            var box = new Gtk.Box(Gtk.Orientation.Horizontal, 0) { Halign = Gtk.Align.Start };
            box.AddCssClass(StringDecoder.GetString272());
            if (extraClass != null)
                box.AddCssClass(extraClass);
            box.Append(new Gtk.Label { Text = text });
            return box;
        }

        /// <summary>
        /// Escapes the text for Pango markup, treating null as empty; prepared text is wrapped
        /// between the two markup fragments from StringDecoder.
        /// </summary>
        private static String Markup(String text, Boolean prepared)
        {
            var escaped = GLib.Markup.EscapeText(text ?? String.Empty);
            return prepared ? StringDecoder.GetString273() + escaped + StringDecoder.GetString274() : escaped;
        }

        // ----------------------------------------------------------------- clocks

        private static readonly String[] AgeClasses =
        {
            StringDecoder.GetString279(),
            StringDecoder.GetString278(),
            StringDecoder.GetString277(),
            StringDecoder.GetString276(),
        };

        /// <summary>
        /// Runs every second; returning false removes the timer for good once the page is not
        /// Alive.
        /// </summary>
        private Boolean TickClock()
        {
            if (!Alive) return false;   // leaving the page stops the heartbeat too
            ApplyClocks();
            return true;
        }

        // Picks up the fresh ages of the tickets already on screen.
        private void RecomputeClocks()
        {
            // Assumes ticket keys are unique within a load, since ToDictionary throws on a
            // repeated key.
            var byKey = tickets.ToDictionary(t => t.Key);

            foreach (var clock in clocks)
            {
                if (byKey.TryGetValue(clock.Ticket.Key, out var ticket))
                {
                    clock.Ticket = ticket;
                    clock.BaseAge = ticket.AgeSeconds;
                    // Course entries are paired by position up to the shorter list; each label is
                    // kept and only the course and its age replaced.
                    for (var i = 0; i < clock.Courses.Count && i < ticket.Courses.Count; i++)
                        clock.Courses[i] = (ticket.Courses[i], clock.Courses[i].Label, ticket.Courses[i].AgeSeconds);
                }
            }

            ApplyClocks();
        }

        // The age captured with the load plus the local time passed since then keeps the
        // display moving between polls.
        private void ApplyClocks()
        {
            // Negative elapsed time, as after a clock change, counts as 0; seven seconds after
            // loading, a BaseAge of 120 shows 127 seconds.
            var drift = (Int32)Math.Max(0, (DateTime.Now - loadedAt).TotalSeconds);

            foreach (var clock in clocks)
            {
                // A finished ticket shows the fixed text and the fourth class instead of an age;
                // both give way again if it turns pending, since SetAge removes every class in
                // AgeClasses.
                var done = clock.Ticket.PendingCount == 0;
                var age = clock.BaseAge + drift;

                clock.Clock.Text = done ? StringDecoder.GetString275() : H(age);
                SetAge(clock.Header, done ? StringDecoder.GetString276() : Band(age));

                foreach (var (_, label, baseAge) in clock.Courses)
                {
                    // A course with no positive age shows nothing and keeps whatever class it had.
                    if (baseAge <= 0)
                    {
                        label.Text = String.Empty;
                        continue;
                    }

                    var courseAge = baseAge + drift;
                    label.Text = H(courseAge);
                    SetAge(label, Band(courseAge));
                }
            }
        }

        private String Band(Int32 age)
        {
            // Late is tested before warn, so with WarnMinutes 5 and LateMinutes 10, 299 seconds
            // takes the first band, 300 the warn band and 600 or more the late band.
            if (age >= settings.LateMinutes * 60) return StringDecoder.GetString277();
            if (age >= settings.WarnMinutes * 60) return StringDecoder.GetString278();
            return StringDecoder.GetString279();
        }

        private static void SetAge(Gtk.Widget widget, String band)
        {
            // Removing the other classes before adding band leaves exactly one age class on the
            // widget.
            foreach (var cls in AgeClasses)
                if (cls != band)
                    widget.RemoveCssClass(cls);
            widget.AddCssClass(band);
        }

        private static String H(Int32 seconds)
        {
            // Negative input shows as zero. Under an hour, 125 gives 2 minutes and 5 seconds, the
            // seconds formatted with the StringDecoder format; from an hour on, 3725 gives 1 hour
            // and 2 minutes and the seconds are dropped.
            seconds = Math.Max(0, seconds);
            return seconds < 3600 ? (seconds / 60) + StringDecoder.GetString280() + (seconds % 60).ToString(StringDecoder.GetString281())
                                  : (seconds / 3600) + StringDecoder.GetString282() + ((seconds % 3600) / 60).ToString(StringDecoder.GetString281()) + StringDecoder.GetString283();
        }

        // ------------------------------------------------------- poller and marking

        private Boolean OnPollTick()
        {
            // Returning true keeps the repeating source; once the page is not Alive the source
            // ends and pollTimer is zeroed, so OnPageClose does not remove it a second time.
            if (!Alive)
            {
                pollTimer = 0;
                return false;   // the page is gone but the source could still be pending
            }

            Refresh(silent: true);
            return true;
        }

        private void OnRefreshClick(Object sender, EventArgs e)
        {
            // A manual refresh is not silent, so a failure also shows a dialog.
            Refresh(silent: false);
        }

        private void OnSettingsClick(Object sender, EventArgs e)
        {
            // Toggles the panel; each opening fills it from the current settings first.
            if (settingsPanel.Visible)
            {
                settingsPanel.Visible = false;
                return;
            }

            settingsPanel.LoadSettings(settings);
            settingsPanel.Visible = true;
        }

        private void MarkLines(List<KdsLine> lines, Boolean prepared)
        {
            // An empty or null list sends nothing.
            if (lines == null || lines.Count == 0)
                return;

            try
            {
                Int32 refused = 0;
                // One KdsService.Mark call per operation type, made on the calling thread, with
                // the refused counts added up.
                foreach (var sent in lines.GroupBy(l => l.OperType))
                {
                    var result = KdsService.Mark(sent.Key, sent.Select(l => l.DetailId).ToList(), prepared);
                    refused += result.Refused;
                }

                // Clearing the signature makes the next successful load redraw, even when this
                // Refresh is dropped because a load is already running.
                lastSignature = null;
                Refresh(silent: true);

                // Refused lines give one warning after all calls; an exception stops the remaining
                // calls and skips the refresh.
                if (refused > 0)
                    MessageError.ShowDialog(Translator.GetString(StringDecoder.GetString284()), ErrorSeverity.Warning);
            }
            catch (Exception exp)
            {
                ErrorHandling.LogException(exp, ErrorSeverity.Error);
                MessageError.ShowDialog(Translator.GetString(StringDecoder.GetString285()), ErrorSeverity.Error, exp);
            }
        }

        protected override void OnPageClose()
        {
            // The poll is removed by id; the one-second clock ends itself on its next tick through
            // Alive.
            running = false;
            if (pollTimer != 0)
            {
                GLib.Source.Remove(pollTimer);
                pollTimer = 0;
            }
            base.OnPageClose();
        }

        protected override string PageDescription => Translator.GetString(StringDecoder.GetString193());

        public override String PageTitle =>
            Translator.GetString(StringDecoder.GetString193());

        // A page that takes the whole window: no toolbar, tabs or status bar over the top.
        public override ViewProfile ViewProfile
        {
            get
            {
                // When no profile has this name a new one is returned without being stored here,
                // so each get builds it again until one exists.
                var profile = ViewProfile.GetByName(StringDecoder.GetString286());
                if (profile == null)
                {
                    profile = new ViewProfile();
                    profile.Name = StringDecoder.GetString286();
                    profile.ShowToolbar = false;
                    profile.ShowTabs = false;
                    profile.ShowStatusBar = false;
                    profile.ShowFullScreen = false;
                }
                return profile;
            }
        }

        // One ticket's place in the board: the tile plus the widgets whose text changes on every
        // pass, so a tick is a relabel rather than a rebuild.
        private sealed class TicketCard
        {
            /// <summary>
            /// Replaced by RecomputeClocks when an unchanged load brings fresh ages.
            /// </summary>
            public KdsTicket Ticket;
            public Gtk.Label Clock;
            public Gtk.Widget Header;
            public Gtk.Widget Card;
            /// <summary>
            /// Ticket age in seconds at load time, to which ApplyClocks adds the elapsed drift.
            /// </summary>
            public Int32 BaseAge;
            /// <summary>
            /// Per course: the course, its age label and its age at load time, in ticket.Courses
            /// order.
            /// </summary>
            public readonly List<(KdsCourse Course, Gtk.Label Label, Int32 BaseAge)> Courses = new List<(KdsCourse, Gtk.Label, Int32)>();
        }
    }
}
