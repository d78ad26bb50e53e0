// Stand-in for the binding's Gtk.Application (see GtkSharp.csproj): starting GTK and its main loop, GTK 3 style.
namespace Gtk {

	using System.Runtime.InteropServices;

	/// <summary>
	/// Init starts GTK on the calling thread, which is then the GUI thread; Run spins the main loop there
	/// until Quit.
	/// </summary>
	public static class Application {

		static GLib.MainLoop loop;

		public static void Init ()
		{
			gtk_init ();
		}

		public static void Run ()
		{
			loop = new GLib.MainLoop ();
			loop.Run ();
		}

		public static void Quit ()
		{
			loop?.Quit ();
		}

		[DllImport (Libs.Gtk)] static extern void gtk_init ();
	}
}
