// Stand-in for the binding's Gtk.CssProvider and Gtk.StyleContext (see GtkSharp.csproj): styling through CSS.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class CssProvider : GLib.Object {

		public CssProvider (IntPtr raw) : base (raw) {}

		public CssProvider () : base (gtk_css_provider_new ()) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_css_provider_get_type ());
			}
		}

		/// <summary>
		/// Replaces the provider's rules with those of the CSS text; GTK reports parse errors as warnings.
		/// </summary>
		public void LoadFromData (string data)
		{
			gtk_css_provider_load_from_data (Handle, data, -1);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_css_provider_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_css_provider_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_css_provider_load_from_data (IntPtr provider, [MarshalAs (UnmanagedType.LPUTF8Str)] string data, IntPtr length);
	}

	/// <summary>
	/// A widget's style: its CSS classes and the providers that style this one widget, or (statically) every
	/// widget on a display. A higher priority wins; 600 is GTK's user level, above the theme's 200 and the
	/// application's 400.
	/// </summary>
	public class StyleContext : GLib.Object {

		public StyleContext (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_style_context_get_type ());
			}
		}

		public void AddProvider (CssProvider provider, uint priority)
		{
			gtk_style_context_add_provider (Handle, provider.Handle, priority);
		}

		public void AddClass (string class_name)
		{
			gtk_style_context_add_class (Handle, class_name);
		}

		public void RemoveClass (string class_name)
		{
			gtk_style_context_remove_class (Handle, class_name);
		}

		public static void AddProviderForDisplay (Gdk.Display display, CssProvider provider, uint priority)
		{
			gtk_style_context_add_provider_for_display (display.Handle, provider.Handle, priority);
		}

		public static void RemoveProviderForDisplay (Gdk.Display display, CssProvider provider)
		{
			gtk_style_context_remove_provider_for_display (display.Handle, provider.Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_style_context_get_type ();
		[DllImport (Libs.Gtk)] static extern void gtk_style_context_add_provider (IntPtr context, IntPtr provider, uint priority);
		[DllImport (Libs.Gtk)] static extern void gtk_style_context_add_class (IntPtr context, [MarshalAs (UnmanagedType.LPUTF8Str)] string class_name);
		[DllImport (Libs.Gtk)] static extern void gtk_style_context_remove_class (IntPtr context, [MarshalAs (UnmanagedType.LPUTF8Str)] string class_name);
		[DllImport (Libs.Gtk)] static extern void gtk_style_context_add_provider_for_display (IntPtr display, IntPtr provider, uint priority);
		[DllImport (Libs.Gtk)] static extern void gtk_style_context_remove_provider_for_display (IntPtr display, IntPtr provider);
	}
}
