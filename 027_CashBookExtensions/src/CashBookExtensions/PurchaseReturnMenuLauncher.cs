/*
 * Adds purchase-return entries to the main form's menu, restriction tree and reports tree, each
 * placed after its purchase-order counterpart. Initialize wires the main item to
 * OpenPurchaseReturnPage and the report item to RunReport, and it finishes by refreshing
 * restrictions. The page type y is focused if one is already open and created otherwise.
 */
using System;
using App;
using App.Localization;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Data.Calculator;
using Warehouse.Business;
using Warehouse.Business.Reporting;
using Warehouse.Business.Entities;
using Warehouse.Business.Parsing;
using Warehouse.Business.Documenting;
using Warehouse.Component;
using Warehouse.Component.Dialogs;
using Warehouse.Component.ListView;
using Warehouse.Component.Documenting;
using Warehouse.Component.WorkBook;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.Preview;
using Warehouse.Presentation.Documenting;

namespace CashBookExtensions
{
    public partial class PurchaseReturnMenuLauncher: IMenuLauncher
    {
        /// <summary>
        /// Returns without changes when no main form is given. Entries already present in the menu
        /// are reused, not created again.
        /// </summary>
        public void Initialize(FrmMain mainForm)
        {
            if(mainForm == null)
                return;

            OSIntegration osIntegration = PresentationDomain.OSIntegration;

            // Only when the menu lacks this item are the item and its restriction created. The
            // restriction is restricted by default for Operator, then allowed for Operator on this
            // item.
            MenuItemBase menuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuPurchaseReturn);
            if(menuItem == null)
            {
                menuItem = osIntegration.CreateMenuItem(MenuItems.MnuPurchaseReturn, () => GetMenuTitle());
                menuItem.SetImage(StringTable.GetString269());
                menuItem.Activated += OpenPurchaseReturnPage;
                mainForm.MainMenu.InsertAfter(MenuItems.MnuPurchaseOrder, menuItem);
                RestrictionNode restriction = new RestrictionNode(MenuItems.MnuPurchaseReturn, () => GetMenuTitle()).RestrictByDefaultFor(UserAccessLevel.Operator);
                restriction.SetRestriction(UserAccessLevel.Operator, MenuItems.MnuPurchaseReturn, UserRestrictionState.Allowed);
                BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuPurchaseOrder, restriction);
            }
            menuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuEditPurchaseReturn);
            // A restriction node found in the tree is reused. Either way, the node is inserted
            // only in the branch that also creates the edit menu item.
            RestrictionNode editRestriction = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuEditPurchaseReturn)
                                     ?? new RestrictionNode(MenuItems.MnuEditPurchaseReturn, () => GetMenuTitle());
            if(menuItem == null)
            {
                menuItem = osIntegration.CreateMenuItem(MenuItems.MnuEditPurchaseReturn, () => GetMenuTitle());
                menuItem.SetImage(StringTable.GetString269());
                menuItem.Activated += HandleMnuEditPurchaseReturnActivated;
                BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuEditPurchaseOrder, editRestriction);
                mainForm.MainMenu.InsertAfter(MenuItems.MnuEditPurchaseOrder, menuItem);
            }
            menuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuReprintPurchaseReturn);
            // Reprint follows the edit pattern and is placed after the purchase-order reprint
            // entries.
            RestrictionNode reprintRestriction = BusinessDomain.RestrictionTree.FindNode(MenuItems.MnuReprintPurchaseReturn)
                                     ?? new RestrictionNode(MenuItems.MnuReprintPurchaseReturn, () => GetMenuTitle());
            if(menuItem == null)
            {
                menuItem = osIntegration.CreateMenuItem(MenuItems.MnuReprintPurchaseReturn, () => GetMenuTitle());
                menuItem.SetImage(StringTable.GetString264());
                menuItem.Activated += HandleMnuReprintPurchaseReturnActivated;
                BusinessDomain.RestrictionTree.InsertAfter(MenuItems.MnuReprintPurchaseOrder, reprintRestriction);
                mainForm.MainMenu.InsertAfter(MenuItems.MnuReprintPurchaseOrder, menuItem);
            }

            OSIntegration reportIntegration = PresentationDomain.OSIntegration;
            ReportEntryNode reportNode = PresentationDomain.ReportsTree.FindNode(MenuItems.MnuRepPurchaseReturns);
            if(reportNode == null)
            {
                // The report id is bound to the PurchaseReturnsReport query type, and the node is
                // added only if missing.
                reportNode = new ReportEntryNode(MenuItems.MnuRepPurchaseReturns, typeof(PurchaseReturnsReport));
                PresentationDomain.ReportsTree.InsertAfter(MenuItems.MnuRepPurchaseOrder, reportNode);
            }
            MenuItemBase reportMenuItem = mainForm.MainMenu.FindMenuItem(MenuItems.MnuRepPurchaseReturns);
            if(reportMenuItem == null)
                reportMenuItem = reportIntegration.CreateMenuItem(MenuItems.MnuRepPurchaseReturns, () => string.Format(StringTable.GetString428(), GetMenuTitle()))
                                .OnActivated(RunReport);

            MenuItemBase reportItem = reportMenuItem;

            // This insertion runs whether the report item was found or just created.
            mainForm.MainMenu.InsertAfter(MenuItems.MnuRepPurchaseOrder, reportItem, true);
            mainForm.RefreshRestrictions();
        }

        public void OpenPurchaseReturnPage(object sender, EventArgs e)
        {
            for(int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
            {
                WorkBookPage page = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
                // Matches the exact type y only. The first match is focused and the method
                // returns, so a duplicate page is never added through this path.
                if(page.GetType() == typeof(y))
                {
                    PresentationDomain.MainForm.WorkBook.CurrentPage = page;
                    return;
                }
            }
            PresentationDomain.MainForm.AddNewPage(new y());
        }

        public void RunReport(object sender, EventArgs e)
        {
            // The clicked menu item is passed to CreateReport as sender.
            PresentationDomain.CreateReport(sender);
        }

        internal static string GetMenuTitle()
        {
            // This translated title labels every item and restriction node created above, and the
            // report title is formatted from it.
            return Translator.GetString(StringTable.GetString270());
        }
    }
}
