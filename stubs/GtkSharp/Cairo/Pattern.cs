// Stand-in for Mono.Cairo's Cairo.Pattern and Cairo.LinearGradient: the members the parts call, each calling
// libcairo's cairo_pattern_t.
using System;
using System.Runtime.InteropServices;

namespace Cairo {
	public class Pattern : IDisposable {
		public IntPtr Handle { get; private set; }

		protected Pattern (IntPtr handle)
		{
			Handle = handle;
		}

		~Pattern ()
		{
			Dispose ();
		}

		public void Dispose ()
		{
			if (Handle != IntPtr.Zero)
				cairo_pattern_destroy (Handle);
			Handle = IntPtr.Zero;
			GC.SuppressFinalize (this);
		}

		/// <summary>Mono.Cairo's older name of Dispose.</summary>
		public void Destroy () => Dispose ();

		[DllImport (Surface.Lib)] static extern void cairo_pattern_destroy (IntPtr pattern);
	}

	/// <summary>
	/// Derives straight from Pattern here; in Mono.Cairo it derives from Gradient, which holds
	/// AddColorStop.
	/// </summary>
	public class LinearGradient : Pattern {
		public LinearGradient (double x0, double y0, double x1, double y1)
			: base (cairo_pattern_create_linear (x0, y0, x1, y1))
		{
		}

		public void AddColorStop (double offset, Color c) => cairo_pattern_add_color_stop_rgba (Handle, offset, c.R, c.G, c.B, c.A);

		[DllImport (Surface.Lib)] static extern IntPtr cairo_pattern_create_linear (double x0, double y0, double x1, double y1);
		[DllImport (Surface.Lib)] static extern void cairo_pattern_add_color_stop_rgba (IntPtr pattern, double offset, double r, double g, double b, double a);
	}
}
