/*
 * Adds a main-menu item that opens the customer-screen dialog and registers a matching node in the
 * access restriction tree at the same position. Both take their title through the GetMenuTitle
 * delegate.
 */
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using ValtaTro.Addins;
using UI = App.Resources.StringTable;

namespace AccessRestrictions
{
    /// <summary>
    /// Adds the customer screen entry to the main menu after the devices entry, together with a matching
    /// restriction tree entry.
    /// </summary>
    [Extension("/Warehouse/Presentation/Menu")]
    public sealed class CustomerScreenMenuLauncher : IMenuLauncher
    {
        private const string RestrictionName = "mnuEditCustomerScreen";
        private const string InsertAfter = "mnuEditDevices";

        public void Initialize(FrmMain mainForm)
        {
            // Returns early when there is no main form, or when an item with this name is already
            // in the menu, so repeated initialization adds no duplicates.
            if (mainForm == null || mainForm.MainMenu.FindMenuItem(UI.GetString544(), true) != null)
                return;
            var item = PresentationDomain.OSIntegration.CreateMenuItem(UI.GetString544(), GetMenuTitle);
            item.Activated += (sender, x) =>
            {
                // Each activation builds a new dialog and destroys it after ShowModal returns, so
                // the dialog reads the current settings every time.
                var dialog = new CustomerScreenDialog();
                dialog.ShowModal();
                dialog.Destroy();
            };
            mainForm.MainMenu.InsertAfter(UI.GetString545(), item);
            // The restriction node uses the same name and title delegate and is restricted by
            // default for the Operator access level.
            BusinessDomain.RestrictionTree.InsertAfter(UI.GetString545(), new RestrictionNode(UI.GetString544(), GetMenuTitle).RestrictByDefaultFor(UserAccessLevel.Operator));
        }

        /// <summary>
        /// Returns the translated text of the title string.
        /// </summary>
        internal static string GetMenuTitle()
        {
            return Translator.GetString(UI.GetString546());
        }
    }
}
