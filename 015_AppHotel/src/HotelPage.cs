using System;
using System.Collections.Generic;
using Warehouse.Business.Display;
using Warehouse.Business.Resv;
using Warehouse.Presentation;

namespace App.Hotel
{
    // The unit's own workbook page: the desk, the occupancy rack, the rooms' live
    // state and the housekeeping history.
    public class HotelPage : WbpBase
    {
        private readonly Gtk.Stack stack;
        private readonly ArrivalsPanel desk;
        private readonly HotelRackPanel rack;
        private readonly HotelBoardPanel rooms;
        private readonly RoomBoard housekeeping;
        private bool switching;

        public override string PageTitle => StayLabels.Title;
        protected override string PageDescription => "Accommodation";
        protected override bool PersistGridsState => false;

        private readonly Dictionary<string, Gtk.ToggleButton> navs;

        private void ShowSection (string name)
        {
            // The flag keeps the nav toggle handlers from reacting to the state changes made here.
            switching = true;
            foreach (KeyValuePair<string, Gtk.ToggleButton> nav in navs)
                nav.Value.Active = nav.Key == name;
            switching = false;

            // The section is switched first and then reloaded, so its data is fresh each time it
            // is shown.
            stack.VisibleChildName = name;
            if (name == Resources.StringPool.GetString466 ())
                desk.Refresh ();
            else if (name == Resources.StringPool.GetString467 ())
                rack.Reload ();
            else if (name == Resources.StringPool.GetString468 ())
                rooms.Reload ();
            else if (name == Resources.StringPool.GetString469 ())
                housekeeping.Reload ();
        }

        public override void OnPageAdding ()
        {
            base.OnPageAdding ();
            // Paired with Deactivate in OnPageClose. The customer screen is active only while the
            // page is open.
            CustomerScreen.Activate ();
        }

        protected override void OnPageClose ()
        {
            // Housekeeping is stopped before the base close runs.
            housekeeping.Stop ();
            CustomerScreen.Deactivate ();
            base.OnPageClose ();
        }

        private static readonly Dictionary<string, string> SectionPermissions = new Dictionary<string, string> {
            { Resources.StringPool.GetString466 (), Resources.StringPool.GetString180 () },
            { Resources.StringPool.GetString467 (), Resources.StringPool.GetString181 () },
            { Resources.StringPool.GetString468 (), Resources.StringPool.GetString182 () },
            { Resources.StringPool.GetString469 (), Resources.StringPool.GetString183 () }
        };

        /// <summary>
        /// Each change handler reloads the three other sections. This keeps every view consistent
        /// after an edit in any one of them.
        /// </summary>
        private void OnDeskChanged (object sender, EventArgs e)
        {
            rack.Reload ();
            rooms.Reload ();
            housekeeping.Reload ();
        }

        private void OnRackChanged (object sender, EventArgs e)
        {
            desk.Refresh ();
            rooms.Reload ();
            housekeeping.Reload ();
        }

        private void OnRoomsChanged (object sender, EventArgs e)
        {
            desk.Refresh ();
            rack.Reload ();
            housekeeping.Reload ();
        }

        private void OnHousekeepingChanged (object sender, EventArgs e)
        {
            desk.Refresh ();
            rack.Reload ();
            rooms.Reload ();
        }

        // Opens the rack on the stay's arrival day, when the rack is available.
        private void ShowStayInRack (object sender, StayInfo stay)
        {
            // A hidden rack nav means the rack is unavailable, so the request is ignored instead
            // of forcing the section open.
            if (!navs[Resources.StringPool.GetString467 ()].Visible)
                return;

            ShowSection (Resources.StringPool.GetString467 ());
            rack.SelectStay (stay.Id, stay.ArrivalDay);
        }

        private bool IsSectionVisible (string name)
        {
            return navs[name].Visible;
        }

        private sealed class TabButtonHandler
        {
            public Gtk.Stack icons;
            public Gtk.ToggleButton button;
            public HotelPage Owner;
            public string name;

            // A nav button can't be switched off by hand while its section is shown.
            internal void OnNavToggled (object sender, EventArgs e)
            {
                // The icon follows the button state even during programmatic switches.
                icons.VisibleChildName = button.Active ? Resources.StringPool.GetString477 () : Resources.StringPool.GetString476 ();
                if (Owner.switching)
                    return;

                // Clicking the active nav turns it back on, so one section always stays selected.
                if (!button.Active) {
                    if (Owner.stack.VisibleChildName == name) {
                        Owner.switching = true;
                        button.Active = true;
                        Owner.switching = false;
                    }
                    return;
                }

                Owner.ShowSection (name);
            }
        }
    }
}
