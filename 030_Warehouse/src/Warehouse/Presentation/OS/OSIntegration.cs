using System;

namespace Warehouse.Presentation.OS
{
	/// <summary>
	/// What the program's windows take from the desktop they run on: here, GTK menu items.
	/// </summary>
	public partial class OSIntegration
	{
		/// <summary>A menu item with the name (its id), its title and its sub-items.</summary>
		public MenuItemBase CreateMenuItem (string name, Func<string> getTitle, params MenuItemBase [] subItems)
		{
			return new MenuItemBase (name, getTitle, subItems);
		}

		/// <summary>A line between menu items, which does nothing when clicked.</summary>
		public MenuItemBase CreateSeparator (string name)
		{
			MenuItemBase item = new MenuItemBase (name, null);
			item.Widget.Child = new Gtk.Separator (Gtk.Orientation.Horizontal) { Valign = Gtk.Align.Center };
			item.Widget.Sensitive = false;
			return item;
		}
	}
}
