// Stand-in for the binding's Pango.Font (see GtkSharp.csproj): a PangoFont.
namespace Pango {

	using System;

	public class Font : GLib.Object {

		public Font (IntPtr raw) : base (raw) {}
	}
}
