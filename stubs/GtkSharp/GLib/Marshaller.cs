// Stand-in for the binding's GLib.Marshaller (see GtkSharp.csproj): strings and structs to and from native memory.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public static class Marshaller {

		/// <summary>
		/// A UTF-8 copy in GLib memory, for g_free or for a native call that takes it over; null gives null.
		/// </summary>
		public static IntPtr StringToPtrGStrdup (string str)
		{
			return g_strdup (str);
		}

		public static void Free (IntPtr ptr)
		{
			g_free (ptr);
		}

		public static string Utf8PtrToString (IntPtr ptr)
		{
			return Marshal.PtrToStringUTF8 (ptr);
		}

		public static string PtrToStringGFree (IntPtr ptr)
		{
			string ret = Utf8PtrToString (ptr);
			g_free (ptr);
			return ret;
		}

		/// <summary>
		/// A copy of the struct in memory from Marshal.AllocHGlobal, which the caller frees with FreeHGlobal.
		/// </summary>
		public static IntPtr StructureToPtrAlloc (object o)
		{
			IntPtr ptr = Marshal.AllocHGlobal (Marshal.SizeOf (o));
			Marshal.StructureToPtr (o, ptr, false);
			return ptr;
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_strdup ([MarshalAs (UnmanagedType.LPUTF8Str)] string str);

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_free (IntPtr mem);
	}
}
