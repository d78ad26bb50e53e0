// Stand-in for the binding's Gtk event controllers (see GtkSharp.csproj): GtkEventController, the click and
// long-press gestures, and the key and focus controllers.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class EventController : GLib.Object {

		public EventController (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_event_controller_get_type ());
			}
		}

		/// <summary>
		/// When the controller sees events on their way to the target: Capture before the widget's children,
		/// Bubble after them.
		/// </summary>
		public PropagationPhase PropagationPhase {
			get { return GetProperty<PropagationPhase> ("propagation-phase"); }
			set { SetProperty ("propagation-phase", value); }
		}

		/// <summary>
		/// The widget the controller was added to.
		/// </summary>
		public Widget Widget {
			get { return GetObject (gtk_event_controller_get_widget (Handle)) as Widget; }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_get_widget (IntPtr controller);
	}

	public class Gesture : EventController {

		public Gesture (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_gesture_get_type ());
			}
		}

		/// <summary>
		/// Takes the current sequence, so that no other widget handles it.
		/// </summary>
		public void Claim ()
		{
			gtk_gesture_set_state (Handle, 1);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_gesture_get_type ();
		[DllImport (Libs.Gtk)] static extern bool gtk_gesture_set_state (IntPtr gesture, int state);
	}

	public class GestureSingle : Gesture {

		public GestureSingle (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_gesture_single_get_type ());
			}
		}

		/// <summary>
		/// The mouse button the gesture listens to; 0 for any.
		/// </summary>
		public uint Button {
			get { return GetProperty<uint> ("button"); }
			set { SetProperty ("button", value); }
		}

		public uint CurrentButton {
			get { return gtk_gesture_single_get_current_button (Handle); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_gesture_single_get_type ();
		[DllImport (Libs.Gtk)] static extern uint gtk_gesture_single_get_current_button (IntPtr gesture);
	}

	public class GestureClick : GestureSingle {

		public GestureClick (IntPtr raw) : base (raw) {}

		public GestureClick () : base (gtk_gesture_click_new ()) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_gesture_click_get_type ());
			}
		}

		public event PressedHandler Pressed {
			add { AddSignalHandler ("pressed", value); }
			remove { RemoveSignalHandler ("pressed", value); }
		}

		public event ReleasedHandler Released {
			add { AddSignalHandler ("released", value); }
			remove { RemoveSignalHandler ("released", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_gesture_click_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_gesture_click_new ();
	}

	/// <summary>
	/// A press held in place for a while; Pressed does not pass on where.
	/// </summary>
	public class GestureLongPress : GestureSingle {

		public GestureLongPress (IntPtr raw) : base (raw) {}

		public GestureLongPress () : base (gtk_gesture_long_press_new ()) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_gesture_long_press_get_type ());
			}
		}

		public event EventHandler Pressed {
			add { AddSignalHandler ("pressed", value); }
			remove { RemoveSignalHandler ("pressed", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_gesture_long_press_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_gesture_long_press_new ();
	}

	public class EventControllerKey : EventController {

		public EventControllerKey (IntPtr raw) : base (raw) {}

		public EventControllerKey () : base (gtk_event_controller_key_new ()) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_event_controller_key_get_type ());
			}
		}

		public event KeyPressedHandler KeyPressed {
			add { AddSignalHandler ("key-pressed", value); }
			remove { RemoveSignalHandler ("key-pressed", value); }
		}

		public event KeyReleasedHandler KeyReleased {
			add { AddSignalHandler ("key-released", value); }
			remove { RemoveSignalHandler ("key-released", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_key_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_key_new ();
	}

	/// <summary>
	/// Tells when the focus enters or leaves the widget or any widget inside it.
	/// </summary>
	public class EventControllerFocus : EventController {

		public EventControllerFocus (IntPtr raw) : base (raw) {}

		public EventControllerFocus () : base (gtk_event_controller_focus_new ()) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_event_controller_focus_get_type ());
			}
		}

		public event EventHandler Enter {
			add { AddSignalHandler ("enter", value); }
			remove { RemoveSignalHandler ("enter", value); }
		}

		public event EventHandler Leave {
			add { AddSignalHandler ("leave", value); }
			remove { RemoveSignalHandler ("leave", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_focus_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_event_controller_focus_new ();
	}
}
