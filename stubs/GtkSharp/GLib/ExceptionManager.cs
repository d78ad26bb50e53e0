// Stand-in for the binding's GLib.ExceptionManager (see GtkSharp.csproj): exceptions thrown inside native callbacks.
namespace GLib {

	using System;

	/// <summary>
	/// An exception cannot unwind through native frames, so a callback reports it here: it is written to
	/// standard error, and a terminal one (the callback has no value to return) ends the process.
	/// </summary>
	public static class ExceptionManager {

		public static void RaiseUnhandledException (Exception e, bool is_terminal)
		{
			Console.Error.WriteLine ("Exception in a GLib callback: " + e);
			if (is_terminal)
				Environment.Exit (1);
		}
	}
}
