/*
 * Adds a menu entry after the reports menu for setting the datetime from which close operations
 * are applied. Initialize creates the menu item and a restriction node of the same name.
 * Activating the item runs RunIfLicensed and then PromptCloseOperationsDate. That method reads the
 * current value from BusinessDomain, asks for a new one in a DateTimeDialog, and stores it only if
 * it is neither in the future nor earlier than the current value.
 */
using System;
using App.Text;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
    [ValtaTro.Addins.Extension("/Warehouse/Presentation/Menu")]
    public class MenuExtension : IMenuLauncher
    {
        public void Initialize(FrmMain mainForm)
        {
            // A null main form adds nothing.
            if (mainForm == null)
                return;

            string menuImage = StringTable.GetString388();
            // The item is looked up by name first. If it already exists, nothing is added, so
            // repeated Initialize calls create no second menu item or restriction node.
            Warehouse.Presentation.OS.MenuItemBase extensionsMenuItem = mainForm.MainMenu.FindMenuItem("CloseOperationsDatetimeMenuItem", true);
            if (extensionsMenuItem == null)
            {
                // The menu text is passed as a Func<string> delegate rather than a fixed string.
                extensionsMenuItem = Warehouse.Presentation.PresentationDomain.OSIntegration.CreateMenuItem(
                    "CloseOperationsDatetimeMenuItem",
                    (Func<string>) GetMenuText);

                extensionsMenuItem.SetImage(menuImage);
                extensionsMenuItem.Activated += (sender, e) => RunIfLicensed(mainForm);

                mainForm.MainMenu.InsertAfter("MenuReports", extensionsMenuItem, false);

                // A restriction node with the item's name is inserted after the reports node in
                // the restriction tree, matching the item's position in the menu.
                RestrictionNode rnode = new RestrictionNode("CloseOperationsDatetimeMenuItem",
                    (Func<string>) GetMenuText)
                    .RestrictByDefaultFor(new[] {default(UserAccessLevel)});
                rnode.SetRestriction(default(UserAccessLevel),
                    "CloseOperationsDatetimeMenuItem",
                    UserRestrictionState.Allowed);

                BusinessDomain.RestrictionTree.InsertAfter("MenuReports", new[] {rnode});
            }
        }
        public static void RunIfLicensed(FrmMain mainForm)
        {
            BackOfficeLicenseConsumer newInstall = new BackOfficeLicenseConsumer();
            // Only the Expired status blocks the prompt; any other license status goes on to it.
            if (newInstall.Status == Warehouse.Business.Licensing.LicenseConsumerStatus.Expired)
            {
                MessageError.ShowDialog(Translator.GetString(StringTable.GetString35()),
                                             ErrorSeverity.Error, null,
                                             MessageButtons.OK);
                return;
            }

            PromptCloseOperationsDate();
        }

        /// <summary>
        /// Sets the date from when when close operation are applied to entities.
        /// Works together with the technique of not recalculation the whole stock 
        /// of all product - operations instead are closed.
        /// </summary>
        public static void PromptCloseOperationsDate()
        {
            DateTime curDate = BusinessDomain.GetCloseOperationsDatetime();

            DateTimeDialog cdt = new DateTimeDialog(Translator.GetString("Set last execution datetime of Close operations", null)
                , curDate);

            // A Reject response reruns the same dialog. Any other response ends the loop, and
            // anything but Ok returns without a change.
            ResponseType result = ResponseType.Reject;
            do
            {
                result = cdt.Run();
            }
            while (result == ResponseType.Reject);

            if (result != ResponseType.Ok)
                return;

            // Any moment later than now is refused; for example, a time five minutes ahead shows
            // the message and nothing is saved.
            if ((cdt.Date).CompareTo(DateTime.Now) > 0)
            {
                Message.ShowDialog(Translator.GetString(StringTable.GetString28()), StringTable.GetString29(),
                    Translator.GetString("You cannot set last execution of Close operations in future", StringTable.GetString37()),
                    StringTable.GetString29(), MessageButtons.OK);
                return;
            }

            // A choice earlier than the stored value is refused, and the message shows that stored
            // value. A choice equal to the stored value passes and is written again.
            if (curDate.CompareTo(cdt.Date) > 0)
            {
                Message.ShowDialog(Translator.GetString(StringTable.GetString28()), StringTable.GetString29(),
                    string.Format(Translator.GetString("Prior date is {0}. Your date will result in long close operations period (one month is advisable)", StringTable.GetString37()), curDate),
                    StringTable.GetString29(), MessageButtons.OK);
                return;
            }

            BusinessDomain.SetCloseOperationsDatetime(cdt.Date);
        }

        internal static string GetMenuText()
        {
            return Translator.GetString("Set last execution datetime of Close operations", null);
        }
    }
}
