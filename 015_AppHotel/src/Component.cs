/*
 * Adds the hotel page to the workbook and a main-menu entry that opens it. HotelStartupPage
 * registers the page type with its title. HotelMenuLauncher.Initialize first sets the ribbon hints
 * and contextual tabs. It then builds the menu item, grafts the hotel's restriction subtree into
 * the shared tree once, and places the subtree and the menu item after the first known neighbour
 * that exists. Choosing the item runs OpenHotelPage, which brings an already open hotel page
 * forward instead of adding a second one.
 */
using System;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace App.Hotel
{
    // The page's workbook entry, like every other task page's.
    [Extension ("/Warehouse/Presentation/WorkBook")]
    public class HotelStartupPage : StartupPage
    {
        public HotelStartupPage () : base (StayLabels.Title, typeof (HotelPage)) { }
    }

    // Publishes the page in the main menu and its node in the restriction tree.
    [Extension ("/Warehouse/Presentation/Menu")]
    public partial class HotelMenuLauncher : IMenuLauncher
    {
        public void Initialize (FrmMain mainForm)
        {
            if (mainForm == null)
                return;

            // Hints are set on every call, before the duplicate check, so a repeated Initialize
            // refreshes them but still adds no second menu item.
            SetRibbonHints ();
            if (mainForm.MainMenu.FindMenuItem ("Hospedaje", true) != null)
                return;

            // The title is passed as a lambda, so it is read each time it is needed rather than
            // fixed at this point.
            MenuItemBase item = PresentationDomain.OSIntegration.CreateMenuItem ("Hospedaje",
                () => StayLabels.Title, Array.Empty<MenuItemBase> ());
            item.SetImage (Resources.StringPool.GetString455 ());
            item.Activated += OpenHotelPage;

            // The subtree is inserted only when its node is absent. This branch also hooks
            // DatabaseConnected, so restrictions reload after each connection, and it loads them
            // once right away.
            if (BusinessDomain.RestrictionTree.FindNode (HotelMenuNames.MenuHotel) == null) {
                string after = FindAnchor (name => BusinessDomain.RestrictionTree.FindNode (name) != null);
                BusinessDomain.RestrictionTree.InsertAfter (after, new RestrictionNode[] { HotelMenuNames.BuildHotelMenuTree () });
                BusinessDomain.DatabaseConnected += (sender, args) => RestrictionsFromDatabase ();
                RestrictionsFromDatabase ();
            }

            // The anchor is looked up again in the menu, because a name found in the restriction
            // tree need not exist among the menu items.
            string anchor = FindAnchor (name => mainForm.MainMenu.FindMenuItem (name, true) != null);
            mainForm.MainMenu.InsertAfter (anchor, item, false);
        }

        // The first of the known menu names that exists, or the fallback one.
        private static string FindAnchor (Func<string, bool> exists)
        {
            // Candidates are tried in this order, and the first one for which exists returns true
            // wins.
            foreach (string name in new[] {
                Resources.StringPool.GetString457 (),
                ChannelDialogs.MenuNames.MenuKiosk,
                ChannelDialogs.MenuNames.MenuRetail,
                ChannelDialogs.MenuNames.MenuSalesTouch }) {
                if (exists (name))
                    return name;
            }

            // The fallback is returned without being passed to exists.
            return Resources.StringPool.GetString458 ();
        }

        private static void SetRibbonHints ()
        {
            RibbonLayout.SetHint ("button_save", "OK, the stay is invoiced", true);
            RibbonLayout.SetHint ("button_new", "New", true);
            RibbonLayout.SetHint ("button_validate", "OK", false);
            RibbonLayout.SetHint ("button_info", "Booking", false);
            RibbonLayout.SetHint ("button_new_card", "New", false);

            // Group titles are lambdas, so Translator runs when a title is evaluated, not at
            // registration.
            RibbonContextualTabs.Register (typeof (HotelPage), new RibbonContextGroup[] {
                new RibbonContextGroup (() => Translator.GetString (Resources.StringPool.GetString527 ()),
                    new string[] { "button_save", "button_new", "button_validate", "button_info", "button_new_card" }),
                new RibbonContextGroup (() => Translator.GetString (Resources.StringPool.GetString528 ()),
                    new string[] { "button_panrom_0", "button_panrom_1", "button_panrom_2" })
            });
        }

        // Brings an open hotel page to the front, or opens a new one.
        public void OpenHotelPage (object sender, EventArgs e)
        {
            for (int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++) {
                var page = PresentationDomain.MainForm.WorkBook.GetPageAt (i);
                // Only an exact type match counts, so a subclass of HotelPage would not be reused.
                if (page.GetType () == typeof (HotelPage)) {
                    PresentationDomain.MainForm.WorkBook.CurrentPage = page;
                    return;
                }
            }

            PresentationDomain.MainForm.AddNewPage (new HotelPage ());
        }
    }
}
