// Stand-in for the binding's GLib.GException (see GtkSharp.csproj): a GError raised as an exception.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public class GException : Exception {

		/// <summary>
		/// Takes the GError: its message becomes the exception's, and the GError is freed.
		/// </summary>
		public GException (IntPtr errptr) : base (TakeMessage (errptr)) {}

		// GError is { GQuark domain; gint code; gchar *message; }.
		static string TakeMessage (IntPtr errptr)
		{
			string message = Marshaller.Utf8PtrToString (Marshal.ReadIntPtr (errptr, 8));
			g_error_free (errptr);
			return message;
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_error_free (IntPtr error);
	}
}
