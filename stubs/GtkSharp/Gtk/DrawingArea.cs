// Stand-in for the binding's Gtk.DrawingArea and Gtk.Snapshot (see GtkSharp.csproj): a widget drawn by a managed
// subclass (OnDrawn), and the snapshot a widget draws into.
namespace Gtk {

	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A GtkDrawingArea; a subclass draws it in OnDrawn and hears of its new size in OnResize.
	/// </summary>
	public class DrawingArea : Widget {

		public DrawingArea (IntPtr raw) : base (raw) {}

		public DrawingArea ()
		{
			if (GetType () == typeof (DrawingArea))
				Raw = gtk_drawing_area_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_drawing_area_get_type ());
			}
		}

		// GtkDrawingAreaClass is GtkWidgetClass followed by resize.
		static readonly uint resize_offset;

		static unsafe DrawingArea ()
		{
			resize_offset = GLib.GType.ClassSize (Widget.GType.Val);
			GLib.GType.AddVirtual (typeof (DrawingArea), resize_offset, (IntPtr) (delegate* unmanaged[Cdecl]<IntPtr, int, int, void>) &ResizeThunk, "OnResize");
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void ResizeThunk (IntPtr area, int width, int height)
		{
			try {
				((DrawingArea) GetObject (area)).OnResize (width, height);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		/// <summary>
		/// The resize vfunc, called with the new width and height.
		/// </summary>
		protected virtual unsafe void OnResize (int width, int height)
		{
			IntPtr parent = GLib.GType.ParentVirtual (Handle, resize_offset);
			if (parent != IntPtr.Zero)
				((delegate* unmanaged[Cdecl]<IntPtr, int, int, void>) parent) (Handle, width, height);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_drawing_area_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_drawing_area_new ();
	}

	public class Snapshot : GLib.Object {

		public Snapshot (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_snapshot_get_type ());
			}
		}

		/// <summary>
		/// A Cairo context drawing a width by height area at the origin into the snapshot; what it draws is
		/// taken when it is disposed.
		/// </summary>
		internal Cairo.Context AppendCairo (int width, int height)
		{
			return new Cairo.Context (gtk_snapshot_append_cairo (Handle, new float[] { 0, 0, width, height }), true);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_snapshot_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_snapshot_append_cairo (IntPtr snapshot, float[] bounds);
	}
}
