/*
 * Adds a menu item after a fixed anchor in the main menu. On activation it calls ShowItems with
 * the form. It returns early when the item already exists, and it registers a restriction node
 * without any default restriction.
 */
using System;

using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using App.Text;

namespace ProductionSetup
{
    [Extension("/Warehouse/Presentation/Menu")]
    public partial class ItemsMenuLauncher : IMenuLauncher
    {

        public void Initialize(FrmMain form)
        {

            if (form == null)
            {
                return;
            }

            // An existing item with this name means the launcher has already run, so the method
            // returns before adding anything.
            var menu = form.MainMenu.FindMenuItem (StringTable.GetString480(), true);

            if (menu != null)
            {
                return;
            }

            menu = PresentationDomain.OSIntegration.CreateMenuItem (StringTable.GetString480(), GetMenuLabel);

            menu.Activated += delegate(object sender, EventArgs e) {

                ShowItems (form);
            };

            form.MainMenu.InsertAfter(StringTable.GetString34(), menu);
            // Unlike the other launchers' nodes, this one is created without RestrictByDefaultFor,
            // so Operator users are not restricted by default.
            BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString34(), new RestrictionNode[] { new RestrictionNode(StringTable.GetString480(), GetMenuLabel) });

        }

        internal static string GetMenuLabel()
        {
            return Translator.GetString (StringTable.GetString485());
        }

    }
}
