/*
 * Registers ten gym reports in three places: the reports tree, the restriction tree and the main
 * menu. Initialize chains the entries, inserting the first after the reports menu and each later
 * one after the one before it, so they appear in call order. AddReport checks each place on its
 * own before inserting, so repeated calls do not add duplicates. The menu item's activation
 * handler calls PresentationDomain.CreateReport.
 */
using System;
using App.Strings;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Presentation;
using ValtaTro.Addins;

namespace App.Gym
{
    /// <summary>
    /// Adds the gym reports to the reports tree, the restriction tree and
    /// the main menu. Each menu item opens its report through
    /// PresentationDomain.CreateReport.
    /// </summary>
    [Extension("/Warehouse/Presentation/Menu")]
    public class GymReportMenuLauncher : IMenuLauncher
    {
        /// <summary>
        /// Each id serves as the reports-tree node id, the restriction node id and the menu item
        /// id, and it is also the anchor that the next report is inserted after.
        /// </summary>
        public const string MenuCheckins = "mnuRepGymCheckins";
        public const string MenuMemberships = "mnuRepGymMemberships";
        public const string MenuMembershipFlow = "mnuRepGymMembershipFlow";
        public const string MenuRetention = "mnuRepGymRetention";
        public const string MenuCheckinsByHour = "mnuRepGymCheckinsByHour";
        public const string MenuClassAttendance = "mnuRepGymClassAttendance";
        public const string MenuRevenue = "mnuRepGymRevenue";
        public const string MenuOverdue = "mnuRepGymOverdue";
        public const string MenuInactive = "mnuRepGymInactive";
        public const string MenuStaffCommissions = "mnuRepGymStaffCommissions";

        public void Initialize(FrmMain x)
        {
            // Without a main form nothing is registered, not even the two tree entries, which do
            // not need the form themselves.
            if (x == null) return;
            // Each later call uses the previous id as its anchor, so moving or removing one call
            // changes where the reports after it land.
            AddReport(x, StringTable.GetReportsMenu(), MenuCheckins, typeof(CheckinsReport), () => Translator.GetString(StringTable.GetCheckinsReportTitle(), null));
            AddReport(x, MenuCheckins, MenuMemberships, typeof(ReservationMembershipsReport), () => Translator.GetString(StringTable.GetMembershipsReportTitle(), null));
            AddReport(x, MenuMemberships, MenuMembershipFlow, typeof(MembershipFlowReport), () => Translator.GetString(StringTable.GetMembershipFlowReportTitle(), null));
            AddReport(x, MenuMembershipFlow, MenuRetention, typeof(ReservationRetentionReport), () => Translator.GetString(StringTable.GetRetentionReportTitle(), null));
            AddReport(x, MenuRetention, MenuCheckinsByHour, typeof(CheckinsByHourReport), () => Translator.GetString(StringTable.GetCheckinsByHourReportTitle(), null));
            AddReport(x, MenuCheckinsByHour, MenuClassAttendance, typeof(ClassAttendanceReport), () => Translator.GetString(StringTable.GetClassAttendanceReportTitle(), null));
            AddReport(x, MenuClassAttendance, MenuRevenue, typeof(ReservationRevenueReport), () => Translator.GetString(StringTable.GetRevenueReportTitle(), null));
            AddReport(x, MenuRevenue, MenuOverdue, typeof(ReservationOverdueReport), () => Translator.GetString(StringTable.GetOverdueReportTitle(), null));
            AddReport(x, MenuOverdue, MenuInactive, typeof(InactiveMembersReport), () => Translator.GetString(StringTable.GetInactiveReportTitle(), null));
            AddReport(x, MenuInactive, MenuStaffCommissions, typeof(ReservationStaffCommissionsReport), () => Translator.GetString(StringTable.GetStaffCommissionsReportTitle(), null));
        }

        /// <summary>
        /// Inserts the report's tree node, its restriction node and its menu
        /// item right after <paramref name="anchor"/>. The guards make this
        /// safe against a second pass over the same menu.
        /// </summary>
        static void AddReport(FrmMain x, string anchor, string id, Type report, Func<string> title)
        {
            // The three registrations are checked independently, so an entry left half-registered
            // by an earlier pass gets completed rather than skipped.
            if (PresentationDomain.ReportsTree.FindNode(id) == null)
                PresentationDomain.ReportsTree.InsertAfter(anchor, new ReportEntryNode(id, report));
            if (BusinessDomain.RestrictionTree.FindNode(id) == null)
            {
                // The restriction title uses the same delegate as the menu item, so both read the
                // translated text when it is shown.
                RestrictionNode node = new RestrictionNode(id, title).RestrictByDefaultFor(UserAccessLevel.PortalOnly, UserAccessLevel.PortalOnly);
                BusinessDomain.RestrictionTree.InsertAfter(anchor, node);
            }
            // This check comes last and returns early only for the menu; the two tree insertions
            // above have already run by then.
            if (x.MainMenu.FindMenuItem(id, true) != null) return;
            Warehouse.Presentation.OS.MenuItemBase item = PresentationDomain.OSIntegration.CreateMenuItem(id, title)
                .OnActivated((o, ex) => PresentationDomain.CreateReport(o, null, null, null));
            x.MainMenu.InsertAfter(anchor, item, false);
        }
    }
}
