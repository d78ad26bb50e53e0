// Stand-in for the binding's GLib.Source (see GtkSharp.csproj): removes a main loop source by its id.
namespace GLib {

	public static class Source {

		public static bool Remove (uint tag)
		{
			return Timeout.Remove (tag);
		}
	}
}
