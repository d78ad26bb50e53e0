/*
 * Fills the hotel board with one row per room, showing either a free room's clean state or the
 * in-house guest and what the stay has run up. Beside the rooms it lists the prices of the items
 * pinned in the channel settings. Reload simply redraws everything from HotelService and
 * ChannelConfig.
 */
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;

namespace App.Hotel
{
    public sealed partial class HotelBoardPanel
    {
        public void Reload ()
        {
            Render ();
        }

        // The rooms with their guest in house and what the stay has run up; beside them the pinned
        // items' rates, what the desk charges most.
        private void Render ()
        {
            List<Resource> all = HotelService.GetRooms ();
            List<StayInfo> inHouse = HotelService.InHouse ();
            // Both boxes are emptied first, so each call replaces the board instead of adding to
            // it.
            AppTheme.ClearChildren (rooms);
            AppTheme.ClearChildren (rates);
            lblCount.Text = string.Format (Translator.GetString ("{0} rooms, {1} in house"), all.Count, inHouse.Count);
            foreach (Resource room in all) {
                // A stay can hold several rooms, so a room matches when any of the stay's rooms
                // has its Id; the first such stay is shown.
                StayInfo stay = inHouse.FirstOrDefault (s => s.Rooms.Any (r => r.Id == room.Id));
                Gtk.Box row = new Gtk.Box (Gtk.Orientation.Horizontal, 8);
                row.AddCssClass ("gy-row");
                Gtk.Box text = new Gtk.Box (Gtk.Orientation.Vertical, 2) { Hexpand = true };
                text.Append (AppTheme.CreateLabel ("gy-title", room.Name));
                text.Append (AppTheme.CreateLabel ("gy-sub", stay == null ? StayLabels.RoomKindText (room.CleanState) : stay.GuestName + " · " + StayLabels.StaySummary (stay)));
                row.Append (text);
                if (stay != null) {
                    // The running total is the lodging plus each charge's price times quantity:
                    // lodging of 200 with charges of 2 × 5 and 1 × 10 shows 220.
                    Gtk.Label total = AppTheme.CreateLabel ("ht-row-total", Currency.ToString (stay.LodgingTotal + stay.Charges.Sum (c => c.Price * c.Qty), PriceType.Unknown), 1f);
                    total.Wrap = false;
                    row.Append (total);
                }
                rooms.Append (row);
            }
            // With no channel config there are no pinned items, and ids whose item is no longer
            // found are skipped.
            List<long> pinned = ChannelConfig.Instance?.GetBoardItemIdList () ?? new List<long> ();
            foreach (Item item in pinned.Select (id => Item.GetById (id)).Where (i => i != null)) {
                Gtk.Box row = new Gtk.Box (Gtk.Orientation.Horizontal, 8);
                row.AddCssClass ("gy-row");
                Gtk.Label name = AppTheme.CreateLabel ("gy-text", item.Name);
                name.Hexpand = true;
                row.Append (name);
                Gtk.Label price = AppTheme.CreateLabel ("ht-total", Currency.ToString (item.PriceOut, PriceType.Unknown), 1f);
                price.Wrap = false;
                row.Append (price);
                rates.Append (row);
            }
        }
    }
}
