/*
 * Adds five hotel reports to the application at start-up, chained one after another. The first
 * goes after an anchor key chosen by whether a pooled key exists in the reports tree. Each later
 * report goes after the one before it, so the calls must stay in this order. For every report,
 * EnsureReport adds a report node, a restriction node and a main-menu item, each only when its key
 * is not yet present, so running it again adds nothing twice.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using ValtaTro.Addins;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace App.Hotel
{
    [Extension("/Warehouse/Presentation/Menu")]
    public class ReportMenuLauncher : IMenuLauncher
    {
        public const string MenuStays = "mnuRepHotelStays";
        public const string MenuOccupancy = "mnuRepHotelOccupancy";
        public const string MenuFolioCharges = "mnuRepHotelFolioCharges";
        public const string MenuHousekeeping = "mnuRepHotelHousekeeping";
        public const string MenuOccupancyByDay = "mnuRepHotelOccupancyByDay";

        //Implementations of IMenuLauncher
        public void Initialize(FrmMain parentForm)
        {
            // Without a form nothing is registered, not even the tree nodes.
            if (parentForm == null) return;
            // If the first pooled key is missing from the reports tree, the second is used as the
            // anchor instead.
            var anchor = PresentationDomain.ReportsTree.FindNode(Resources.StringPool.GetString166()) != null
                ? Resources.StringPool.GetString166()
                : Resources.StringPool.GetString167();
            EnsureReport(parentForm, anchor,
                MenuStays, typeof(ResvStaysReport), () => Translator.GetString("Stays"));
            EnsureReport(parentForm, MenuStays,
                MenuOccupancy, typeof(OccupancyReport), () => Translator.GetString("Occupancy"));
            EnsureReport(parentForm, MenuOccupancy,
                MenuFolioCharges, typeof(FolioChargesReport), () => Translator.GetString("Folio charges"));
            EnsureReport(parentForm, MenuFolioCharges,
                MenuHousekeeping, typeof(HousekeepingReport), () => Translator.GetString("Housekeeping"));
            EnsureReport(parentForm, MenuHousekeeping,
                MenuOccupancyByDay, typeof(OccupancyByDayReport), () => Translator.GetString("Occupancy by day"));
        }

        /// <summary>
        /// The three checks are independent. For example, if the report and restriction nodes
        /// already exist but the menu item does not, only the menu item is added.
        /// </summary>
        static void EnsureReport(FrmMain parentForm, string afterKey, string key, Type reportType, Func<string> label)
        {
            if (PresentationDomain.ReportsTree.FindNode(key) == null)
                PresentationDomain.ReportsTree.InsertAfter(afterKey, new ReportEntryNode(key, reportType));

            if (BusinessDomain.RestrictionTree.FindNode(key) == null)
            {
                var node = new RestrictionNode(key, label)
                    .RestrictByDefaultFor(UserAccessLevel.Supervisor, UserAccessLevel.Supervisor);
                BusinessDomain.RestrictionTree.InsertAfter(afterKey, node);
            }

            // Returning here skips only the menu insertion; both tree insertions above have
            // already happened.
            if (parentForm.MainMenu.FindMenuItem(key, true) != null) return;
            var report = PresentationDomain.OSIntegration
                .CreateMenuItem(key, label)
                .OnActivated((sender, e) => PresentationDomain.CreateReport(sender, null, null, null));
            parentForm.MainMenu.InsertAfter(afterKey, report, false);
        }
    }
}
