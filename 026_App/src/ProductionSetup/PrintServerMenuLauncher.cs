/*
 * Adds a menu item that opens PrintServerDialog3, placed after the same anchor as the other
 * launchers. It registers a restriction node that restricts Operator users by default. Initialize
 * returns early if the item already exists. After the dialog closes, OpenPrintServer refreshes the
 * main form's title and status bar and saves the application configuration.
 */
using System;
using System.Text;

using ValtaTro.Addins;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;
using Warehouse.Business;
using App.Export;
using App.Text;

namespace ProductionSetup
{
    [Extension("/Warehouse/Presentation/Menu")]
    public class PrintServerMenuLauncher : IMenuLauncher
    {

        public void Initialize(FrmMain form)
        {

            if (form == null)
            {
                return;
            }


            string ICON_CUSTOM_COST_RECIPE = "Risorse/Transfer.png";
            
            
            // An item found under this name means the menu was already extended, and returning
            // here avoids a duplicate item and restriction node.
            var menu = form.MainMenu.FindMenuItem (StringTable.GetString478(), true);

            if (menu != null)
            {
                return;
            }


            menu = PresentationDomain.OSIntegration.CreateMenuItem (StringTable.GetString478(), GetMenuLabel);

			menu.SetImage (ICON_CUSTOM_COST_RECIPE);

			menu.Activated += delegate(object sender, EventArgs e) { 
                
                OpenPrintServer (form);
            };

            form.MainMenu.InsertAfter(StringTable.GetString34(), menu);
            RestrictionNode restrictionNode = new RestrictionNode(StringTable.GetString478(), GetMenuLabel).RestrictByDefaultFor(UserAccessLevel.Operator);
            BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString34(), new RestrictionNode[] { restrictionNode });


        }

        public static void OpenPrintServer(FrmMain form)
        {
            // The refresh and the save that follow happen whether the dialog ended with OK or
            // Cancel.
            new PrintServerDialog3().Run();
            form.RefreshTitleAndStatusBar (true);
            BusinessDomain.AppConfiguration.Save ();
        }

        internal static string GetMenuLabel()
        {
            return Translator.GetString (StringTable.GetString570());
        }

    }

}
