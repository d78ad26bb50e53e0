/*
 * Adds a Feedback entry to the main menu, placed after the help-documentation item; choosing it
 * opens the feedback dialog. The entry is also registered in the restriction tree under the same
 * name and label.
 */
using System;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace Feedback
{
    [Extension("/Warehouse/Presentation/Menu")]
    public class FeedbackLauncher : IMenuLauncher
    {
        public void Initialize (FrmMain mainForm)
        {
            // Passing a delegate means the label is translated whenever it is read, not once at
            // startup.
            Func<string> TranslatorFunc = delegate { return Translator.GetString("Feedback"); };

            if (mainForm == null)
                return;

            // Do we need to create a new menu for this menu launcher?
            string MenuImage = "Feedback.Resources.AppMain.png";

            MenuItemBase mnuFeedback = mainForm.MainMenu.FindMenuItem("mnuFeedback", true);

            // The item is created only when absent, so repeated Initialize calls add neither a
            // second menu item nor a second restriction node.
            if (mnuFeedback == null)
            {
                mnuFeedback = PresentationDomain.OSIntegration.CreateMenuItem("mnuFeedback", TranslatorFunc);
                mnuFeedback.SetImage(System.Reflection.Assembly.GetAssembly(GetType()), MenuImage);
                mnuFeedback.Activated += (sender, e) => { MenuActivated(mainForm); };

                mainForm.MainMenu.InsertAfter("mnuHelpDocumentation", mnuFeedback, false);
                BusinessDomain.RestrictionTree.InsertAfter("mnuHelpDocumentation", new RestrictionNode ("mnuFeedback", TranslatorFunc));
            }
        }

        public static void MenuActivated (FrmMain mainForm)
        {
            // Each activation builds a new dialog, which reloads the current error log.
            FeedbackDialog feedBack = new FeedbackDialog();
            feedBack.Run();
        }
    }
}
