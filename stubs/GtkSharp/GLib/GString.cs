// Stand-in for the binding's GLib.GString (see GtkSharp.csproj): a growing native string that native calls append to.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public class GString {

		IntPtr handle;

		public GString (string text)
		{
			handle = g_string_new (text);
		}

		~GString ()
		{
			g_string_free (handle, true);
		}

		public IntPtr Handle {
			get {
				return handle;
			}
		}

		// The text pointer is the first field of a GString.
		public override string ToString ()
		{
			return Marshaller.Utf8PtrToString (Marshal.ReadIntPtr (handle));
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_string_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string init);

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_string_free (IntPtr raw, bool free_segment);
	}
}
