/*
 * Builds a hotel board panel: a toolbar of five action buttons above a body split into a wide
 * scrolling rooms column and a fixed-width scrolling rates column. Each button opens a modal flow
 * from HotelDialogs or ChannelDialogs and passes a success flag to Done. Done then re-renders the
 * panel and raises Changed, but only when that flow reports that something happened. The
 * constructor calls Render last, after the rooms, rates and lblCount fields have been assigned.
 */
using System;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;

namespace App.Hotel
{
    public sealed partial class HotelBoardPanel : Gtk.Box
    {
        /// <summary>
        /// Valign Start keeps rows packed at the top of the scroll area instead of spreading them
        /// over the available height.
        /// </summary>
        private readonly Gtk.Box rooms;
        private readonly Gtk.Box rates;
        private readonly Gtk.Label lblCount;

        /// <summary>
        /// Raised after Render whenever a toolbar action reports a change, so listeners see the
        /// panel already refreshed.
        /// </summary>
        public event EventHandler Changed;

        public HotelBoardPanel() : base(Gtk.Orientation.Vertical, 12)
        {
            MarginStart = MarginEnd = MarginTop = MarginBottom = 16;

            var toolbar = new Gtk.Box(Gtk.Orientation.Horizontal, 8);
            // The count label gets Hexpand, so it takes all spare width and pushes the buttons to
            // the right end of the toolbar.
            lblCount = AppTheme.Label(Resources.StringPool.GetString48(), "", 0);
            lblCount.Hexpand = true;
            lblCount.Valign = Gtk.Align.Center;
            toolbar.Append(lblCount);

            var btnAdd = AppTheme.Button(Translator.GetString("Book"), true, Resources.StringPool.GetString190(), Resources.StringPool.GetString35());
            btnAdd.Hexpand = false;
            btnAdd.Clicked += OnBookClicked;
            toolbar.Append(btnAdd);
            var btnArrivals = AppTheme.Button(Translator.GetString("Check in/out"), false, Resources.StringPool.GetString191(), Resources.StringPool.GetString35());
            btnArrivals.Hexpand = false;
            btnArrivals.Clicked += OnCheckInOutClicked;
            toolbar.Append(btnArrivals);
            var btnStay = AppTheme.Button(Translator.GetString("Cancel stays"), false, Resources.StringPool.GetString193(), Resources.StringPool.GetString63());
            btnStay.Hexpand = false;
            btnStay.Clicked += OnCancelStaysClicked;
            toolbar.Append(btnStay);

            var btnBill = AppTheme.Button(Translator.GetString("Charge to room"), false, Resources.StringPool.GetString194(), Resources.StringPool.GetString79());
            btnBill.Hexpand = false;
            btnBill.Clicked += OnChargeClicked;
            toolbar.Append(btnBill);
            var btnClean = AppTheme.Button(Translator.GetString("Remove charge"), false, Resources.StringPool.GetString196(), Resources.StringPool.GetString142());
            btnClean.Hexpand = false;
            btnClean.Clicked += OnRemoveChargeClicked;
            toolbar.Append(btnClean);
            Append(toolbar);

            // Vexpand lets the body take all height left under the toolbar.
            var body = new Gtk.Box(Gtk.Orientation.Horizontal, 12) { Vexpand = true };
            rooms = new Gtk.Box(Gtk.Orientation.Vertical, 6) { Valign = Gtk.Align.Start };
            var roomsScroll = AxisLayout.VerticalScroll(rooms, false);
            roomsScroll.Hexpand = true;
            roomsScroll.Vexpand = true;
            AxisLayout.Transparent(roomsScroll);
            body.Append(roomsScroll);

            rates = new Gtk.Box(Gtk.Orientation.Vertical, 6) { Valign = Gtk.Align.Start };
            var ratesScroll = AxisLayout.VerticalScroll(rates, false);
            // A width of 360 with height -1 fixes the rates column width and leaves its height
            // natural; Hexpand false below keeps it from growing, so extra width goes to the rooms
            // column.
            ratesScroll.SetSizeRequest(360, -1);
            ratesScroll.Hexpand = false;
            ratesScroll.Vexpand = true;
            AxisLayout.Transparent(ratesScroll);
            body.Append(ratesScroll);
            Append(body);

            // Runs once at construction to fill the panel before any button is used.
            Render();
        }

        /// <summary>
        /// A false result does nothing, so cancelling a dialog neither re-renders nor notifies
        /// listeners.
        /// </summary>
        private void Done(bool opened) { if (opened) { Render(); Changed?.Invoke(this, EventArgs.Empty); } }
        /// <summary>
        /// Each handler turns its dialog result into a flag: non-null for Book and RemoveCharge, a
        /// positive count for CheckInOut (a return of 0 is treated as no change), and the bool as
        /// given for CancelStays and ChargeToRoom.
        /// </summary>
        private void OnBookClicked(object s, EventArgs e) { Done(HotelDialogs.Book() != null); }
        private void OnCheckInOutClicked(object s, EventArgs e) { Done(HotelDialogs.CheckInOut() > 0); }
        private void OnCancelStaysClicked(object s, EventArgs e) { Done(HotelDialogs.CancelStays()); }
        private void OnChargeClicked(object s, EventArgs e) { Done(ChannelDialogs.ChargeToRoom()); }
        private void OnRemoveChargeClicked(object s, EventArgs e) { Done(HotelDialogs.RemoveCharge() != null); }
    }
}
