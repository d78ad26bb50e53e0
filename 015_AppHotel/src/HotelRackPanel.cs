/*
 * Shows a room-by-day grid of stays that starts at a movable first day, with a toolbar for paging
 * and a side card showing the selected stay's details and actions. Reload is the hub. It relabels
 * the date button, loads the rack, refreshes the counts, rebuilds the grid or an empty-state card,
 * and redraws the detail card. The shared state is the first day `from`, the selected stay id (-1
 * for none) and the last loaded rack. Navigation and selection handlers change `from` or
 * `selectedId` and then call Reload. Dialog and action results go through OnStayChanged, which
 * reloads and raises Changed only when something changed.
 */
using System;
using System.Linq;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Resv;
using StringPool = global::Resources.StringPool;

namespace App.Hotel
{
    public sealed partial class HotelRackPanel : Gtk.Box
    {
        /// <summary>
        /// Its child is replaced on every Reload so that the button shows the date range currently
        /// displayed.
        /// </summary>
        private readonly Gtk.Button btnDate;
        private readonly Gtk.Label lblCount;
        private readonly Gtk.Box rackHost;
        private readonly Gtk.Box detail;
        private readonly Gtk.ScrolledWindow rackScroll;
        /// <summary>
        /// First day of the grid. Every path that sets it removes the time part, which the equality
        /// tests against DateTime.Today in Reload and BuildRack depend on.
        /// </summary>
        private DateTime from;
        /// <summary>
        /// Id of the stay shown in the detail card, or -1 for none. Only values above zero are
        /// looked up, and ShowDetail resets it to -1 when no stay is found for it.
        /// </summary>
        private long selectedId;
        /// <summary>
        /// Last loaded rack. Reload assigns it in both the success and the failure branch, so it is
        /// set from the constructor onward.
        /// </summary>
        private HotelRack rack;
        /// <summary>
        /// Minimum width requested for the room column. Each day header requests 58 pixels.
        /// </summary>
        private const int RoomColumnWidth = 170;

        /// <summary>
        /// Raised only after a reload caused by a reported change. Paging, date picking and
        /// selecting a cell do not raise it.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Reload is called last because it writes to btnDate, lblCount, rackScroll, rackHost and
        /// detail, and all of these must exist by then.
        /// </summary>
        public HotelRackPanel () : base (Gtk.Orientation.Vertical, 12)
        {
            from = DateTime.Today;
            selectedId = -1L;

            MarginTop = MarginBottom = MarginStart = MarginEnd = 16;

            Gtk.Box toolbar = new Gtk.Box (Gtk.Orientation.Horizontal, 8);

            Gtk.Button btnPrevious = AppTheme.CreateButton (string.Empty, false, StringPool.GetString87 (), StringPool.GetString88 ());
            btnPrevious.Hexpand = false;
            btnPrevious.Clicked += OnPreviousWeek;
            toolbar.Append (btnPrevious);

            btnDate = AppTheme.CreateButton (string.Empty, false, StringPool.GetString89 (), StringPool.GetString63 ());
            btnDate.Hexpand = false;
            btnDate.Clicked += OnPickDate;
            toolbar.Append (btnDate);

            Gtk.Button btnNext = AppTheme.CreateButton (string.Empty, false, StringPool.GetString90 (), StringPool.GetString91 ());
            btnNext.Hexpand = false;
            btnNext.Clicked += OnNextWeek;
            toolbar.Append (btnNext);

            Gtk.Button btnToday = AppTheme.CreateButton (Translator.GetString (StringPool.GetString92 ()), false, StringPool.GetString93 (), null);
            btnToday.Hexpand = false;
            btnToday.Clicked += OnToday;
            toolbar.Append (btnToday);

            // Expands to take the free toolbar width, which pushes the new-booking button to the
            // right end. Ellipsizing keeps a long counts text from widening the toolbar.
            lblCount = AppTheme.CreateLabel (StringPool.GetString48 (), string.Empty, 1f);
            lblCount.Hexpand = true;
            lblCount.Wrap = false;
            lblCount.Ellipsize = Pango.EllipsizeMode.End;
            toolbar.Append (lblCount);

            Gtk.Button btnNew = AppTheme.CreateButton (Translator.GetString (StringPool.GetString33 ()), true, StringPool.GetString94 (), StringPool.GetString35 ());
            btnNew.Hexpand = false;
            btnNew.Clicked += OnNewBooking;
            toolbar.Append (btnNew);

            Append (toolbar);

            Gtk.Box body = new Gtk.Box (Gtk.Orientation.Horizontal, 12) { Vexpand = true };

            rackHost = new Gtk.Box (Gtk.Orientation.Vertical, 0) { Hexpand = true };
            rackHost.AddCssClass (StringPool.GetString95 ());
            // With an automatic horizontal scrollbar and no natural-width propagation, a wide grid
            // scrolls inside this window instead of widening the panel.
            rackScroll = AxisLayout.VerticalScroll (rackHost, false);
            rackScroll.HscrollbarPolicy = Gtk.PolicyType.Automatic;
            rackScroll.PropagateNaturalWidth = false;
            rackScroll.Hexpand = true;
            rackScroll.Vexpand = true;
            AxisLayout.Transparent (rackScroll);
            body.Append (rackScroll);

            detail = new Gtk.Box (Gtk.Orientation.Vertical, 8) { Valign = Gtk.Align.Start };
            Gtk.ScrolledWindow detailScroll = AxisLayout.VerticalScroll (detail, false);
            // The detail column requests a fixed 360 pixels and does not expand, so any extra
            // width goes to the rack.
            detailScroll.SetSizeRequest (360, -1);
            detailScroll.Hexpand = false;
            detailScroll.Vexpand = true;
            AxisLayout.Transparent (detailScroll);
            body.Append (detailScroll);

            Append (body);

            Reload ();
        }

