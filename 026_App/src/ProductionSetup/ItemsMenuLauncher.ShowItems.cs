using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace ProductionSetup
{
    public partial class ItemsMenuLauncher
    {
        /// <summary>Opens the list of the items (new, edit, delete), the items production is set up on.</summary>
        private static void ShowItems (FrmMain form)
        {
            using (ChooseEditItem dialog = new ChooseEditItem (false))
                dialog.Run ();
        }
    }
}
