// Stand-in for the binding's Gtk.Window and Gtk.IRoot (see GtkSharp.csproj): a GtkWindow.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// GtkRoot: the widget at the top of a widget tree.
	/// </summary>
	public interface IRoot {
		IntPtr Handle { get; }
	}

	/// <summary>
	/// A toplevel window. GTK keeps the reference a new window is created with until the window is
	/// destroyed, so a new wrapper takes one of its own.
	/// </summary>
	public class Window : Widget, IRoot {

		public Window (IntPtr raw) : base (raw) {}

		public Window () : this (WindowType.Toplevel) {}

		/// <summary>
		/// GTK 4 windows are all toplevels, so type is not passed on.
		/// </summary>
		public Window (WindowType type)
		{
			if (GetType () == typeof (Window))
				Raw = gtk_window_new ();
			else
				CreateNativeObject ();
			g_object_ref (Handle);
		}

		/// <summary>
		/// A window of a subclass's native type with the named properties set at construction.
		/// </summary>
		protected Window (string[] names, object[] vals)
		{
			CreateNativeObject (names, vals);
			g_object_ref (Handle);
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_window_get_type ());
			}
		}

		public string Title {
			get { return GetProperty<string> ("title"); }
			set { SetProperty ("title", value); }
		}

		public int DefaultWidth {
			get { return GetProperty<int> ("default-width"); }
			set { SetProperty ("default-width", value); }
		}

		public int DefaultHeight {
			get { return GetProperty<int> ("default-height"); }
			set { SetProperty ("default-height", value); }
		}

		public bool Modal {
			get { return GetProperty<bool> ("modal"); }
			set { SetProperty ("modal", value); }
		}

		public bool Resizable {
			get { return GetProperty<bool> ("resizable"); }
			set { SetProperty ("resizable", value); }
		}

		public bool Decorated {
			get { return GetProperty<bool> ("decorated"); }
			set { SetProperty ("decorated", value); }
		}

		public bool DestroyWithParent {
			get { return GetProperty<bool> ("destroy-with-parent"); }
			set { SetProperty ("destroy-with-parent", value); }
		}

		public Window TransientFor {
			get { return GetProperty<Window> ("transient-for"); }
			set { SetProperty ("transient-for", value); }
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		/// <summary>
		/// The widget that has the focus in this window, or null; setting it moves the focus there.
		/// </summary>
		public Widget Focus {
			get { return GetObject (gtk_window_get_focus (Handle)) as Widget; }
			set { gtk_window_set_focus (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		public bool IsActive {
			get { return gtk_window_is_active (Handle); }
		}

		public void SetDefaultSize (int width, int height)
		{
			gtk_window_set_default_size (Handle, width, height);
		}

		public void Present ()
		{
			gtk_window_present (Handle);
		}

		/// <summary>
		/// Asks the window to close, as its close button does (CloseRequest may refuse).
		/// </summary>
		public void Close ()
		{
			gtk_window_close (Handle);
		}

		public override void Destroy ()
		{
			gtk_window_destroy (Handle);
		}

		public void Fullscreen ()
		{
			gtk_window_fullscreen (Handle);
		}

		public void FullscreenOnMonitor (Gdk.Monitor monitor)
		{
			gtk_window_fullscreen_on_monitor (Handle, monitor.Handle);
		}

		public void Unfullscreen ()
		{
			gtk_window_unfullscreen (Handle);
		}

		public bool IsFullscreen {
			get { return gtk_window_is_fullscreen (Handle); }
		}

		/// <summary>
		/// The user asks to close the window; RetVal true keeps it open.
		/// </summary>
		public event CloseRequestHandler CloseRequest {
			add { AddSignalHandler ("close-request", value); }
			remove { RemoveSignalHandler ("close-request", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_window_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_window_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_window_get_focus (IntPtr window);
		[DllImport (Libs.Gtk)] static extern void gtk_window_set_focus (IntPtr window, IntPtr focus);
		[DllImport (Libs.Gtk)] static extern bool gtk_window_is_active (IntPtr window);
		[DllImport (Libs.Gtk)] static extern void gtk_window_set_default_size (IntPtr window, int width, int height);
		[DllImport (Libs.Gtk)] static extern void gtk_window_present (IntPtr window);
		[DllImport (Libs.Gtk)] static extern void gtk_window_close (IntPtr window);
		[DllImport (Libs.Gtk)] static extern void gtk_window_destroy (IntPtr window);
		[DllImport (Libs.Gtk)] static extern void gtk_window_fullscreen (IntPtr window);
		[DllImport (Libs.Gtk)] static extern void gtk_window_fullscreen_on_monitor (IntPtr window, IntPtr monitor);
		[DllImport (Libs.Gtk)] static extern void gtk_window_unfullscreen (IntPtr window);
		[DllImport (Libs.Gtk)] static extern bool gtk_window_is_fullscreen (IntPtr window);
	}
}
