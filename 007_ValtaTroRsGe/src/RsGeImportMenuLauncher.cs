/*
 * Adds an Operations menu item that opens the RS.GE purchase import dialog. The item is placed
 * after the deliveries item, and the same name is registered in the restriction tree. Initialize
 * does nothing when there is no main form or the item already exists, so a second call adds no
 * duplicate.
 */
using System;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace ValtaTro.RsGe
{
    /// <summary>
    /// Adds the "Purchase from RS.GE waybill..." item to the Operations menu,
    /// right below the deliveries item, and registers it with the restriction
    /// tree.
    /// </summary>
    [Extension("/Warehouse/Presentation/Menu")]
    public class RsGeImportMenuLauncher : IMenuLauncher
    {
        public const string RestrictionName = "mnuOperRsGeImport";

        public void Initialize(FrmMain mainForm)
        {
            Func<string> TranslatorFunc = () => Translator.GetString("Purchase from RS.GE waybill...");

            if (mainForm == null || mainForm.MainMenu.FindMenuItem(RestrictionName, true) != null)
                return;

            MenuItemBase menuItem = PresentationDomain.OSIntegration.CreateMenuItem(RestrictionName, TranslatorFunc);
            menuItem.SetImage("Purchase.png");
            menuItem.Activated += delegate (object sender, EventArgs e)
            {
                // The dialog opens only when purchase prices are allowed and credentials are
                // configured.
                if (PresentationDomain.CheckPurchasePricesDisabled() || !RsGeActions.CheckConfigured())
                    return;

                Action refresh;
                using (RsGeImportDialog dialog = new RsGeImportDialog())
                {
                    dialog.Run();
                    // AfterClose is read before the dialog is disposed and invoked afterwards, so
                    // any refresh runs once the dialog is gone.
                    refresh = dialog.AfterClose;
                }
                refresh?.Invoke();
            };

            mainForm.MainMenu.InsertAfter("mnuOperDeliveries", menuItem, false);

            BusinessDomain.RestrictionTree.InsertAfter("mnuOperDeliveries", new RestrictionNode(RestrictionName, TranslatorFunc));
        }
    }
}
