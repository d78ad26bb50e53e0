// Stand-in for the binding's GTK 3 size-allocate names (see GtkSharp.csproj).
namespace Gtk {

	/// <summary>
	/// GTK 3's size-allocate: the widget got its size (raised once it is mapped, when it has one to show).
	/// </summary>
	public delegate void SizeAllocatedHandler (object o, SizeAllocatedArgs args);

	public class SizeAllocatedArgs : GLib.SignalArgs {}
}