        /// <summary>
        /// Keeps selectedId as it is. If the selected stay falls outside the new range, Reload
        /// loads it by id so the detail card stays filled.
        /// </summary>
        private void ShowFrom (DateTime date)
        {
            from = date.Date;
            Reload ();
        }

        /// <summary>
        /// Receives the boolean result of dialogs and actions. False means nothing changed, so
        /// there is no reload and no Changed event.
        /// </summary>
        private void OnStayChanged (bool changed)
        {
            if (!changed)
                return;

            Reload ();
            Changed?.Invoke (this, EventArgs.Empty);
        }

        /// <summary>
        /// Moves the window only when the day lies outside the range from `from` up to, but not
        /// including, from + Days. With 14 days starting on day 1, a stay on day 14 leaves the
        /// window alone, while one on day 15 makes that day the new first day.
        /// </summary>
        public void SelectStay (long stayId, DateTime day)
        {
            selectedId = stayId;
            if (day < from || day >= from.AddDays (Days))
                from = day.Date;

            Reload ();
        }

        /// <summary>
        /// Read afresh on every use, so the label, the load and the range checks each use the
        /// configured day count of that moment, falling back to 14 when no value comes through.
        /// </summary>
        private int Days
        {
            get { return ChannelConfig.Instance?.RackDays ?? 14; }
        }

