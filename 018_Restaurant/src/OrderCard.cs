/*
 * Builds an AxisGroup whose header summarises one restaurant order and whose child box holds
 * OrderDetailRow widgets. The order comes from CustomData; Refresh reads it to fill the title,
 * elapsed time, waiter or customer with waiter, total, and a row of pills counting line states and
 * guest-desk requests, then toggles the card's state classes and re-captions the rows into
 * courses. QueueRefresh folds repeated requests into a single Refresh on the GLib idle loop. The
 * rows rebuild their own content separately, so Refresh touches only the header, the classes and
 * the captions.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.AxisWidgets;
using Localization;
using Gtk;
using Pango;
using GLib;
using System;
using System.Linq;

namespace Restaurant
{
    /// <summary>One order card: a header with title, age, waiter, total and status pills over the order's line rows.</summary>
    public class OrderCard : AxisGroup
    {
        /// <summary>
        /// Used when the native object already exists; it builds no header, so the label fields
        /// stay null.
        /// </summary>
        public OrderCard (IntPtr handle) : base (handle) { }

        public OrderCard () : base ()
        {
            // The style classes added below only take effect once the stylesheet is registered;
            // after the first card this call returns at once.
            CardStyles.EnsureStylesheet ();
            AddCssClass (StringTable.GetString1 ());
            var content = new Box (Orientation.Vertical, 4);
            content.AddCssClass (StringTable.GetString2 ());
            var top = new Box (Orientation.Horizontal, 8);
            title = CardStyles.CreateLabel (StringTable.GetString3 (), null, 0);
            title.Hexpand = true;
            title.Ellipsize = EllipsizeMode.End;
            age = CardStyles.CreateLabel (StringTable.GetString4 (), StringTable.GetString5 (), 1);
            top.Append (title);
            top.Append (age);
            var bottom = new Box (Orientation.Horizontal, 8);
            who = CardStyles.CreateLabel (StringTable.GetString4 (), StringTable.GetString5 (), 0);
            who.Hexpand = true;
            who.Ellipsize = EllipsizeMode.End;
            total = CardStyles.CreateLabel (StringTable.GetString6 (), null, 1);
            bottom.Append (who);
            bottom.Append (total);
            // Pills start hidden and NoShowAll keeps a parent's show-all from revealing the empty
            // box; Refresh shows it only when at least one pill was added.
            pills = new Box (Orientation.Horizontal, 6) { Visible = false, NoShowAll = true };
            content.Append (top);
            content.Append (bottom);
            content.Append (pills);
            // The wrapper reports a wide natural width, so the header stretches across the card
            // instead of shrinking to its texts.
            var box = new MinWidthEventBox ();
            box.Add (content);
            HeaderWidget = box;
        }

        #region Properties

        /// <summary>
        /// When set, takes precedence over the group's Label as the card title; Refresh falls back
        /// to Label and then to an empty string.
        /// </summary>
        public string Title { get; set; }

        /// <summary>The order this card shows, stored as CustomData.</summary>
        public RestaurantOrder Order { get { return CustomData as RestaurantOrder; } }

        #endregion

        /// <summary>Coalesces refresh requests into one idle refresh.</summary>
        public void QueueRefresh ()
        {
            // A request made while one is pending is dropped, so a burst of calls yields one
            // Refresh; RenderQueued clears the flag before rendering, so a request made during
            // that Refresh queues another.
            if (refreshQueued)
                return;
            refreshQueued = true;
            Idle.Add (RenderQueued);
        }

        /// <summary>Texts and pills only — the child rows refresh themselves.</summary>
        public void Refresh ()
        {
            var order = Order;
            // The title is set before the null check, so a card without an order still shows it;
            // everything after needs the order.
            title.Text = Title ?? Label ?? string.Empty;
            if (order == null)
                return;
            age.Text = FormatPassedTime (order.TimeStamp);
            var server = order.UserName ?? string.Empty;
            var defaultPartner = RestaurantSession.RestaurantDefaultPartner;
            // The partner counts as a customer when no default partner is configured or the
            // order's partner id differs from it; only then, and only with a non-empty name, is
            // the name shown before the waiter with the table's separator. Example: default id 1
            // and order partner id 7 give name, separator, waiter; partner id 1 gives the waiter
            // alone.
            var customer = defaultPartner == null || order.PartnerId != defaultPartner.Id;
            who.Text = customer && !string.IsNullOrEmpty (order.PartnerName) ?
                order.PartnerName + StringTable.GetString7 () + server : server;
            total.Text = Currency.ToString (order.TotalPlusVAT, RestaurantSession.AppConfig.CurrencyPrecision);
            // The first count takes stored, unchanged lines with a non-zero quantity whose lot has
            // the ready mark; the second the same lines without the mark; the third all unstored
            // lines with a non-zero quantity plus stored lines with unsaved changes. Example: a
            // stored marked line, a stored unmarked line and one new line of 1 give 1, 1 and 1.
            var unsent = order.Details.ToList ().Count (detail =>
                OrderDetailRow.IsSent (detail) && !detail.IsDirty && OrderDetailRow.IsReadyLot (detail) && !Warehouse.Data.Number.IsZero (detail.Quantity));
            var ready = order.Details.ToList ().Count (detail =>
                OrderDetailRow.IsSent (detail) && !detail.IsDirty && !OrderDetailRow.IsReadyLot (detail) && !Warehouse.Data.Number.IsZero (detail.Quantity));
            var fired = order.Details.ToList ().Count (detail =>
                !OrderDetailRow.IsSent (detail) ? !Warehouse.Data.Number.IsZero (detail.Quantity) : detail.IsDirty);
            // Pills are rebuilt from scratch each time, so a count that falls to zero leaves no
            // stale pill.
            while (pills.FirstChild != null)
                pills.Remove (pills.FirstChild);
            // A count of one uses its own translated text; larger counts fill the number into a
            // translated format.
            if (unsent > 0)
                pills.Append (CardStyles.CreateStyledLabel (unsent == 1 ?
                    Translator.GetString (StringTable.GetString9 ()) : string.Format (Translator.GetString (StringTable.GetString8 ()), unsent), StringTable.GetString10 ()));
            if (ready > 0)
                pills.Append (CardStyles.CreateStyledLabel (ready == 1 ?
                    Translator.GetString (StringTable.GetString12 ()) : string.Format (Translator.GetString (StringTable.GetString11 ()), ready), null));
            if (fired > 0)
                pills.Append (CardStyles.CreateStyledLabel (string.Format (Translator.GetString (StringTable.GetString13 ()), fired), StringTable.GetString14 ()));
            // Guest pills appear only while a guest desk exists and is active; its counts are per
            // location, so every card for the same location shows the same requests.
            var guestDesk = AppState.WbpRestaurant?.GuestDesk;
            if (guestDesk != null && guestDesk.Active) {
                if (guestDesk.CountWaiterCalls (order.LocationId) > 0)
                    pills.Append (CardStyles.CreateStyledLabel (Translator.GetString (StringTable.GetString15 ()), StringTable.GetString14 ()));
                if (guestDesk.CountBillRequests (order.LocationId) > 0)
                    pills.Append (CardStyles.CreateStyledLabel (Translator.GetString (StringTable.GetString16 ()), StringTable.GetString14 ()));
                var sessions = guestDesk.CountOrderRequests (order.LocationId);
                if (sessions > 0)
                    pills.Append (CardStyles.CreateStyledLabel (sessions == 1 ?
                        Translator.GetString (StringTable.GetString18 ()) : string.Format (Translator.GetString (StringTable.GetString17 ()), sessions), StringTable.GetString19 ()));
            }
            // Hides the row when every count came out zero.
            pills.Visible = pills.FirstChild != null;
            Highlight (StringTable.GetString20 (), unsent > 0);
            // Marks orders owned by another user; with nobody logged in the class is removed.
            Highlight (StringTable.GetString21 (), BusinessDomain.LoggedUser != null && order.UserId != BusinessDomain.LoggedUser.Id);
            // Captions follow the rows' current details, so they are recomputed after every header
            // update.
            ArrangeRows ();
        }

        #region Private fields

        Label title;
        Label age;
        Label who;
        Label total;
        Box pills;
        /// <summary>
        /// True from QueueRefresh adding the idle callback until that callback runs.
        /// </summary>
        bool refreshQueued;

        #endregion

        #region Private methods

        /// <summary>Puts a course caption over each new course of sent lines and
        /// a caption over the first unsent line when sent lines exist.</summary>
        void ArrangeRows ()
        {
            // Only a Box child is arranged; any other child leaves the captions as they are.
            var list = Child as Box;
            if (list == null)
                return;
            list.AddCssClass (StringTable.GetString22 ());
            var lines = list.ChildWidgets ().OfType<OrderDetailRow> ().ToList ();
            var hasSent = lines.Any (line => OrderDetailRow.IsSent (line.Detail));
            DateTime? courseStart = null;
            int group = 0;
            var seen = false;
            // Rows are taken in widget order, not sorted by time, so courses follow the order the
            // rows were appended.
            foreach (var line in lines) {
                var detail = line.Detail;
                if (OrderDetailRow.IsSent (detail)) {
                    var stamp = detail.TimeStamp;
                    // A sent line opens a new course when its stamp lies more than
                    // KdsBoard.CourseTolerance from the current course's first stamp, in either
                    // direction. Example: with a five-minute tolerance, stamps 12:00, 12:03 and
                    // 12:09 give course 1 for the first two and course 2 from the third, since
                    // 12:09 is nine minutes from 12:00.
                    if (!courseStart.HasValue || (stamp - courseStart.Value).Duration () > KdsBoard.CourseTolerance) {
                        group++;
                        courseStart = stamp;
                        // The numbered course text is upper-cased with the invariant culture, and
                        // an unset stamp gets no right-hand text.
                        line.SetCaption (string.Format (Translator.GetString (StringTable.GetString23 ()), group).ToUpperInvariant (),
                            stamp > DateTime.MinValue ? stamp.ToString (StringTable.GetString24 ()) : null);
                    } else {
                        // Rows keep their caption across refreshes, so a row that no longer opens
                        // a course must be cleared explicitly.
                        line.SetCaption (null, null);
                    }
                } else if (!seen && hasSent) {
                    // Only the first unsent line gets a caption, and only when some line was sent,
                    // so an order with nothing sent shows no captions at all.
                    seen = true;
                    line.SetCaption (Translator.GetString (StringTable.GetString25 ()).ToUpperInvariant (), null);
                } else {
                    line.SetCaption (null, null);
                }
            }
        }

        /// <summary>Time since the stamp, in minutes, hours or days.</summary>
        static string FormatPassedTime (DateTime stamp)
        {
            // An unset stamp shows no age.
            if (stamp <= DateTime.MinValue)
                return string.Empty;
            // A stamp ahead of BusinessDomain.Now clamps to zero; the cast truncates, so 59.9
            // minutes counts as 59.
            var minutes = Math.Max (0, (int)(BusinessDomain.Now - stamp).TotalMinutes);
            if (minutes < 60)
                return string.Format (Translator.GetString (StringTable.GetString26 ()), minutes);
            // Example: 135 minutes gives 2 and 15 for the hour format; 3000 minutes gives 2 days
            // and 2 hours, since 3000 / 1440 is 2 and 3000 / 60 is 50, which mod 24 is 2.
            if (minutes < 1440)
                return string.Format (StringTable.GetString27 (), minutes / 60, minutes % 60);
            return string.Format (StringTable.GetString28 (), minutes / 1440, minutes / 60 % 24);
        }

        /// <summary>
        /// Acts on the card itself, keeping each class in step with the state on every refresh.
        /// </summary>
        void Highlight (string cssClass, bool enabled)
        {
            if (enabled)
                AddCssClass (cssClass);
            else
                RemoveCssClass (cssClass);
        }

        bool RenderQueued ()
        {
            refreshQueued = false;
            Refresh ();
            // Returning false removes the callback from the idle loop, so it runs once per queued
            // request.
            return false;
        }

        #endregion

        /// <summary>The header box asks for the full card width: its natural width is at least 4096 pixels.</summary>
        sealed class MinWidthEventBox : EventBox
        {
            public MinWidthEventBox (IntPtr handle) : base (handle) { }

            public MinWidthEventBox () : base () { }

            /// <summary>
            /// Only the horizontal natural size is raised; the minimum stays as measured, so the
            /// card can still narrow when space is short, and height is untouched.
            /// </summary>
            protected override void OnMeasure (Orientation orientation, int forSize,
                out int minimum, out int natural, out int minimumBaseline, out int naturalBaseline)
            {
                base.OnMeasure (orientation, forSize, out minimum, out natural, out minimumBaseline, out naturalBaseline);
                if (orientation == Orientation.Horizontal)
                    natural = Math.Max (natural, 4096);
            }
        }
    }
}
