// Stand-in for the binding's GLib.Timeout (see GtkSharp.csproj): calls a handler from the main loop at an interval.
namespace GLib {

	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	public delegate bool TimeoutHandler ();

	/// <summary>
	/// The handler runs on the main loop every interval milliseconds until it returns false or is removed.
	/// </summary>
	public static class Timeout {

		public static unsafe uint Add (uint interval, TimeoutHandler hndlr)
		{
			return g_timeout_add_full (0, interval, &Dispatch, GCHandle.ToIntPtr (GCHandle.Alloc (new Func<bool> (hndlr))), &Release);
		}

		public static bool Remove (uint id)
		{
			return g_source_remove (id);
		}

		// Shared with Idle: the source's data is a GCHandle to the handler, released with the source.
		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		internal static int Dispatch (IntPtr data)
		{
			try {
				return ((Func<bool>) GCHandle.FromIntPtr (data).Target) () ? 1 : 0;
			} catch (Exception e) {
				ExceptionManager.RaiseUnhandledException (e, false);
				return 0;
			}
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		internal static void Release (IntPtr data)
		{
			GCHandle.FromIntPtr (data).Free ();
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern unsafe uint g_timeout_add_full (int priority, uint interval, delegate* unmanaged[Cdecl]<IntPtr, int> function, IntPtr data, delegate* unmanaged[Cdecl]<IntPtr, void> notify);

		[DllImport ("libglib-2.0.so.0")]
		static extern bool g_source_remove (uint id);
	}
}
