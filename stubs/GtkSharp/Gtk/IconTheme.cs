// Stand-in for the binding's Gtk.IconTheme (see GtkSharp.csproj): the icons a display's theme holds.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class IconTheme : GLib.Object {

		public IconTheme (IntPtr raw) : base (raw) {}

		public static IconTheme GetForDisplay (Gdk.Display display)
		{
			return (IconTheme) GLib.Object.GetObject (gtk_icon_theme_get_for_display (display.Handle));
		}

		/// <summary>Whether the theme has an icon of the name.</summary>
		public bool HasIcon (string iconName)
		{
			return gtk_icon_theme_has_icon (Handle, iconName);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_icon_theme_get_for_display (IntPtr display);
		[DllImport (Libs.Gtk)] static extern bool gtk_icon_theme_has_icon (IntPtr self, string icon_name);
	}
}
