// Stand-in for the binding's Gtk signal handlers and their arguments (see GtkSharp.csproj): each reads the
// signal's arguments after its instance, in the native order.
namespace Gtk {

	using System;

	public delegate void KeyPressEventHandler (object o, KeyPressEventArgs args);
	public delegate void KeyReleaseEventHandler (object o, KeyReleaseEventArgs args);
	public delegate void ButtonPressEventHandler (object o, ButtonPressEventArgs args);
	public delegate void FocusInEventHandler (object o, FocusInEventArgs args);
	public delegate void FocusOutEventHandler (object o, FocusOutEventArgs args);
	public delegate void CloseRequestHandler (object o, CloseRequestArgs args);
	public delegate void ResponseHandler (object o, ResponseArgs args);
	public delegate void KeyPressedHandler (object o, KeyPressedArgs args);
	public delegate void KeyReleasedHandler (object o, KeyReleasedArgs args);
	public delegate void PressedHandler (object o, PressedArgs args);
	public delegate void ReleasedHandler (object o, ReleasedArgs args);
	public delegate void IconPressHandler (object o, IconPressArgs args);
	public delegate void ListRowActivatedHandler (object o, ListRowActivatedArgs args);

	/// <summary>
	/// GTK 3's key-press-event; RetVal true stops the key there.
	/// </summary>
	public class KeyPressEventArgs : GLib.SignalArgs {
		public Gdk.EventKey Event => (Gdk.EventKey) Args [0];
	}

	public class KeyReleaseEventArgs : GLib.SignalArgs {
		public Gdk.EventKey Event => (Gdk.EventKey) Args [0];
	}

	/// <summary>
	/// GTK 3's button-press-event; RetVal true claims the press.
	/// </summary>
	public class ButtonPressEventArgs : GLib.SignalArgs {
		public Gdk.EventButton Event => (Gdk.EventButton) Args [0];
	}

	public class FocusInEventArgs : GLib.SignalArgs {}

	public class FocusOutEventArgs : GLib.SignalArgs {}

	public class CloseRequestArgs : GLib.SignalArgs {}

	public class ResponseArgs : GLib.SignalArgs {
		public ResponseType ResponseId => (ResponseType) (int) Args [0];
	}

	/// <summary>
	/// GtkEventControllerKey::key-pressed; RetVal true stops the key there.
	/// </summary>
	public class KeyPressedArgs : GLib.SignalArgs {
		public uint Keyval => (uint) Args [0];
		public uint Keycode => (uint) Args [1];
		public Gdk.ModifierType State => (Gdk.ModifierType) (uint) Args [2];
	}

	public class KeyReleasedArgs : GLib.SignalArgs {
		public uint Keyval => (uint) Args [0];
		public uint Keycode => (uint) Args [1];
		public Gdk.ModifierType State => (Gdk.ModifierType) (uint) Args [2];
	}

	/// <summary>
	/// GtkGestureClick::pressed: the press count (2 for a double click) and where, in widget coordinates.
	/// </summary>
	public class PressedArgs : GLib.SignalArgs {
		public int NPress => (int) Args [0];
		public double X => (double) Args [1];
		public double Y => (double) Args [2];
	}

	public class ReleasedArgs : GLib.SignalArgs {
		public int NPress => (int) Args [0];
		public double X => (double) Args [1];
		public double Y => (double) Args [2];
	}

	public class IconPressArgs : GLib.SignalArgs {
		public EntryIconPosition IconPos => (EntryIconPosition) (int) Args [0];
	}

	public class ListRowActivatedArgs : GLib.SignalArgs {
		public ListBoxRow Row => (ListBoxRow) Args [0];
	}
}