        public void Reload ()
        {
            // The label covers `from` through from + Days − 1. With 14 days starting on day 1, it
            // reads day 1 to day 14.
            btnDate.Child = CreateIconLabel (StringPool.GetString63 (), StayLabels.FormatDate (from) + StringPool.GetString57 () + StayLabels.FormatDate (from.AddDays (Days - 1)));

            // If the load fails, the error is logged and an empty rack with the same start and
            // length takes its place, so the rest of Reload still runs and the empty-state card
            // appears.
            try {
                rack = HotelService.LoadRack (from, Days);
            } catch (Exception ex) {
                ErrorHandling.LogException (ex, ErrorSeverity.Error);
                rack = new HotelRack { From = from, Days = Days };
            }

            // Today's counts come from today's rack, also when the days shown start elsewhere.
            HotelRack today = from == DateTime.Today || rack.Rooms.Count == 0 ? rack : HotelService.LoadRack (DateTime.Today, 1);
            // The label gets three values in order: the room count, the occupied count from
            // today's rack, and the non-block stays arriving today that are still confirmed or
            // tentative. It stays empty when there are no rooms.
            int occupied = HotelService.CountOccupied (today, DateTime.Today);
            lblCount.Text = rack.Rooms.Count == 0 ?
                string.Empty :
                string.Format (Translator.GetString (StringPool.GetString96 ()), rack.Rooms.Count, occupied,
                    today.Stays.Count (s => !s.IsBlock && s.ArrivalDay == DateTime.Today && (s.Status == BookingStatus.Confirmed || s.Status == BookingStatus.Tentative)));

            // Rebuilding the grid resets the scroll position, so the current offset is saved here
            // and restored in the idle callback below.
            double previous = rackScroll.Vadjustment?.Value ?? 0d;
            AppTheme.ClearChildren (rackHost);
            if (rack.Rooms.Count == 0)
                rackHost.Append (BuildEmptyState ());
            else
                rackHost.Append (BuildRack ());

            // The selected stay is looked up in the loaded rack first. When it lies outside the
            // shown days it is loaded by id, and if that also yields nothing, ShowDetail clears
            // the selection.
            StayInfo stay = selectedId > 0L ? rack.Stays.FirstOrDefault (s => s.Id == selectedId) : null;
            if (stay == null && selectedId > 0L)
                stay = HotelService.Load (selectedId);

            ShowDetail (stay);

            // Runs after GTK has laid out the new grid, so that Upper reflects the new content.
            // The saved offset is clamped to the range 0 to Upper − PageSize: with 900 saved, an
            // Upper of 1000 and a PageSize of 400, it becomes 600. Returning false makes the
            // callback run once.
            GLib.Idle.Add (() =>
            {
                Gtk.Adjustment adjustment = rackScroll.Vadjustment;
                if (adjustment != null)
                    adjustment.Value = Math.Max (0d, Math.Min (previous, adjustment.Upper - adjustment.PageSize));

                return false;
            });
        }

        /// <summary>
        /// Shown in place of the grid when the rack has no rooms. Its button runs the room setup
        /// dialog through OnSetupRooms.
        /// </summary>
        private Gtk.Widget BuildEmptyState ()
        {
            Gtk.Box card = AppTheme.CreateCard (null);
            card.Append (AppTheme.CreateLabel (StringPool.GetString73 (), Translator.GetString (StringPool.GetString97 ()), 0f));
            card.Append (AppTheme.CreateLabel (StringPool.GetString48 (), Translator.GetString (StringPool.GetString98 ()), 0f));

            Gtk.Box buttons = new Gtk.Box (Gtk.Orientation.Horizontal, 8) { MarginTop = 8 };
            Gtk.Button btnSetup = AppTheme.CreateButton (Translator.GetString (StringPool.GetString99 ()), true, StringPool.GetString100 (), StringPool.GetString35 ());
            btnSetup.Clicked += OnSetupRooms;
            buttons.Append (btnSetup);
            card.Append (buttons);

            return card;
        }

