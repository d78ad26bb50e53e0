// Stand-in for the binding's GLib.Idle (see GtkSharp.csproj): calls a handler from the main loop when it is idle.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public delegate bool IdleHandler ();

	/// <summary>
	/// The handler runs whenever the main loop has nothing more urgent, until it returns false.
	/// </summary>
	public static class Idle {

		public static unsafe uint Add (IdleHandler hndlr)
		{
			return g_idle_add_full (200, &Timeout.Dispatch, GCHandle.ToIntPtr (GCHandle.Alloc (new Func<bool> (hndlr))), &Timeout.Release);
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern unsafe uint g_idle_add_full (int priority, delegate* unmanaged[Cdecl]<IntPtr, int> function, IntPtr data, delegate* unmanaged[Cdecl]<IntPtr, void> notify);
	}
}
