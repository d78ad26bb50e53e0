/*
 * Five report types each set a translated name, filters and a sort order in their constructor,
 * then pass the incoming query unchanged to a matching report method on
 * BusinessDomain.DataAccessProvider. Two extension classes plug the member desk into the host
 * shell. The startup page points at MemberDeskPage. The menu launcher, on Initialize, registers
 * ribbon hints and contextual tabs. It then adds a menu item and, if missing, a restriction
 * subtree placed after the first anchor key it finds. Activating the item focuses an open
 * MemberDeskPage or opens a new one.
 */
using System;
using App.Strings;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Reporting;
using Warehouse.Component.WorkBook;
using Warehouse.Data;
using Warehouse.Presentation;

namespace App.Gym
{
    /// <summary>
    /// Lists memberships filtered by partner name, last name, contact code and a state choice,
    /// sorted by expiry, then partner name, then contact code.
    /// </summary>
    public class ReservationMembershipsReport : ReportQueryBase
    {
        public ReservationMembershipsReport() : base()
        {
            Name = Translator.GetString(StringTable.GetString1073());
            AppendFilter(new FilterFind(true, true, DataFilterLabel.PartnerName, DataField.PartnerName));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.PartnerLastName, DataField.PartnerLastName));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.ContactCode, DataField.ContactCode));
            // The state filter holds one of the integer keys from GetStateChoices and applies it
            // to DataField.Membership.
            AppendFilter(new FilterChoose(true, true, GetStateChoices(), DataFilterLabel.MembershipState, DataField.Membership));
            AppendOrder(new Order(DataField.MembershipExpiry, DataField.PartnerName, DataField.ContactCode));
        }

        /// <summary>
        /// Builds a new four-entry array with keys -1, 1, 2 and 3; there is no 0 entry, and each
        /// label is translated when this runs.
        /// </summary>
        private static System.Collections.Generic.KeyValuePair<int, string>[] GetStateChoices()
        {
            return new System.Collections.Generic.KeyValuePair<int, string>[] {
                new System.Collections.Generic.KeyValuePair<int, string>(-1, Translator.GetString(StringTable.GetString372())),
                new System.Collections.Generic.KeyValuePair<int, string>(1, Translator.GetString(StringTable.GetString573())),
                new System.Collections.Generic.KeyValuePair<int, string>(2, Translator.GetString(StringTable.GetString373())),
                new System.Collections.Generic.KeyValuePair<int, string>(3, Translator.GetString(StringTable.GetString920()))
            };
        }

        /// <summary>
        /// The query carries the filter and order values set up in the constructor; interpreting
        /// them is left entirely to the provider.
        /// </summary>
        public override DataQueryResult ExecuteReport(DataQuery x)
        {
            return BusinessDomain.DataAccessProvider.ReportResvMemberships(x);
        }
    }

    public class ReservationOverdueReport : ReportQueryBase
    {
        public ReservationOverdueReport() : base()
        {
            Name = Translator.GetString(StringTable.GetString1074());
            AppendFilter(new FilterFind(true, true, DataFilterLabel.PartnerName, DataField.PartnerName));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.PartnerLastName, DataField.PartnerLastName));
            AppendFilter(new FilterFind(false, true, DataFilterLabel.ContactCode, DataField.ContactCode));
            // Direction is set on the whole Order object, whose first field is
            // MembershipOverdueDays, then partner name and expiry.
            AppendOrder(new Order(DataField.MembershipOverdueDays, DataField.PartnerName, DataField.MembershipExpiry) { Direction = SortDirection.Descending });
        }

        public override DataQueryResult ExecuteReport(DataQuery x)
        {
            return BusinessDomain.DataAccessProvider.ReportResvOverdue(x);
        }
    }

    public class ReservationRetentionReport : ReportQueryBase
    {
        /// <summary>
        /// The same two-element array is handed to the provider on every run of this report.
        /// </summary>
        private static readonly int[] periods = new int[] { 3, 6 };

        public ReservationRetentionReport() : base()
        {
            Name = Translator.GetString(StringTable.GetString1075());
            AppendFilter(new FilterFind(false, false, DataFilterLabel.ContactCode, DataField.ContactCode));
            AppendOrder(new Order(DataField.RetentionCohort, DataField.RetentionMonth));
        }

        public override DataQueryResult ExecuteReport(DataQuery x)
        {
            // BusinessDomain.Today is read at each execution, so the same filters can give
            // different rows on different days.
            return BusinessDomain.DataAccessProvider.ReportResvRetention(x, BusinessDomain.Today, periods);
        }
    }

    public class ReservationRevenueReport : ReportQueryBase
    {
        public ReservationRevenueReport() : base()
        {
            Name = Translator.GetString(StringTable.GetString1076());
            // Revenue is filtered by a date range on DocumentDate and grouped in order by revenue
            // month, then source.
            AppendFilter(new FilterDateRange(true, false, DataFilterLabel.DocumentDate, DataField.DocumentDate));
            AppendOrder(new Order(DataField.ResvRevenueMonth, DataField.ResvRevenueSource));
        }

        public override DataQueryResult ExecuteReport(DataQuery x)
        {
            return BusinessDomain.DataAccessProvider.ReportResvRevenue(x);
        }
    }

    public class ReservationStaffCommissionsReport : ReportQueryBase
    {
        public ReservationStaffCommissionsReport() : base()
        {
            Name = Translator.GetString(StringTable.GetString1077());
            // Unlike the revenue report, this filter is a date-and-time range, applied to
            // BookingStart.
            AppendFilter(new FilterDateTimeRange(true, false, DataFilterLabel.BookingStart, DataField.BookingStart));
            AppendFilter(new FilterFind(true, true, DataFilterLabel.StaffName, DataField.StaffName));
            AppendOrder(new Order(DataField.StaffName, DataField.CommissionService, DataField.CommissionDate));
        }

        public override DataQueryResult ExecuteReport(DataQuery x)
        {
            return BusinessDomain.DataAccessProvider.ReportResvStaffCommissions(x);
        }
    }

    /// <summary>
    /// Registered at the workbook extension path; the base constructor receives the title and the
    /// page type to open at startup.
    /// </summary>
    [Extension("/Warehouse/Presentation/WorkBook")]
    public class WorkBookStartupPage : StartupPage
    {
        public WorkBookStartupPage() : base(MemberDisplay.Title, typeof(MemberDeskPage))
        {
        }
    }

    /// <summary>
    /// Registered at the menu extension path; all setup happens in Initialize.
    /// </summary>
    [Extension("/Warehouse/Presentation/Menu")]
    public class WorkBookMenuLauncher : IMenuLauncher
    {
        public void Initialize(FrmMain main)
        {
            // With no main form, nothing is configured, not even the ribbon hints.
            if (main == null) return;

            // Hints run before the duplicate check, so they are reapplied on every Initialize
            // call, even when the menu item already exists.
            ConfigureHints();
            // An existing item with this key ends setup here, which keeps a second call from
            // adding a duplicate item or touching the restriction tree.
            if (main.MainMenu.FindMenuItem(StringTable.GetString424(), true) != null) return;

            // The label is passed as a delegate reading MemberDisplay.Title rather than as a fixed
            // string.
            Warehouse.Presentation.OS.MenuItemBase mitReservations = PresentationDomain.OSIntegration.CreateMenuItem(StringTable.GetString424(), () => MemberDisplay.Title);
            mitReservations.SetImage(StringTable.GetString408());
            mitReservations.Activated += ActivateWorkBookPage;

            // The anchor is the first of Kiosk, Retail or SalesTouch present in the tree, else a
            // fallback key; for example, with Kiosk absent and Retail present, the subtree goes
            // after Retail.
            if (BusinessDomain.RestrictionTree.FindNode(StringTable.GetString424()) == null)
            {
                RestrictionNode nodeReservations = GymAccessRestrictions.CreateRestrictionTree();
                string anchor = BusinessDomain.RestrictionTree.FindNode(MenuKeys.MenuKiosk) != null
                    ? MenuKeys.MenuKiosk
                    : (BusinessDomain.RestrictionTree.FindNode(MenuKeys.MenuRetail) != null
                        ? MenuKeys.MenuRetail
                        : (BusinessDomain.RestrictionTree.FindNode(MenuKeys.MenuSalesTouch) != null
                            ? MenuKeys.MenuSalesTouch
                            : StringTable.GetString1078()));
                BusinessDomain.RestrictionTree.InsertAfter(anchor, nodeReservations);

                // This handler is subscribed only when the subtree was inserted in this call, and
                // the grant also runs at once below, so it applies now and on every later database
                // connection.
                BusinessDomain.DatabaseConnected += delegate(object sender, DatabaseConnectedArgs x) {
                    RepairMenuTreeNow();
                };
                RepairMenuTreeNow();
            }

            // The menu anchor chain checks Kiosk and Retail only, with no SalesTouch step, so menu
            // and restriction tree can anchor differently.
            string anchorMenu = main.MainMenu.FindMenuItem(MenuKeys.MenuKiosk, true) != null
                ? MenuKeys.MenuKiosk
                : (main.MainMenu.FindMenuItem(MenuKeys.MenuRetail, true) != null ? MenuKeys.MenuRetail : StringTable.GetString1078());
            main.MainMenu.InsertAfter(anchorMenu, mitReservations, false);
        }

        /// <summary>
        /// Grants one restriction key a one-element list of keys through GymAccessRestrictions.
        /// </summary>
        private static void RepairMenuTreeNow()
        {
            GymAccessRestrictions.GrantRestrictions(StringTable.GetString1079(), new string[] { StringTable.GetString217() });
        }

        /// <summary>
        /// Six ribbon hints are set, the first two with true and the other four with false. The
        /// first contextual group for MemberDeskPage lists the same six keys in the same order. The
        /// second lists three other keys. Group titles are delegates that translate when called.
        /// </summary>
        private static void ConfigureHints()
        {
            RibbonLayout.SetHint(StringTable.GetString415(), StringTable.GetString1080(), true);
            RibbonLayout.SetHint(StringTable.GetString421(), StringTable.GetString102(), true);
            RibbonLayout.SetHint(StringTable.GetString422(), StringTable.GetString1081(), false);
            RibbonLayout.SetHint(StringTable.GetString414(), StringTable.GetString57(), false);
            RibbonLayout.SetHint(StringTable.GetString420(), StringTable.GetString1082(), false);
            RibbonLayout.SetHint(StringTable.GetString423(), StringTable.GetString269(), false);

            RibbonContextualTabs.Register(typeof(MemberDeskPage),
                new RibbonContextGroup(() => Translator.GetString(StringTable.GetString1145()), new string[] {
                    StringTable.GetString415(),
                    StringTable.GetString421(),
                    StringTable.GetString422(),
                    StringTable.GetString414(),
                    StringTable.GetString420(),
                    StringTable.GetString423() }),
                new RibbonContextGroup(() => Translator.GetString(StringTable.GetString1146()), new string[] {
                    StringTable.GetString1083(),
                    StringTable.GetString1084(),
                    StringTable.GetString1085() }));
        }

        /// <summary>
        /// Scans pages in order and compares exact types, so a subclass of MemberDeskPage is not
        /// matched. The first match becomes current. Only when none matches is a new page added.
        /// </summary>
        public void ActivateWorkBookPage(object sender, EventArgs args)
        {
            for (int i = 0; i < PresentationDomain.MainForm.WorkBook.PagesCount; i++)
            {
                WorkBookPage wbp = PresentationDomain.MainForm.WorkBook.GetPageAt(i);
                if (wbp.GetType() == typeof(MemberDeskPage))
                {
                    PresentationDomain.MainForm.WorkBook.CurrentPage = wbp;
                    return;
                }
            }
            PresentationDomain.MainForm.AddNewPage(new MemberDeskPage());
        }
    }
}