        /// <summary>
        /// Row 0 holds the day headers in columns 1 to Days, and column 0 holds one room button per
        /// row. The cell for a room and day goes at column dayIndex + 1 and row roomIndex + 1.
        /// </summary>
        private Gtk.Widget BuildRack ()
        {
            Gtk.Grid grid = new Gtk.Grid { ColumnSpacing = 0, RowSpacing = 2, Hexpand = true };

            for (int dayIndex = 0; dayIndex < rack.Days; dayIndex++) {
                DateTime day = from.AddDays (dayIndex);
                string css = StringPool.GetString101 ();
                // The today style takes precedence over the weekend style, so a day that is both
                // today and a weekend day gets only the today class.
                if (day == DateTime.Today)
                    css += StringPool.GetString102 ();
                else if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                    css += StringPool.GetString103 ();

                Gtk.Label header = AppTheme.CreateLabel (css, StayLabels.FormatDayLabel (day), 0.5f);
                header.Wrap = false;
                header.SetSizeRequest (58, -1);
                grid.Attach (header, dayIndex + 1, 0, 1, 1);
            }

            for (int roomIndex = 0; roomIndex < rack.Rooms.Count; roomIndex++) {
                Resource room = rack.Rooms [roomIndex];

                Gtk.Button btnRoom = new Gtk.Button { Name = StringPool.GetString104 (), Hexpand = false, Halign = Gtk.Align.Fill };
                btnRoom.AddCssClass (StringPool.GetString50 ());
                btnRoom.SetSizeRequest (RoomColumnWidth, -1);

                Gtk.Box roomContent = new Gtk.Box (Gtk.Orientation.Horizontal, 8) { Valign = Gtk.Align.Center };
                // The leading marker and the kind text further down are both built from the room's
                // CleanState value, so they change whenever CycleCleanState advances it.
                roomContent.Append (RackStyles.CreateCellContainer (room.CleanState));

                Gtk.Box roomText = new Gtk.Box (Gtk.Orientation.Vertical, 0);
                Gtk.Label lblName = AppTheme.CreateLabel (StringPool.GetString105 (), room.Name, 0f);
                lblName.Wrap = false;
                lblName.Ellipsize = Pango.EllipsizeMode.End;
                lblName.MaxWidthChars = 18;
                roomText.Append (lblName);

                Gtk.Label lblInfo = AppTheme.CreateLabel (StringPool.GetString106 (),
                    string.Concat (string.Format (Translator.GetString (StringPool.GetString107 ()), room.Capacity), StringPool.GetString23 (), StayLabels.RoomKindText (room.CleanState)), 0f);
                lblInfo.Wrap = false;
                lblInfo.Ellipsize = Pango.EllipsizeMode.End;
                roomText.Append (lblInfo);

                roomContent.Append (roomText);
                btnRoom.Child = roomContent;
                btnRoom.TooltipText = Translator.GetString (StringPool.GetString108 ());
                // A left click advances the room's clean state. The right-click gesture below
                // opens a new block for this room starting today, and the panel reloads only when
                // the dialog returns a block.
                btnRoom.Clicked += (sender, e) => CycleCleanState (room);

                Gtk.GestureClick rightClick = new Gtk.GestureClick ();
                rightClick.Button = 3;
                rightClick.Pressed += (sender, e) => OnStayChanged (HotelDialogs.NewBlock (room, DateTime.Today) != null);
                btnRoom.AddController (rightClick);

                grid.Attach (btnRoom, 0, roomIndex + 1, 1, 1);

                for (int dayIndex = 0; dayIndex < rack.Days; dayIndex++) {
                    DateTime day = from.AddDays (dayIndex);
                    // When StayAt finds nothing, a checked-out stay that still occupies this night
                    // is used, so the nights of guests who have left stay visible.
                    StayInfo stay = rack.StayAt (room.Id, day) ??
                        rack.Stays.FirstOrDefault (s => s.Status == BookingStatus.CheckedOut && s.OccupiesNight (room.Id, day));

                    Gtk.Button cell = new Gtk.Button { Name = StringPool.GetString109 (), Hexpand = true };
                    cell.AddCssClass (StringPool.GetString110 ());

                    if (stay == null) {
                        cell.TooltipText = string.Concat (new [] { room.Name, StringPool.GetString23 (), StayLabels.FormatDate (day), StringPool.GetString23 (), Translator.GetString (StringPool.GetString76 ()) });
                        DateTime start = day;
                        // A click on an empty cell opens a new booking for this room starting on
                        // this cell's day.
                        cell.Clicked += (sender, e) => CreateBooking (room, start);
                    } else {
                        // An active block gets its own class, and any other stay gets a class
                        // based on its status.
                        cell.AddCssClass (stay.IsBlock && stay.IsActive ? StringPool.GetString111 () : StayLabels.StatusShortText (stay.Status));
                        // The guest name goes on the arrival cell, or on the first column for a
                        // stay that began before the window. A stay that arrived two days before
                        // `from` therefore shows its name in column 1.
                        bool showName = stay.ArrivalDay == day || dayIndex == 0;
                        if (stay.ArrivalDay == day)
                            cell.AddCssClass (StringPool.GetString112 ());

                        if (stay.Id == selectedId)
                            cell.AddCssClass (StringPool.GetString113 ());

                        if (showName) {
                            Gtk.Label lblGuest = new Gtk.Label (stay.GuestName) { Ellipsize = Pango.EllipsizeMode.End, Xalign = 0f, MaxWidthChars = 10 };
                            cell.Child = lblGuest;
                        }

                        cell.TooltipText = string.Concat (new [] { stay.GuestName, StringPool.GetString23 (), StayLabels.StaySummary (stay), StringPool.GetString23 (), StayLabels.StatusText (stay.Status) });
                        // Selecting a stay rebuilds the whole panel to move the highlight, but it
                        // does not raise Changed.
                        cell.Clicked += (sender, e) =>
                        {
                            selectedId = stay.Id;
                            Reload ();
                        };
                    }

                    grid.Attach (cell, dayIndex + 1, roomIndex + 1, 1, 1);
                }
            }

            return grid;
        }

