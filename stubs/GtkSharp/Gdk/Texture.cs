// Stand-in for the binding's Gdk.Texture (see GtkSharp.csproj): a GdkTexture.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	public class Texture : GLib.Object, IPaintable {

		public Texture (IntPtr raw) : base (raw) {}

		/// <summary>
		/// A texture holding a copy of the pixbuf's pixels.
		/// </summary>
		public Texture (Pixbuf pixbuf) : base (gdk_texture_new_for_pixbuf (pixbuf.Handle)) {}

		[DllImport ("libgtk-4.so.1")]
		static extern IntPtr gdk_texture_new_for_pixbuf (IntPtr pixbuf);
	}
}
