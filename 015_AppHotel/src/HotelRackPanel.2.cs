using Warehouse.Component;

namespace App.Hotel
{
    public sealed partial class HotelRackPanel
    {
        // The date button's content: the calendar icon before the days shown.
        private static Gtk.Widget CreateIconLabel (string icon, string text)
        {
            Gtk.Box content = new Gtk.Box (Gtk.Orientation.Horizontal, 6) { Halign = Gtk.Align.Center };
            content.Append (TablerIcons.Image (icon, AppTheme.Ink, 18));
            content.Append (new Gtk.Label (text));
            return content;
        }
    }
}