        /// <summary>
        /// Cycles 1 → 2 → 3 → 1, and any other value goes to 1. If saving fails, the error is
        /// logged and the panel is not reloaded, so the button keeps showing the old state.
        /// </summary>
        private void CycleCleanState (Resource room)
        {
            int next = room.CleanState == 1 ? 2 : room.CleanState == 2 ? 3 : 1;
            try {
                HotelService.SetCleanState (room, (RoomCleanState) next);
                OnStayChanged (true);
            } catch (Exception ex) {
                ErrorHandling.LogException (ex, ErrorSeverity.Error);
            }
        }

        /// <summary>
        /// Clearing selectedId on null stops Reload from looking up a stay that no longer exists.
        /// </summary>
        private void ShowDetail (StayInfo stay)
        {
            AppTheme.ClearChildren (detail);
            if (stay == null) {
                selectedId = -1L;
                Gtk.Box card = AppTheme.CreateCard (null);
                card.Append (AppTheme.CreateLabel (StringPool.GetString48 (), Translator.GetString (StringPool.GetString114 ()), 0.5f));
                detail.Append (card);
                return;
            }

            detail.Append (BuildDetail (stay, OnStayChanged, true));
        }

        /// <summary>
        /// The method is static and receives its refresh callback as afterChange, which gets each
        /// action's boolean result. allowRoomChanges controls whether the room-change and date-edit
        /// buttons are offered. Blocks return early with a short card.
        /// </summary>
        public static Gtk.Box BuildDetail (StayInfo stay, Action<bool> afterChange, bool allowRoomChanges)
        {
            Booking booking = stay.Booking;
            Gtk.Box card = AppTheme.CreateCard (null);

            if (stay.IsBlock) {
                Gtk.Box blockHeader = new Gtk.Box (Gtk.Orientation.Horizontal, 8);
                Gtk.Label lblBlock = AppTheme.CreateLabel (StringPool.GetString73 (), StayLabels.Blocked, 0f);
                lblBlock.Hexpand = true;
                blockHeader.Append (lblBlock);
                // An active block shows the Blocked badge. An inactive one shows the booking's
                // status instead, with a different style class.
                blockHeader.Append (AppTheme.CreateBadge (stay.IsActive ? StayLabels.Blocked : StayLabels.StatusText (booking.Status),
                    stay.IsActive ? StringPool.GetString116 () : StringPool.GetString115 ()));
                card.Append (blockHeader);
                card.Append (AppTheme.CreateLabel (StringPool.GetString53 (), StayLabels.StaySummary (stay), 0f));
                if (!string.IsNullOrEmpty (booking.Note))
                    card.Append (AppTheme.CreateLabel (StringPool.GetString59 (), booking.Note, 0f));

                if (stay.IsActive) {
                    Gtk.Button btnRelease = AppTheme.CreateButton (Translator.GetString (StringPool.GetString117 ()), true, StringPool.GetString118 (), StringPool.GetString66 ());
                    btnRelease.Clicked += (sender, e) => afterChange (StayActions.ReleaseBlock (stay));
                    card.Append (btnRelease);
                }

                return card;
            }

            Gtk.Box header = new Gtk.Box (Gtk.Orientation.Horizontal, 8);
            Gtk.Label lblGuest = AppTheme.CreateLabel (StringPool.GetString73 (), stay.GuestName, 0f);
            lblGuest.Hexpand = true;
            header.Append (lblGuest);
            Gtk.Label badge = AppTheme.CreateBadge (StayLabels.StatusText (booking.Status), StayLabels.StatusCssClass (booking.Status));
            badge.Name = StringPool.GetString119 ();
            header.Append (badge);
            card.Append (header);

            card.Append (AppTheme.CreateLabel (StringPool.GetString59 (),
                booking.Code + (stay.Guest != null ? StringPool.GetString23 () + DateFormatter.FormatGuest (stay.Guest) : string.Empty), 0f));

            if (stay.Guest != null) {
                // Guest extras are loaded again each time the card is built. The agency line
                // appears only for a positive partner id and falls back to a fixed name when the
                // partner cache has no entry.
                HotelGuestInfo guestInfo = HotelGuests.Load (stay.Guest.Id);
                string guestLine = HotelGuests.Line (stay.Guest, guestInfo);
                if (guestLine.Length > 0)
                    card.Append (AppTheme.CreateLabel (StringPool.GetString59 (), guestLine, 0f));

                if (!string.IsNullOrEmpty (guestInfo.Preferences))
                    card.Append (AppTheme.CreateLabel (StringPool.GetString59 (), guestInfo.Preferences, 0f));

                if (guestInfo.AgencyPartnerId > 0L)
                    card.Append (AppTheme.CreateLabel (StringPool.GetString59 (), string.Format (Translator.GetString (StringPool.GetString120 ()),
                        Warehouse.Business.Entities.Partner.Cache.GetById (guestInfo.AgencyPartnerId)?.Name ?? StringPool.GetString121 ()), 0f));

                if (HotelGuests.HasBirthdayDuring (stay.Guest, stay.ArrivalDay, stay.DepartureDay))
                    card.Append (AppTheme.CreateBadge (Translator.GetString (StringPool.GetString122 ()), StringPool.GetString55 ()));
            }

            card.Append (AppTheme.CreateLabel (StringPool.GetString53 (), StayLabels.StaySummary (stay), 0f));

            // The companions line is added only when the joined names string is not empty.
            string companions = HotelCompanions.Names (HotelCompanions.Load (stay.Id));
            if (companions.Length > 0)
                card.Append (AppTheme.CreateLabel (StringPool.GetString59 (), string.Format (Translator.GetString (StringPool.GetString123 ()), companions), 0f));

            card.Append (AppTheme.CreateLabel (StringPool.GetString53 (),
                string.Format (Translator.GetString (StringPool.GetString107 ()), booking.Persons) + StringPool.GetString23 () +
                string.Format (Translator.GetString (StringPool.GetString124 ()), Warehouse.Business.Entities.Currency.ToString (stay.LodgingTotal, Warehouse.Business.Entities.PriceType.Unknown)), 0f));

            if (booking.AdvanceAmount > 0d)
                card.Append (AppTheme.CreateLabel (StringPool.GetString53 (),
                    string.Format (Translator.GetString (StringPool.GetString125 ()), Warehouse.Business.Entities.Currency.ToString (booking.AdvanceAmount, Warehouse.Business.Entities.PriceType.Unknown)), 0f));

            if (booking.SaleId.HasValue)
                card.Append (AppTheme.CreateLabel (StringPool.GetString59 (),
                    string.Format (Translator.GetString (StringPool.GetString126 ()), Warehouse.Business.Operations.Operation.GetFormattedOperationNumber (booking.SaleId.Value)), 0f));

            if (!string.IsNullOrEmpty (booking.Note))
                card.Append (AppTheme.CreateLabel (StringPool.GetString59 (), booking.Note, 0f));

            // Actions fill a two-column grid with equal-width columns, row by row. The lambda
            // advances the captured col and row, so after three buttons col is 1 and row is 1.
            Gtk.Grid actions = new Gtk.Grid { RowSpacing = 8, ColumnSpacing = 8, ColumnHomogeneous = true, MarginTop = 8 };
            int col = 0;
            int row = 0;
            Action<Gtk.Button> addAction = button =>
            {
                actions.Attach (button, col, row, 1, 1);
                col++;
                if (col == 2) {
                    col = 0;
                    row++;
                }
            };

            // A booking with no sale id is unbilled. Settling, charges, the folio, early
            // check-out, room and date changes, and billing after check-out are all offered only
            // while it is unbilled.
            bool unbilled = !booking.SaleId.HasValue;

            if (booking.Status == BookingStatus.Confirmed || booking.Status == BookingStatus.Tentative) {
                Gtk.Button btnCheckIn = AppTheme.CreateButton (Translator.GetString (StringPool.GetString127 ()), true, StringPool.GetString128 (), StringPool.GetString129 ());
                btnCheckIn.Clicked += (sender, e) => afterChange (StayActions.CheckIn (stay));
                addAction (btnCheckIn);
            }

            if (unbilled && stay.IsActive) {
                // For a checked-in stay the settle button uses a different label and is drawn as
                // the primary button.
                Gtk.Button btnSettle = AppTheme.CreateButton (booking.Status == BookingStatus.CheckedIn ?
                    Translator.GetString (StringPool.GetString131 ()) :
                    Translator.GetString (StringPool.GetString130 ()), booking.Status == BookingStatus.CheckedIn, StringPool.GetString132 (), StringPool.GetString133 ());
                btnSettle.Clicked += (sender, e) => afterChange (HotelDialogs.Settle (stay));
                addAction (btnSettle);

                Gtk.Button btnCharge = AppTheme.CreateButton (Translator.GetString (StringPool.GetString134 ()), false, StringPool.GetString135 (), StringPool.GetString136 ());
                btnCharge.Clicked += (sender, e) => afterChange (StayActions.AddCharge (stay));
                addAction (btnCharge);

                Gtk.Button btnFolio = AppTheme.CreateButton (Translator.GetString (StringPool.GetString137 ()), false, StringPool.GetString138 (), StringPool.GetString139 ());
                btnFolio.Clicked += (sender, e) => afterChange (StayActions.ShowFolio (stay));
                addAction (btnFolio);
            }

            if (unbilled && booking.Status == BookingStatus.CheckedIn) {
                // Offered only when at least one night has been used and at least one remains. For
                // a 4-night stay, 2 used nights show the button, while 0 or 4 do not.
                int nightsConsumed = HotelService.NightsConsumed (stay, DateTime.Today);
                if (nightsConsumed >= 1 && nightsConsumed < stay.Nights) {
                    Gtk.Button btnEarly = AppTheme.CreateButton (Translator.GetString (StringPool.GetString140 ()), false, StringPool.GetString141 (), StringPool.GetString142 ());
                    btnEarly.Clicked += (sender, e) => afterChange (StayActions.EarlyCheckOut (stay));
                    addAction (btnEarly);
                }
            }

            if (allowRoomChanges && unbilled && stay.IsActive) {
                Gtk.Button btnRoom = AppTheme.CreateButton (booking.Status == BookingStatus.CheckedIn ?
                    Translator.GetString (StringPool.GetString144 ()) :
                    Translator.GetString (StringPool.GetString143 ()), false, StringPool.GetString145 (), StringPool.GetString63 ());
                btnRoom.Clicked += (sender, e) => afterChange (StayActions.ChangeRoom (stay));
                addAction (btnRoom);

                Gtk.Button btnDates = AppTheme.CreateButton (Translator.GetString (StringPool.GetString146 ()), false, StringPool.GetString147 (), StringPool.GetString148 ());
                btnDates.Clicked += (sender, e) => afterChange (StayActions.EditDates (stay));
                addAction (btnDates);
            }

            if (stay.IsActive || booking.Status == BookingStatus.CheckedOut) {
                Gtk.Button btnPrint = AppTheme.CreateButton (Translator.GetString (StringPool.GetString149 ()), false, StringPool.GetString150 (), StringPool.GetString151 ());
                btnPrint.Clicked += (sender, e) => afterChange (StayActions.PrintStay (stay));
                addAction (btnPrint);
            }

            if (stay.Guest != null) {
                Gtk.Button btnGuest = AppTheme.CreateButton (Translator.GetString (StringPool.GetString152 ()), false, StringPool.GetString153 (), StringPool.GetString154 ());
                btnGuest.Clicked += (sender, e) => afterChange (HotelDialogs.EditGuest (stay.Guest));
                addAction (btnGuest);
            }

            if (stay.IsActive && stay.Guest != null && Validator.IsValidEmail (stay.Guest.Email)) {
                Gtk.Button btnEmail = AppTheme.CreateButton (Translator.GetString (StringPool.GetString155 ()), false, StringPool.GetString156 (), StringPool.GetString133 ());
                // Sending the email does not go through afterChange, so the card and the rack are
                // not refreshed afterward.
                btnEmail.Clicked += (sender, e) => StayActions.SendConfirmationEmail (stay, true);
                addAction (btnEmail);
            }

            if (booking.Status == BookingStatus.Tentative) {
                Gtk.Button btnConfirm = AppTheme.CreateButton (Translator.GetString (StringPool.GetString157 ()), false, StringPool.GetString158 (), StringPool.GetString66 ());
                btnConfirm.Clicked += (sender, e) => afterChange (StayActions.Confirm (stay));
                addAction (btnConfirm);
            }

            if (booking.Status == BookingStatus.Confirmed) {
                Gtk.Button btnNoShow = AppTheme.CreateButton (Translator.GetString (StringPool.GetString159 ()), false, StringPool.GetString160 (), StringPool.GetString78 ());
                btnNoShow.Clicked += (sender, e) => afterChange (StayActions.SetStatus (stay, BookingStatus.NoShow));
                addAction (btnNoShow);
            }

            if (booking.IsEditable) {
                Gtk.Button btnCancel = AppTheme.CreateButton (Translator.GetString (StringPool.GetString161 ()), false, StringPool.GetString162 (), StringPool.GetString163 ());
                btnCancel.Clicked += (sender, e) => afterChange (StayActions.SetStatus (stay, BookingStatus.Cancelled));
                addAction (btnCancel);
            }

            // A checked-out stay that has not been billed gets a bill button that opens the same
            // Settle dialog.
            if (unbilled && booking.Status == BookingStatus.CheckedOut) {
                Gtk.Button btnBill = AppTheme.CreateButton (Translator.GetString (StringPool.GetString130 ()), false, StringPool.GetString164 (), StringPool.GetString133 ());
                btnBill.Clicked += (sender, e) => afterChange (HotelDialogs.Settle (stay));
                addAction (btnBill);
            }

            // The action grid is added only when at least one button was placed in it.
            if (row > 0 || col > 0)
                card.Append (actions);

            return card;
        }

