/*
 * Lays a product tile out as a vertical box: first a frameless button holding the picture and
 * name, then a row with the price and a plus button. Both buttons' Clicked events are re-raised
 * with the tile as sender, and handlers get the product from Item. Every margin and size except
 * the fixed gaps comes from ScreenLayout.Scaled.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Kiosk
{
    // The menu tile: the product's picture, name and price. Tapping the tile raises Tapped,
    // the corner plus raises PlusTapped.
    public class ItemTile : Gtk.Box
    {
        private readonly Gtk.Button body;

        /// <summary>
        /// This constructor wraps an existing native widget, and it leaves Item and body unset.
        /// </summary>
        protected ItemTile(IntPtr i) : base(i) { }

        public ItemTile(Item i, ScreenLayout j) : base(Gtk.Orientation.Vertical, 0)
        {
            Item = i;
            this.AddCssClass("ks-tile");

			// The chained assignment zeroes the top and bottom margins, and the resulting 0 is
			// then used for start and end.
			int zero = MarginTop = MarginBottom = 0;
			MarginStart = MarginEnd = zero;

			// the whole tile's tappable
			body = new Gtk.Button { Name = "body", Vexpand = true, HasFrame = false };
			body.AddCssClass("ks-photo");

			var content = new Gtk.Box(Gtk.Orientation.Vertical, 4);

			// The picture slot is Scaled(90) tall. If the product has no picture, the name's
			// initial is shown in its place.
			var image = ItemImages.CreateItemPicture(i, j.Scaled(90), "ks-glyph");

            int size = j.Scaled(12);
            image.MarginEnd = image.MarginStart = image.MarginTop = size;

			content.Append(image);

			var name = KioskStyles.CreateLabel("ks-tile-name", i.Name, 0f);
			int margin = j.Scaled(12);
			name.MarginEnd = name.MarginStart = margin;
			name.Wrap = true;
			name.LineWrapMode = Pango.WrapMode.WordChar;
			name.Lines = 2;
			// Two wrapped lines at most, with an ellipsis on the overflow. Vexpand with Valign End
			// keeps the name at the bottom of the body.
			name.Ellipsize = Pango.EllipsizeMode.End;
			name.Valign = Gtk.Align.End;
			name.Vexpand = true;
			content.Append(name);

			body.Child = content;
			body.Clicked += OnTapped;
			Append(body);

			var info = new Gtk.Box(Gtk.Orientation.Horizontal, 8);
			info.MarginEnd = info.MarginStart = margin;
			info.MarginBottom = j.Scaled(10);
			info.MarginTop = 2;

            var price = KioskStyles.CreateLabel("ks-tile-price", Currency.ToString(i.RetailPrice), 0);
			price.Hexpand = true;
			price.Ellipsize = Pango.EllipsizeMode.End;
			info.Append(price);

            // The plus button sits outside body, so tapping it raises only PlusTapped, never
            // Tapped.
            var configure = KioskStyles.CreateNamedButton("+", "ks-plus", "plusIcon");
            configure.TooltipText = Translator.GetString("Customize");
			configure.Clicked += OnPlus;
            info.Append(configure);

			Append(info);
		}

        public Item Item { get; }

		public event EventHandler Tapped;
		public event EventHandler PlusTapped;

		// the whole tile stages the product on the cart
		private void OnTapped(object _, EventArgs __)
		{
			Tapped?.Invoke(this ,EventArgs.Empty);
		}

		// the corner + asks for the product's customization
		private void OnPlus(object _, EventArgs __)
		{
			PlusTapped?.Invoke(this, EventArgs.Empty);
		}
	}
}
