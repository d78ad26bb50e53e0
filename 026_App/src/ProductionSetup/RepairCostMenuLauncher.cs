/*
 * Adds a repair-cost entry to the main menu as an add-in extension, together with a matching
 * access-restriction node. Initialize inserts both after an existing entry, and only on its first
 * call. Choosing the entry goes to OpenRepairCostDialog, which checks the license, asks before
 * closing open pages, runs the dialog and then rebuilds the startup page.
 */
using App.Export;
using App.Text;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;

namespace ProductionSetup;

[Extension("/Warehouse/Presentation/Menu")]
public class RepairCostMenuLauncher : IMenuLauncher
{
    public void Initialize(FrmMain f)
    {
        FrmMain frmMain = f;
        if (frmMain == null)
        {
            return;
        }

        // Initialize once.
        MenuItemBase menuItemBase = frmMain.MainMenu.FindMenuItem(StringTable.GetString510(), true);
        // An existing item with this key means an earlier call already inserted it, so returning
        // here keeps a single menu entry and a single restriction node.
        if (menuItemBase != null)
        {
            return;
        }

        MenuItemBase menuItemBase2 = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString510(), GetMenuLabel);
        menuItemBase2.SetImage(StringTable.GetString511());
        menuItemBase2.Activated += delegate
        {
            OpenRepairCostDialog(frmMain);
        };
        frmMain.MainMenu.InsertAfter(StringTable.GetString34(), menuItemBase2, false);

        // The node uses the same key and label delegate as the menu item, so the access rule
        // matches the entry. The Admin level is then set explicitly to Allow.
        RestrictionNode restrictionNode = new RestrictionNode(StringTable.GetString510(), GetMenuLabel).RestrictByDefaultFor(UserAccessLevel.Admin);
        restrictionNode.SetRestriction(UserAccessLevel.Admin, StringTable.GetString510(), UserRestrictionState.Allow);
        BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString34(), restrictionNode);
    }

    /// <summary>
    /// An invalid license shows an information message and stops. When pages are open, the user
    /// must answer Yes and CloseAllPages must succeed before the dialog runs. Because &amp;&amp;
    /// short-circuits, a No answer closes nothing.
    /// </summary>
    public static void OpenRepairCostDialog(FrmMain f)
    {
        BackOfficeLicenseConsumer u = new BackOfficeLicenseConsumer();

        if (u.Status == LicenseConsumerStatus.Invalid)
        {
            MessageError.ShowDialog(Translator.GetString(StringTable.GetString35()), ErrorSeverity.Information, null, MessageButtons.OK);
            return;
        }
        else if (f.WorkBook.PagesCount > 0)
        {
            if ((int)Message.ShowDialog(Translator.GetString(StringTable.GetString534()), null, Translator.GetString(StringTable.GetString535()), StringTable.GetString536(), MessageButtons.YesNo) == (int)Gtk.ResponseType.Yes && f.CloseAllPages(false))
            {
                new RepairCostDialog().Run();
                PresentationDomain.MainForm.InitializeStartupPage();
            }
        }
        else
        {
            new RepairCostDialog().Run();
            PresentationDomain.MainForm.InitializeStartupPage();
        }
    }

    /// <summary>
    /// The label is passed on as a delegate, so it is translated each time it is read.
    /// </summary>
    internal static string GetMenuLabel()
    {
        return Translator.GetString(StringTable.GetString512());
    }
}
