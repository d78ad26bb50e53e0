using System.Linq;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Presentation.OS;

namespace Warehouse.Presentation
{
	public partial class FrmMain
	{
		public const string KeyShortcutsPath = "/Warehouse/Component/KeyShortcuts";

		private ICustomKeyShortcut [] keyShortcuts;

		/// <summary>
		/// The key's shortcut, if the key is one, activates its menu item (when the user may use it);
		/// true when it did.
		/// </summary>
		private bool RunKeyShortcut (Gdk.EventKey key)
		{
			keyShortcuts ??= AddinManager.GetExtensionObjects<ICustomKeyShortcut> (KeyShortcutsPath).OrderBy (s => s.Ordinal).ToArray ();
			Gdk.ModifierType modifiers = key.State & (Gdk.ModifierType.ControlMask | Gdk.ModifierType.ShiftMask);
			Gdk.Key pressed = (Gdk.Key) gdk_keyval_to_lower (key.KeyValue);
			ICustomKeyShortcut shortcut = keyShortcuts.FirstOrDefault (s => s.DefaultKey == pressed && s.DefaultModifier == modifiers);
			MenuItemBase item = shortcut == null ? null : MainMenu.FindMenuItem (shortcut.Path, true);
			if (item == null || !BusinessDomain.IsAllowed (shortcut.Path))
				return false;
			item.Activate ();
			return true;
		}

		[System.Runtime.InteropServices.DllImport ("libgtk-4.so.1")]
		private static extern uint gdk_keyval_to_lower (uint keyval);
	}
}
