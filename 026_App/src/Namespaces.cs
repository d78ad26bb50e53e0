global using Warehouse.Business.Licensing;
// Namespaces that 026's files import but whose types live elsewhere (the licence consumers' status is the
// core's Warehouse.Business.Licensing); declared so that the imports resolve.
namespace Warehouse.Presentation.Licensing
{
}

namespace Gtk
{
	// GTK 3's actions, named by aliases in 026's files; GTK 4 has none and nothing here uses one. Kept
	// inside this part so that no other file sees a Gtk.Action beside System.Action.
	internal class Action
	{
	}

	internal class RadioAction : Action
	{
	}
}
