using System;
using System.Collections.Generic;
using Gdk;
using Warehouse.Business.Entities;
using Warehouse.Component;

namespace Kiosk
{
	// One product's picture for the kiosk screens - its primary one, scaled to a target size,
	// shared across the screens and screen rebuilds, so that re-rendering never decodes or
	// re-scales a picture again. Falls back to the name's initial when the product has no picture.
	public static class ItemImages
	{
		// (item, size) -> decoded Pixbuf or null if the item has none; purged only by ClearCache.
		private static readonly Dictionary<(long ItemId, int Size), Pixbuf> cache = new Dictionary<(long, int), Pixbuf>();

		// Forget the decoded pictures.
		public static void ClearCache()
		{
			lock (cache)
				cache.Clear();
		}

		// The item's primary picture fitted into the given size, aspect ratio intact - memoised
		// for the process; null when the item carries no picture.
		public static Pixbuf GetItemImage(Item item, int size)
		{
			// A missing item or a size of zero or less returns null without touching the cache.
			if (item == null || size <= 0)
				return null;

			var key = (item.Id, size);

			// The lock is released while decoding, so two callers can decode the same key at once.
			// The last write wins, and both results are equivalent.
			lock (cache)
				if (cache.TryGetValue(key, out var found))
					return found;

			Pixbuf image = null;

			try
			{
				var picture = ItemImage.Get(item.Id, 1, true);

				if (picture?.Data == null || picture.Data.Length == 0)
					picture = App.ItemImages.ItemsGridView.FindItemImage(item.Id);

				if (picture?.Data != null && picture.Data.Length > 0)
					using (var decoded = new Pixbuf(picture.Data, picture.Width, picture.Height))
						image = Fit(decoded, size);
			}
			catch
			{
				// A decode failure is cached as null like a missing picture, so it is never
				// retried until ClearCache.
				image = null;
			}

			lock (cache)
				cache[key] = image;

			return image;
		}

		// Scales the picture to fit the size square keeping its aspect.
		private static Pixbuf Fit(Pixbuf source, int size)
		{
			double ratio = Math.Min((double)size / source.Width, (double)size / source.Height);
			// Clamping to 1 keeps extreme aspect ratios from scaling to zero pixels. For example,
			// 2000x10 fitted to 100 gives 100x0, which becomes 100x1.
			int width = Math.Max(1, (int)(source.Width * ratio));
			int height = Math.Max(1, (int)(source.Height * ratio));

			return source.ScaleSimple(width, height, InterpType.Bilinear);
		}

		// The picture as a centered size x size widget, or the name's initial when there is none.
		public static Gtk.Widget CreateItemImageWidget(Item item, int size, string glyphClass = "ks-glyph")
		{
			var image = GetItemImage(item, size);
			Gtk.Widget widget;

			if (image == null)
				widget = KioskStyles.CreateLabel(glyphClass, GetInitial(item?.Name), 0.5f);
			else
				widget = ComponentHelper.ImageFromPixbuf(image);

			widget.Halign = Gtk.Align.Center;
			widget.Valign = Gtk.Align.Center;
			widget.SetSizeRequest(size, size);
			return widget;
		}

		// The picture decoded at 512 or more and shrunk to its slot, or the name's initial when there is none.
		public static Gtk.Widget CreateItemPicture(Item item, int height, string glyphClass = "ks-glyph")
		{
			// The picture is decoded at 512 or more so the Picture can scale it down sharply.
			// Sizes below 512 all share the 512 cache entry.
			var image = GetItemImage(item, Math.Max(height, 512));

			if (image == null)
			{
				var glyph = KioskStyles.CreateLabel(glyphClass, GetInitial(item?.Name), 0.5f);
				glyph.Hexpand = glyph.Vexpand = true;
				glyph.SetSizeRequest(-1, height);
				return glyph;
			}

			var picture = new Gtk.Picture
			{
				Pixbuf = image,
				ContentFit = Gtk.ContentFit.Contain,
				CanShrink = true,
				Hexpand = true,
				Vexpand = true,
				Halign = Gtk.Align.Fill,
				Valign = Gtk.Align.Fill
			};
			picture.SetSizeRequest(-1, height);
			return picture;
		}

		// The name's first letter, upper-cased; empty for no name.
		public static string GetInitial(string name)
		{
			name = (name ?? string.Empty).Trim();
			if (name.Length <= 0)
				return string.Empty;

			return name.Substring(0, 1).ToUpperInvariant();
		}
	}
}
