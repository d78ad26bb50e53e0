using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Component
{
	/// <summary>Pictures between Cairo, GDK and the item and partner images (026's image pages).</summary>
	public static class CairoExtensions
	{
		/// <summary>The picture in the bytes (a PNG or JPEG), as an image.</summary>
		public static Image LoadGtkImage (byte [] data)
		{
			return new Image (new Gdk.Pixbuf (data));
		}

		/// <summary>The surface's picture as a pixbuf (Cairo's premultiplied BGRA turned into RGBA).</summary>
		public static Gdk.Pixbuf ToPixbuf (this Cairo.ImageSurface surface)
		{
			surface.Flush ();
			int width = surface.Width, height = surface.Height, stride = surface.Stride;
			byte [] source = surface.Data;
			byte [] rgba = new byte [width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) {
					int s = y * stride + x * 4, d = (y * width + x) * 4;
					byte a = source [s + 3];
					rgba [d] = Unpremultiply (source [s + 2], a);
					rgba [d + 1] = Unpremultiply (source [s + 1], a);
					rgba [d + 2] = Unpremultiply (source [s], a);
					rgba [d + 3] = a;
				}
			return new Gdk.Pixbuf (rgba, Gdk.Colorspace.Rgb, true, 8, width, height, width * 4);
		}

		private static byte Unpremultiply (byte value, byte alpha)
		{
			return alpha == 0 ? (byte) 0 : (byte) Math.Min (255, value * 255 / alpha);
		}

		/// <summary>The picture saved (PNG) as the item's picture at the index, in place of the one there.</summary>
		public static void SaveForItem (this Gdk.Pixbuf pixbuf, long itemId, int index)
		{
			ItemImage saved = ItemImage.Get (itemId, index, true) ?? new ItemImage { ItemId = itemId, Index = index, FullSize = true };
			saved.Format = "png";
			saved.Data = pixbuf.SaveToBuffer ("png");
			saved.CommitChanges ();
		}

		/// <summary>The image's picture saved (PNG) as the partner's picture.</summary>
		public static void SaveForPartner (this Image image, long partnerId, int index)
		{
			if (image.Pixbuf == null)
				return;
			new PartnerImage { PartnerId = partnerId, Data = image.Pixbuf.SaveToBuffer ("png") }.CommitChanges ();
		}

		/// <summary>Deletes the item's pictures (before new ones are saved).</summary>
		public static void DeleteItemIdImage (this DataProvider provider, long itemId)
		{
			provider.ExecuteNonQuery ("DELETE FROM itemimages WHERE GoodID = @item", new DbParam ("item", itemId));
		}

		public static void DeleteItemImage (this DataProvider provider, long itemId)
		{
			provider.DeleteItemIdImage (itemId);
		}

		/// <summary>Deletes the partner picture of that id.</summary>
		public static void DeletePartnerImages (this DataProvider provider, long id)
		{
			provider.ExecuteNonQuery ("DELETE FROM partnerimages WHERE ID = @id", new DbParam ("id", id));
		}
	}
}
