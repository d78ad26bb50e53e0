/*
 * Wraps the GTK 4 revealer and overlay calls, and keeps an accelerator group that is only a
 * managed table from path strings to widgets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gtk {

	public enum RevealerTransitionType {
		None,
		Crossfade,
		SlideRight,
		SlideLeft,
		SlideUp,
		SlideDown,
		SwingRight,
		SwingLeft,
		SwingUp,
		SwingDown
	}

	/// <summary>
	/// Shows or hides its child with an animation (gtk_revealer).
	/// </summary>
	public class Revealer : Widget {

		public Revealer (IntPtr raw) : base (raw) {}

		public Revealer ()
		{
			if (GetType () == typeof (Revealer))
				Raw = gtk_revealer_new ();
			else
				CreateNativeObject ();
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { gtk_revealer_set_child (Handle, value?.Handle ?? IntPtr.Zero); }
		}

		public bool RevealChild {
			get { return gtk_revealer_get_reveal_child (Handle); }
			set { gtk_revealer_set_reveal_child (Handle, value); }
		}

		public RevealerTransitionType TransitionType {
			get { return (RevealerTransitionType) gtk_revealer_get_transition_type (Handle); }
			set { gtk_revealer_set_transition_type (Handle, (int) value); }
		}

		public uint TransitionDuration {
			get { return gtk_revealer_get_transition_duration (Handle); }
			set { gtk_revealer_set_transition_duration (Handle, value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_revealer_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_revealer_set_child (IntPtr revealer, IntPtr child);
		[DllImport (Libs.Gtk)] static extern bool gtk_revealer_get_reveal_child (IntPtr revealer);
		[DllImport (Libs.Gtk)] static extern void gtk_revealer_set_reveal_child (IntPtr revealer, bool reveal);
		[DllImport (Libs.Gtk)] static extern int gtk_revealer_get_transition_type (IntPtr revealer);
		[DllImport (Libs.Gtk)] static extern void gtk_revealer_set_transition_type (IntPtr revealer, int type);
		[DllImport (Libs.Gtk)] static extern uint gtk_revealer_get_transition_duration (IntPtr revealer);
		[DllImport (Libs.Gtk)] static extern void gtk_revealer_set_transition_duration (IntPtr revealer, uint duration);
	}

	/// <summary>
	/// GTK 3's accelerator group, kept for the accelerator paths given to widgets: GTK 4 has no such
	/// object, so the group records which widget each path names.
	/// </summary>
	public class AccelGroup {

		/// <summary>
		/// Unlike the binding's AccelGroup, which wraps a native GtkAccelGroup and connects key
		/// presses, this holds only path-to-widget pairs, so no key reaches a widget through it.
		/// Setting a path again keeps the last widget, and an empty or null path is ignored.
		/// </summary>
		readonly Dictionary<string, Widget> paths = new Dictionary<string, Widget> ();

		public void SetPath (string path, Widget widget)
		{
			if (!string.IsNullOrEmpty (path))
				paths [path] = widget;
		}

		public Widget Lookup (string path)
		{
			return path != null && paths.TryGetValue (path, out Widget widget) ? widget : null;
		}
	}

}

namespace Gtk {

	/// <summary>
	/// Lays overlay widgets over its main child (gtk_overlay).
	/// </summary>
	public class Overlay : Widget {

		public Overlay (System.IntPtr raw) : base (raw) {}

		public Overlay ()
		{
			if (GetType () == typeof (Overlay))
				Raw = gtk_overlay_new ();
			else
				CreateNativeObject ();
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { gtk_overlay_set_child (Handle, value?.Handle ?? System.IntPtr.Zero); }
		}

		public void AddOverlay (Widget widget)
		{
			gtk_overlay_add_overlay (Handle, widget.Handle);
		}

		[System.Runtime.InteropServices.DllImport (Libs.Gtk)] static extern System.IntPtr gtk_overlay_new ();
		[System.Runtime.InteropServices.DllImport (Libs.Gtk)] static extern void gtk_overlay_set_child (System.IntPtr overlay, System.IntPtr child);
		[System.Runtime.InteropServices.DllImport (Libs.Gtk)] static extern void gtk_overlay_add_overlay (System.IntPtr overlay, System.IntPtr widget);
	}
}
