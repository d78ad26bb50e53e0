using System;

namespace Warehouse.Component
{
	/// <summary>The screen the program runs on: its first monitor.</summary>
	public static class ScreenInfo
	{
		/// <summary>The first monitor's area in application pixels; empty before GTK starts.</summary>
		public static Gdk.Rectangle Geometry {
			get { return Gdk.Display.Default?.GetMonitor (0)?.Geometry ?? new Gdk.Rectangle (); }
		}

		/// <summary>The first monitor's width in application pixels; 0 before GTK starts.</summary>
		public static int Width {
			get { return Gdk.Display.Default?.GetMonitor (0)?.Geometry.Width ?? 0; }
		}

		/// <summary>How many monitors the display has; 0 before GTK starts.</summary>
		public static int MonitorCount {
			get { return Gdk.Display.Default?.NMonitors ?? 0; }
		}

		/// <summary>The area of the monitor of that number in application pixels; empty when there is none.</summary>
		public static Gdk.Rectangle MonitorGeometry (int index)
		{
			return GetMonitor (index)?.Geometry ?? new Gdk.Rectangle ();
		}

		/// <summary>Device pixels per application pixel of the first monitor; 1 before GTK starts.</summary>
		public static int DeviceScale {
			get { return Math.Max (1, Gdk.Display.Default?.GetMonitor (0)?.ScaleFactor ?? 1); }
		}

		/// <summary>The monitor of that number, or null.</summary>
		public static Gdk.Monitor GetMonitor (int index)
		{
			return Gdk.Display.Default?.GetMonitor (index);
		}

		/// <summary>The first monitor's height in application pixels; 0 before GTK starts.</summary>
		public static int Height {
			get { return Gdk.Display.Default?.GetMonitor (0)?.Geometry.Height ?? 0; }
		}
	}
}
