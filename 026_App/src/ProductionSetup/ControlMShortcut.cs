/*
 * Registers Ctrl+M as the default key shortcut for the user-interface action whose path matches
 * the menu item added by PrintServerMenuLauncher, which opens PrintServerDialog3.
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
    class ControlMShortcut : ICustomKeyShortcut
    {
        public Key DefaultKey
        {
            get { return Key.m; }
        }

        public Gdk.ModifierType DefaultModifier
        {
            get { return ModifierType.ControlMask; }
        }

        public string Label
        {
            // The label comes from Translator with two string-table arguments rather than a fixed
            // key.
            get { return Translator.GetString(StringTable.GetString479(), StringTable.GetString37()); }
        }

        public int Ordinal
        {
            get { return 0; }
        }

        public string Parent
        {
            get { return StringTable.GetString50(); }
        }

        public string Path
        {
            // This matches the name PrintServerMenuLauncher gives its menu item, so the shortcut
            // triggers that item.
            get { return StringTable.GetString478(); }
        }

        public string Type
        {
            get { return "UserInterfaceAction"; }
        }
    }
}
