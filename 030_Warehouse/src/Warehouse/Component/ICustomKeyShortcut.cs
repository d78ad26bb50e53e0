namespace Warehouse.Component
{
	/// <summary>
	/// A key of the main window (/Warehouse/Component/KeyShortcuts) that does what the menu item
	/// named <see cref="Path"/> does.
	/// </summary>
	public interface ICustomKeyShortcut
	{
		Gdk.Key DefaultKey { get; }

		Gdk.ModifierType DefaultModifier { get; }

		string Label { get; }

		int Ordinal { get; }

		/// <summary>The menu the item is under.</summary>
		string Parent { get; }

		/// <summary>The name of the menu item.</summary>
		string Path { get; }

		/// <summary>The kind of the shortcut ("UserInterfaceAction": a menu item).</summary>
		string Type { get; }
	}
}
