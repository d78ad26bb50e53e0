// Stand-in for the binding's Gtk.Dialog and Gtk.MessageDialog (see GtkSharp.csproj): GtkDialog, with GTK 3's Run.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Dialog : Window {

		public Dialog (IntPtr raw) : base (raw) {}

		public Dialog () : base (WindowType.Toplevel) {}

		/// <summary>
		/// A dialog with the title over the parent, modal with DialogFlags.Modal.
		/// </summary>
		public Dialog (string title, Window parent, DialogFlags flags) : this ()
		{
			Title = title ?? string.Empty;
			TransientFor = parent;
			Modal = (flags & DialogFlags.Modal) != 0;
		}

		protected Dialog (string[] names, object[] vals) : base (names, vals) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_dialog_get_type ());
			}
		}

		public Box ContentArea {
			get { return GetObject (gtk_dialog_get_content_area (Handle)) as Box; }
		}

		public Button AddButton (string button_text, ResponseType response_id)
		{
			return GetObject (gtk_dialog_add_button (Handle, button_text, response_id)) as Button;
		}

		/// <summary>A button with a response of the caller's own number.</summary>
		public Button AddButton (string button_text, int response_id)
		{
			return AddButton (button_text, (ResponseType) response_id);
		}

		public ResponseType DefaultResponse {
			set { gtk_dialog_set_default_response (Handle, value); }
		}

		public void Respond (ResponseType response_id)
		{
			gtk_dialog_response (Handle, response_id);
		}

		public event ResponseHandler Response {
			add { AddSignalHandler ("response", value); }
			remove { RemoveSignalHandler ("response", value); }
		}

		/// <summary>
		/// Shows the dialog modal and runs a nested main loop until it responds, and returns the response.
		/// Closing it from the window manager gives DeleteEvent and leaves it alive, and its destruction
		/// None; it stays shown afterwards, for the caller to hide or destroy, as in GTK 3.
		/// </summary>
		public ResponseType Run ()
		{
			GLib.MainLoop loop = new GLib.MainLoop ();
			ResponseType result = ResponseType.None;
			ResponseHandler on_response = (o, args) => {
				result = args.ResponseId;
				loop.Quit ();
			};
			CloseRequestHandler on_close = (o, args) => {
				result = ResponseType.DeleteEvent;
				args.RetVal = true;
				loop.Quit ();
			};
			EventHandler on_destroy = (o, args) => loop.Quit ();
			Response += on_response;
			CloseRequest += on_close;
			Destroyed += on_destroy;
			bool modal = Modal;
			Modal = true;
			Present ();
			loop.Run ();
			Response -= on_response;
			CloseRequest -= on_close;
			Destroyed -= on_destroy;
			Modal = modal;
			return result;
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_dialog_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_dialog_get_content_area (IntPtr dialog);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_dialog_add_button (IntPtr dialog, [MarshalAs (UnmanagedType.LPUTF8Str)] string button_text, ResponseType response_id);
		[DllImport (Libs.Gtk)] static extern void gtk_dialog_set_default_response (IntPtr dialog, ResponseType response_id);
		[DllImport (Libs.Gtk)] static extern void gtk_dialog_response (IntPtr dialog, ResponseType response_id);
	}

	public class MessageDialog : Dialog {

		public MessageDialog (IntPtr raw) : base (raw) {}

		/// <summary>
		/// A message box over parent (which may be null); format is formatted with args when there are any.
		/// </summary>
		public MessageDialog (Window parent_window, DialogFlags flags, MessageType type, ButtonsType bt, string format, params object[] args)
			: base (new[] { "message-type", "buttons", "text" }, new object[] { type, bt, args.Length > 0 ? string.Format (format, args) : format })
		{
			TransientFor = parent_window;
			Modal = (flags & DialogFlags.Modal) != 0;
			DestroyWithParent = (flags & DialogFlags.DestroyWithParent) != 0;
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_message_dialog_get_type ());
			}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_message_dialog_get_type ();
	}

	/// <summary>
	/// GTK 3's gtk_dialog_run as a plain call: <see cref="Dialog.Run"/> with the response as a number.
	/// </summary>
	public static class WidgetCompat {

		public static int Run (Dialog dialog)
		{
			return (int) dialog.Run ();
		}

		/// <summary>GTK 3's gtk_button_set_image.</summary>
		public static void SetImage (Button button, Widget image)
		{
			button.SetImage (image);
		}

		/// <summary>GTK 3's gtk_widget_set_accel_path: the group records the widget under the path.</summary>
		public static void SetAccelPath (Widget widget, string accelPath, AccelGroup accelGroup)
		{
			accelGroup?.SetPath (accelPath, widget);
		}
	}
}
