/*
 * Adds a Kiosk item to the main menu and a matching node to the restriction tree when Initialize
 * runs, and wires the item's Activated event to OnActivated. Activating dismisses any preparing
 * toast and clears the item-image cache. It then brings forward a KioskScreen page already in the
 * main form's WorkBook, or adds a new one.
 */
using System;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component.WorkBook;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace Kiosk {
    /// <summary>
    /// Adds the kiosk menu entry and its restriction node, and opens the
    /// kiosk WorkBook page (returning reveals an open one).
    /// </summary>
    [Extension("/Warehouse/Presentation/Menu")]
    public class KioskMenuLauncher : IMenuLauncher {
        public void Initialize(FrmMain form) {
            if (form == null) {
                return;
            }
            // An item already in the menu means an earlier Initialize ran, so this returns before
            // creating anything, and the restriction check below is skipped as well.
            if (form.MainMenu.FindMenuItem(MenuIds.MenuKiosk, true) != null) {
                return;
            }
            MenuItemBase item = PresentationDomain.OSIntegration.CreateMenuItem(
                MenuIds.MenuKiosk,
                () => Translator.GetString("Kiosk"));
            item.SetImage(Resources.StringResources.GetString75());
            item.Activated += OnActivated;
            // A new menu id needs its restriction entry.
            if (BusinessDomain.RestrictionTree.FindNode(MenuIds.MenuKiosk) == null) {
                RestrictionNode node = new RestrictionNode(MenuIds.MenuKiosk,
                    () => Translator.GetString("Kiosk"));
                // The node goes after MenuRetail when the tree has it, else after MenuSalesTouch,
                // else after the id from the resource string.
                string anchor =
                    BusinessDomain.RestrictionTree.FindNode(MenuIds.MenuRetail) != null
                    ? MenuIds.MenuRetail
                    : (BusinessDomain.RestrictionTree.FindNode(MenuIds.MenuSalesTouch) != null
                        ? MenuIds.MenuSalesTouch : Resources.StringResources.GetString165());
                BusinessDomain.RestrictionTree.InsertAfter(anchor, node);
            }
            // The menu anchor only tries MenuRetail before the resource-string id; MenuSalesTouch
            // is not considered here.
            form.MainMenu.InsertAfter(
                form.MainMenu.FindMenuItem(MenuIds.MenuRetail, true) != null
                ? MenuIds.MenuRetail
                : Resources.StringResources.GetString165(),
                item, false);
        }

        public void OnActivated(object sender, EventArgs e) {
            KioskTicket.DismissPreparingToast();
            ItemImages.ClearCache();
            for (int i = 0;
                i < PresentationDomain.MainForm.WorkBook.PagesCount; i++) {
                WorkBookPage page =
                    PresentationDomain.MainForm.WorkBook.GetPageAt(i);
                // This is an exact type comparison, so a page of a KioskScreen subclass is not
                // reused; the first match wins.
                if (page.GetType() == typeof(KioskScreen)) {
                    PresentationDomain.MainForm.WorkBook.CurrentPage = page;
                    return;
                }
            }
            PresentationDomain.MainForm.AddNewPage(new KioskScreen());
        }
    }
}
