/*
 * Registers Ctrl+B as the default key shortcut for the user-interface action whose path is the
 * cost recipe menu item added by BuildCostRecipeMenuLauncher.
 */
using System;
using System.Text;

using Gdk;

using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using App.Text;

namespace ProductionSetup
{
    [Extension("/Warehouse/Component/KeyShortcuts")]
    class ControlBShortcut : ICustomKeyShortcut
    {
        public Key DefaultKey
        {
            get { return Key.b; }
        }

        public Gdk.ModifierType DefaultModifier
        {
            get { return ModifierType.ControlMask; }
        }

        public string Label
        {
            get { return Translator.GetString("ITEM_CUSTOM_COST_RECIPE"); }
        }

        public int Ordinal
        {
			get {
				// Ordinal 0, the same value ControlMShortcut returns.
				return 0;
			}
        }

        public string Parent
        {
            get { return StringTable.GetString50(); }
        }

        public string Path
        {
            // This is the same string BuildCostRecipeMenuLauncher uses as its menu item name,
            // which ties the shortcut to that item.
            get { return StringTable.GetString498(); }
        }

        public string Type
        {
            get { return "UserInterfaceAction"; }
        }
    }
}
