// Stand-in for the binding's Gdk.Texture (see GtkSharp.csproj): a GdkTexture.
namespace Gdk {

	using System;

	public class Texture : GLib.Object {

		public Texture (IntPtr raw) : base (raw) {}
	}
}
