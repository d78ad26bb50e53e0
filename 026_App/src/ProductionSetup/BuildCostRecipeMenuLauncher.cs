/*
 * Add-in menu extension that adds a cost recipe menu item to the main form, which opens
 * BuildCostRecipeDialog, and registers a matching restriction node that restricts Operator users.
 * Initialize does nothing when the item already exists, so running it again adds no duplicates.
 * StartCostRecipe checks the trial license, asks before closing any open pages, and only then
 * shows the dialog and rebuilds the startup page.
 */
using System;
using System.Text;

using Gtk;

using ValtaTro.Addins;
using Warehouse.Component;
using Warehouse.Presentation.OS;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Business.Entities;
using Warehouse.Business;
using Warehouse.Business.Licensing;
using App.Export;
using App.Text;

namespace ProductionSetup
{
    [Extension("/Warehouse/Presentation/Menu")]
    public class BuildCostRecipeMenuLauncher : IMenuLauncher
    {

        public void Initialize(FrmMain form)
        {

            if (form == null)
            {
                return;
            }


            var image = StringTable.GetString497();
            
            var menu = form.MainMenu.FindMenuItem (StringTable.GetString498(), true);

            // An item already found under this name means the launcher has run before, so neither
            // the menu item nor the restriction node is added again.
            if (menu != null)
            {
                return;
            }

            
            menu = PresentationDomain.OSIntegration.CreateMenuItem 
            (StringTable.GetString498(), GetMenuLabel);

			menu.SetImage(image);

			menu.Activated += delegate(object sender, EventArgs e) {

                StartCostRecipe (form);
            };

            form.MainMenu.InsertAfter(StringTable.GetString34(), menu);
            // The node is restricted by default for Operator, and SetRestriction then marks it
            // Restricted for Operator explicitly as well.
            RestrictionNode restrictionNode = new RestrictionNode
            (
                StringTable.GetString498(), 
                GetMenuLabel
            )
            .RestrictByDefaultFor(UserAccessLevel.Operator);

			restrictionNode.SetRestriction (UserAccessLevel.Operator, StringTable.GetString498(), UserRestrictionState.Restricted);

			BusinessDomain.RestrictionTree.InsertAfter(StringTable.GetString34(), new RestrictionNode[] { restrictionNode });


        }

        public static void StartCostRecipe (FrmMain form)
        {
            BackOfficeLicenseConsumer licenseConsumer = new BackOfficeLicenseConsumer();
            if (licenseConsumer.Status == LicenseConsumerStatus.FreeTrialExpired)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString35()), Warehouse.Business.ErrorSeverity.Warning, null, Warehouse.Business.MessageButtons.OK);
                return;
            }

            // With pages open, the user must confirm, and all pages must actually close. A No
            // answer or a failed CloseAllPages aborts before the dialog opens.
            if (form.WorkBook.PagesCount > 0)
            {
                if (Warehouse.Presentation.Dialogs.Message.ShowDialog(Translator.GetString(StringTable.GetString534()), null, Translator.GetString(StringTable.GetString535()), StringTable.GetString536(), Warehouse.Business.MessageButtons.YesNo) != ResponseType.Yes)
                {
                    return;
                }

                if (!form.CloseAllPages(false))
                {
                    return;
                }
            }

            ShowBuildCostRecipe();
            // The startup page is rebuilt after the dialog because any open pages were closed
            // above.
            PresentationDomain.MainForm.InitializeStartupPage();
        }

        public static void ShowBuildCostRecipe()
        {
            new BuildCostRecipeDialog().Run();
        }

        internal static string GetMenuLabel()
        {
            return Translator.GetString ("ITEM_CUSTOM_COST_RECIPE");
        }

    }
}