        /// <summary>
        /// The room may be null, as when called from the toolbar. If the dialog returns nothing,
        /// the panel reloads without raising Changed. Otherwise the new booking is selected, the
        /// window jumps to its start date when that date lies outside the shown range, and
        /// OnStayChanged reloads and raises Changed.
        /// </summary>
        private void CreateBooking (Resource room, DateTime day)
        {
            Booking booking = HotelDialogs.NewBooking (room, day);
            if (booking == null) {
                Reload ();
                return;
            }

            selectedId = booking.Id;
            if (booking.StartDate.Date < from || booking.StartDate.Date >= from.AddDays (Days))
                from = booking.StartDate.Date;

            OnStayChanged (true);
        }

        private void OnPreviousWeek (object sender, EventArgs e)
        {
            // The previous and next buttons move the window by 7 days, whatever value Days has.
            ShowFrom (from.AddDays (-7d));
        }

        private void OnPickDate (object sender, EventArgs e)
        {
            DateTime? picked = HotelDialogs.PickDate (Translator.GetString (StringPool.GetString165 ()), from);
            if (picked.HasValue)
                ShowFrom (picked.Value);
        }

        private void OnNextWeek (object sender, EventArgs e)
        {
            ShowFrom (from.AddDays (7d));
        }

        private void OnToday (object sender, EventArgs e)
        {
            ShowFrom (DateTime.Today);
        }

        private void OnNewBooking (object sender, EventArgs e)
        {
            // No room is passed, so the booking dialog receives a null room with today's date.
            CreateBooking (null, DateTime.Today);
        }

        private void OnSetupRooms (object sender, EventArgs e)
        {
            // SetupRooms returns a count, and only a positive count counts as a change that
            // reloads the panel and raises Changed.
            OnStayChanged (HotelDialogs.SetupRooms () > 0);
        }
    }
}
