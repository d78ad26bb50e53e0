// Stand-in for the binding's Gdk.Clipboard (see GtkSharp.csproj): a GdkClipboard.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Called on the main loop when an asynchronous call ends: its source object, the result to hand to the
	/// matching Finish call, and the user data (always zero here).
	/// </summary>
	public delegate void AsyncReadyCallback (GLib.Object source_object, GLib.Object res, IntPtr user_data);

	public class Clipboard : GLib.Object {

		public Clipboard (IntPtr raw) : base (raw) {}

		/// <summary>
		/// Starts reading the clipboard as text; callback then calls ReadTextFinish with its result.
		/// </summary>
		public void ReadTextAsync (GLib.Object cancellable, AsyncReadyCallback callback)
		{
			IntPtr data = GCHandle.ToIntPtr (GCHandle.Alloc (callback));
			gdk_clipboard_read_text_async (Handle, cancellable == null ? IntPtr.Zero : cancellable.Handle, ReadyNative, data);
		}

		/// <summary>
		/// The text read, or null if the clipboard is empty; GLib.GException if it holds no text.
		/// </summary>
		public string ReadTextFinish (GLib.Object result)
		{
			IntPtr error;
			IntPtr text = gdk_clipboard_read_text_finish (Handle, result.Handle, out error);
			if (error != IntPtr.Zero)
				throw new GLib.GException (error);
			return GLib.Marshaller.PtrToStringGFree (text);
		}

		/// <summary>
		/// Makes this process own the clipboard, offering what the provider holds; false if that failed.
		/// </summary>
		public bool SetContent (ContentProvider provider)
		{
			return gdk_clipboard_set_content (Handle, provider == null ? IntPtr.Zero : provider.Handle);
		}

		delegate void AsyncReadyCallbackNative (IntPtr source_object, IntPtr res, IntPtr user_data);

		// Kept in a static field, so the function pointer GIO holds stays valid.
		static readonly AsyncReadyCallbackNative ReadyNative = Ready;

		static void Ready (IntPtr source_object, IntPtr res, IntPtr user_data)
		{
			GCHandle gch = GCHandle.FromIntPtr (user_data);
			AsyncReadyCallback callback = (AsyncReadyCallback) gch.Target;
			gch.Free ();
			try {
				callback (GLib.Object.GetObject (source_object), GLib.Object.GetObject (res), IntPtr.Zero);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[DllImport ("libgtk-4.so.1")]
		static extern void gdk_clipboard_read_text_async (IntPtr clipboard, IntPtr cancellable, AsyncReadyCallbackNative callback, IntPtr user_data);

		[DllImport ("libgtk-4.so.1")]
		static extern IntPtr gdk_clipboard_read_text_finish (IntPtr clipboard, IntPtr result, out IntPtr error);

		[DllImport ("libgtk-4.so.1")]
		static extern bool gdk_clipboard_set_content (IntPtr clipboard, IntPtr provider);
	}
}
