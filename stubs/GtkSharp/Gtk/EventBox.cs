// Stand-in for the binding's Gtk.EventBox (see GtkSharp.csproj): GTK 3's event box, kept over a GtkBox.
namespace Gtk {

	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// GTK 3's EventBox: a box around one child that takes its events (GTK 4 gives any widget its
	/// controllers, so this is a plain box). A subclass may change the size it asks for in OnMeasure, GTK
	/// 4's measure vfunc.
	/// </summary>
	public class EventBox : Box {

		public EventBox (IntPtr raw) : base (raw) {}

		public EventBox () : base (Orientation.Vertical, 0) {}

		// The measure vfunc is the thirteenth member of GtkWidgetClass after GInitiallyUnownedClass.
		static readonly uint measure_offset;

		static unsafe EventBox ()
		{
			measure_offset = GLib.GType.ClassSize (g_initially_unowned_get_type ()) + 12 * (uint) IntPtr.Size;
			GLib.GType.AddVirtual (typeof (EventBox), measure_offset, (IntPtr) (delegate* unmanaged[Cdecl]<IntPtr, Orientation, int, int*, int*, int*, int*, void>) &MeasureThunk, "OnMeasure");
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static unsafe void MeasureThunk (IntPtr widget, Orientation orientation, int for_size, int* minimum, int* natural, int* minimum_baseline, int* natural_baseline)
		{
			try {
				((EventBox) GetObject (widget)).OnMeasure (orientation, for_size, out int min, out int nat, out int minb, out int natb);
				if (minimum != null) *minimum = min;
				if (natural != null) *natural = nat;
				if (minimum_baseline != null) *minimum_baseline = minb;
				if (natural_baseline != null) *natural_baseline = natb;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		/// <summary>
		/// The size the widget asks for along orientation (for_size across it, -1 for any): by default the box's.
		/// </summary>
		protected virtual unsafe void OnMeasure (Orientation orientation, int for_size, out int minimum, out int natural, out int minimum_baseline, out int natural_baseline)
		{
			int min = 0, nat = 0, minb = -1, natb = -1;
			((delegate* unmanaged[Cdecl]<IntPtr, Orientation, int, int*, int*, int*, int*, void>) GLib.GType.ParentVirtual (Handle, measure_offset)) (Handle, orientation, for_size, &min, &nat, &minb, &natb);
			minimum = min;
			natural = nat;
			minimum_baseline = minb;
			natural_baseline = natb;
		}

		[DllImport (Libs.GObject)] static extern IntPtr g_initially_unowned_get_type ();
	}
}
