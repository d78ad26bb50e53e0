/*
 * Builds each grid cell as an ItemTile sized by the shared ScreenLayout, and re-raises the tile's
 * tap and plus-tap as ItemTapped and ItemPlusTapped.
 */
using System;
using Warehouse.Business.Entities;

namespace Kiosk
{
    public class ItemGrid : App.ItemImages.ItemsGridView
    {
        private readonly ScreenLayout layout;

        public ItemGrid(ScreenLayout i) : base((uint)i.Columns, (uint)i.Rows)
        {
            layout = i;
        }

        public event EventHandler ItemTapped;
        public event EventHandler ItemPlusTapped;

        public override Gtk.Widget CreateItemWidget(Item i)
        {
            var view = new ItemTile(i, layout);
            // The sender passed on is the Item itself, not the tile, so handlers read the product
            // straight from sender.
            view.Tapped += (_, __) => ItemTapped?.Invoke(i, EventArgs.Empty);
            view.PlusTapped += (_, __) => ItemPlusTapped?.Invoke(i, EventArgs.Empty);
            return view;
        }
    }
}
