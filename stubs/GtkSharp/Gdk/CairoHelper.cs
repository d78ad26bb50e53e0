// Stand-in for the binding's Gdk.CairoHelper (see GtkSharp.csproj): the gdk_cairo_* functions.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	public static class CairoHelper {

		/// <summary>
		/// Makes the pixbuf the context's source, with its top left corner at (pixbuf_x, pixbuf_y).
		/// </summary>
		public static void SetSourcePixbuf (Cairo.Context cr, Pixbuf pixbuf, double pixbuf_x, double pixbuf_y)
		{
			gdk_cairo_set_source_pixbuf (cr.Handle, pixbuf.Handle, pixbuf_x, pixbuf_y);
		}

		[DllImport ("libgtk-4.so.1")]
		static extern void gdk_cairo_set_source_pixbuf (IntPtr cr, IntPtr pixbuf, double pixbuf_x, double pixbuf_y);
	}
}
