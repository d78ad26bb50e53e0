// Stand-in for the binding's Gdk.PixbufFormat (see GtkSharp.csproj): a GdkPixbufFormat.
namespace Gdk {

	using System;

	/// <summary>
	/// An image format gdk-pixbuf knows; gdk-pixbuf owns it, so the wrapper frees nothing.
	/// </summary>
	public class PixbufFormat : GLib.Opaque {

		public PixbufFormat (IntPtr raw) : base (raw) {}
	}
}
