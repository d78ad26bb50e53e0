// Stand-in for the binding's Gdk.Display (see GtkSharp.csproj): a GdkDisplay.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	public class Display : GLib.Object {

		public Display (IntPtr raw) : base (raw) {}

		/// <summary>
		/// Sounds the display's bell.
		/// </summary>
		public void Beep ()
		{
			gdk_display_beep (Handle);
		}

		[DllImport ("libgtk-4.so.1")]
		static extern void gdk_display_beep (IntPtr display);

		/// <summary>
		/// The display GTK opened at start, or null before gtk_init.
		/// </summary>
		public static Display Default {
			get {
				return GLib.Object.GetObject (gdk_display_get_default ()) as Display;
			}
		}

		/// <summary>
		/// How many monitors the display has now (the GTK 3 member, over GTK 4's monitor list).
		/// </summary>
		public int NMonitors {
			get {
				return (int) g_list_model_get_n_items (gdk_display_get_monitors (Handle));
			}
		}

		/// <summary>
		/// Monitor monitor_num of the display's list, or null if there is no such monitor.
		/// </summary>
		public Monitor GetMonitor (int monitor_num)
		{
			return monitor_num < 0 ? null : GLib.Object.GetObject (g_list_model_get_item (gdk_display_get_monitors (Handle), (uint) monitor_num), true) as Monitor;
		}

		[DllImport ("libgtk-4.so.1")]
		static extern IntPtr gdk_display_get_default ();

		[DllImport ("libgtk-4.so.1")]
		static extern IntPtr gdk_display_get_monitors (IntPtr display);

		[DllImport ("libgio-2.0.so.0")]
		static extern uint g_list_model_get_n_items (IntPtr list);

		[DllImport ("libgio-2.0.so.0")]
		static extern IntPtr g_list_model_get_item (IntPtr list, uint position);
	}
}
