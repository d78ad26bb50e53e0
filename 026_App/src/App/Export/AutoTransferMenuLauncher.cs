/*
 * Adds a top-level menu entry to the main window, placed after the reports menu, and a matching
 * restriction node in the same position so access levels control whether the entry shows.
 * Initialize does this only when a main form is given and no item with that name already exists.
 * Activating the entry goes through OpenTransferDialog, which runs the transfer configuration
 * dialog and then refreshes the window and saves the application configuration. GetMenuTitle
 * supplies the translated label to both the menu item and the restriction node.
 */
using System.Data;
using ValtaTro.Addins;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using Warehouse.Business.Licensing;
using Warehouse.Presentation.ActionContexts;

namespace App.Export
{
    [Extension("/Warehouse/Presentation/Menu")]
    public class AutoTransferMenuLauncher : IMenuLauncher
    {
        public void Initialize(FrmMain mainForm)
        {
            if (mainForm != null)
            {
                string image = GlobalNorvivan.LocationGlade;

                // Looking the item up first stops a second Initialize call from adding a duplicate
                // entry.
                MenuItemBase norvivanMenuItem = mainForm.MainMenu.FindMenuItem(GlobalNorvivan.Norvivan, true);

                if (null == norvivanMenuItem)
                {
                    // The title is passed as a method, not a fixed string, so the menu item gets
                    // its label through GetMenuTitle.
                    norvivanMenuItem = PresentationDomain.OSIntegration.CreateMenuItem(GlobalNorvivan.Norvivan, GetMenuTitle);
                    norvivanMenuItem.SetImage(image);
                    norvivanMenuItem.Activated += delegate
                    {
                        OpenTransferDialog(mainForm);
                    };

                    norvivanMenuItem.SetRestriction(new UserRestriction(-1, GlobalNorvivan.Norvivan, UserRestrictionState.Visible));
                    // The new entry goes directly after the reports menu. The restriction node
                    // below is inserted at the same place, so the tree matches the menu.
                    mainForm.MainMenu.InsertAfter(GlobalNorvivan.ReportsMenu, norvivanMenuItem, false);

                    // The node uses the same name as the menu item, which ties the user-level
                    // restriction set on the item to this node.
                    RestrictionNode norvivanRestriction = new RestrictionNode(GlobalNorvivan.Norvivan,
                        GetMenuTitle).RestrictByDefaultFor(
                        UserAccessLevel.Operator);
                    norvivanRestriction.SetRestriction(UserAccessLevel.Operator, GlobalNorvivan.Norvivan,
                                                             UserRestrictionState.Visible);
                    BusinessDomain.RestrictionTree.InsertAfter(GlobalNorvivan.ReportsMenu, norvivanRestriction);
                }

            }
        }


        /// <summary>
        /// Opens the transfer configuration dialog.
        /// </summary>
        public static void OpenTransferDialog(FrmMain mainForm)
        {
            // Run returns only once the dialog has closed. The refresh and save that follow
            // therefore pick up any settings its OK handler wrote into AutoTransferSettings.
            new PrintServerDialog2().Run();
            mainForm.RefreshTitleAndStatusBar(true);
            // Saving is what persists the enable flag and interval. The dialog only sets them in
            // memory.
            BusinessDomain.AppConfiguration.Save(false);

        }

        internal static string GetMenuTitle()
        {
            return Translator.GetString(GlobalNorvivan.Norvivan);
        }
    }
}
