// Stand-in for the binding's Pango.CairoHelper (see GtkSharp.csproj): the pango_cairo_* functions.
namespace Pango {

	using System;
	using System.Runtime.InteropServices;

	public static class CairoHelper {

		const string Lib = "libpangocairo-1.0.so.0";

		/// <summary>
		/// A new layout set up for the context's target and transformation.
		/// </summary>
		public static Layout CreateLayout (Cairo.Context cr)
		{
			return GLib.Object.GetObject (pango_cairo_create_layout (cr.Handle), true) as Layout;
		}

		/// <summary>
		/// Lays the layout out again for the context's current transformation and target.
		/// </summary>
		public static void UpdateLayout (Cairo.Context cr, Layout layout)
		{
			pango_cairo_update_layout (cr.Handle, layout.Handle);
		}

		/// <summary>
		/// Draws the layout with its top left corner at the current point, in the current source.
		/// </summary>
		public static void ShowLayout (Cairo.Context cr, Layout layout)
		{
			pango_cairo_show_layout (cr.Handle, layout.Handle);
		}

		[DllImport (Lib)]
		static extern IntPtr pango_cairo_create_layout (IntPtr cr);

		[DllImport (Lib)]
		static extern void pango_cairo_update_layout (IntPtr cr, IntPtr layout);

		[DllImport (Lib)]
		static extern void pango_cairo_show_layout (IntPtr cr, IntPtr layout);
	}
}
