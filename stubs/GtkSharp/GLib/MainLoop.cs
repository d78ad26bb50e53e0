// Stand-in for the binding's GLib.MainLoop (see GtkSharp.csproj): runs the default main context until Quit.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public class MainLoop {

		readonly IntPtr handle = g_main_loop_new (IntPtr.Zero, false);

		~MainLoop ()
		{
			g_main_loop_unref (handle);
		}

		public void Run ()
		{
			g_main_loop_run (handle);
		}

		public void Quit ()
		{
			g_main_loop_quit (handle);
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_main_loop_new (IntPtr context, bool is_running);

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_main_loop_run (IntPtr loop);

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_main_loop_quit (IntPtr loop);

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_main_loop_unref (IntPtr loop);
	}
}

namespace GLib {

	using System.Runtime.InteropServices;

	/// <summary>The default main context: lets a long task on the GUI thread handle the events waiting.</summary>
	public static class MainContext {

		/// <summary>Handles the events waiting, without blocking.</summary>
		public static void IterateAll ()
		{
			while (g_main_context_iteration (System.IntPtr.Zero, false)) {}
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern bool g_main_context_iteration (System.IntPtr context, bool may_block);
	}
}
