// Stand-in for the binding's Gdk.Monitor (see GtkSharp.csproj): a GdkMonitor.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	public class Monitor : GLib.Object {

		public Monitor (IntPtr raw) : base (raw) {}

		/// <summary>
		/// Where the monitor lies in the display, in application pixels.
		/// </summary>
		public Rectangle Geometry {
			get {
				Rectangle geometry;
				gdk_monitor_get_geometry (Handle, out geometry);
				return geometry;
			}
		}

		/// <summary>
		/// Device pixels per application pixel (2 on a high-density screen).
		/// </summary>
		public int ScaleFactor {
			get {
				return gdk_monitor_get_scale_factor (Handle);
			}
		}

		[DllImport ("libgtk-4.so.1")]
		static extern void gdk_monitor_get_geometry (IntPtr monitor, out Rectangle geometry);

		[DllImport ("libgtk-4.so.1")]
		static extern int gdk_monitor_get_scale_factor (IntPtr monitor);
	}
}
