/*
 * Builds the hotel workbook page: a side column of toggle buttons next to a crossfading stack that
 * holds four panels (desk, rack, rooms, housekeeping). ShowSection and each button's
 * TabButtonHandler share the switching flag, so button states set from code don't feed back into
 * navigation. Showing a section refreshes only that panel. A Changed event from any panel reloads
 * the other three, so all views follow one another's edits. Sections the user is restricted from
 * lose their buttons, and adding and closing the page turn the customer screen on and off as a
 * pair.
 */
using System;
using System.Collections.Generic;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Entities;
using Warehouse.Component;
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
        /// <summary>
        /// True while ShowSection or a handler sets button states from code; OnNavToggled then only
        /// swaps the icon and ignores the toggle.
        /// </summary>
        private bool switching;

        public override string PageTitle => StayLabels.Title;
        protected override string PageDescription => "Accommodation";
        protected override bool PersistGridsState => false;

        /// <summary>
        /// Maps each section name to its nav button. AddSection fills it, and it is read for
        /// activation, visibility and permission checks.
        /// </summary>
        private readonly Dictionary<string, Gtk.ToggleButton> navs;

        public HotelPage ()
        {
            AppTheme.Refresh ();
            RackStyles.ApplyTheme ();
            Gtk.Box shell = new Gtk.Box (Gtk.Orientation.Horizontal, 0) { Hexpand = true, Vexpand = true };
            Gtk.Box side = new Gtk.Box (Gtk.Orientation.Vertical, 6) { MarginTop = 16, MarginStart = 8 };
            shell.Append (side);
            stack = new Gtk.Stack { Hexpand = true, Vexpand = true, TransitionType = Gtk.StackTransitionType.Crossfade, TransitionDuration = 150u };
            shell.Append (stack);

            desk = new ArrivalsPanel ();
            rack = new HotelRackPanel ();
            rooms = new HotelBoardPanel ();
            housekeeping = new RoomBoard ();
            navs = new Dictionary<string, Gtk.ToggleButton> ();
            // Section names serve as stack child names and as navs keys. SectionPermissions uses
            // the same four names, so every key it looks up exists in navs.
            AddSection (side, desk, Resources.StringPool.GetString466 (), "layout-dashboard", Translator.GetString ("Desk"));
            AddSection (side, rack, Resources.StringPool.GetString467 (), "calendar", Translator.GetString ("Rack"));
            AddSection (side, rooms, Resources.StringPool.GetString468 (), "bed", Translator.GetString ("Rooms"));
            AddSection (side, housekeeping, Resources.StringPool.GetString469 (), "bucket", Translator.GetString ("Housekeeping"));

            desk.Changed += OnDeskChanged;
            desk.ShowInRack += ShowStayInRack;
            rack.Changed += OnRackChanged;
            rooms.Changed += OnRoomsChanged;
            housekeeping.Changed += OnHousekeepingChanged;

            Add (shell);
            // Visibility is set after ShowAll, so the permission check has the last word on which
            // buttons show.
            shell.ShowAll ();
            // A section the user may not open keeps its button hidden; the first one left opens.
            foreach (KeyValuePair<string, string> section in SectionPermissions)
                navs [section.Key].Visible = BusinessDomain.RestrictionTree.GetRestriction (section.Value) != UserRestrictionState.Restricted;
            // The loop takes the first visible button in the dictionary's enumeration. If every
            // section is restricted, ShowSection is never called and no panel is refreshed.
            foreach (KeyValuePair<string, Gtk.ToggleButton> nav in navs)
                if (IsSectionVisible (nav.Key)) {
                    ShowSection (nav.Key);
                    break;
                }
        }

        /// <summary>
        /// Each button gets a two-child icon stack, muted and primary, that OnNavToggled flips. A
        /// TabButtonHandler carries the section name, icons and owner the handler needs.
        /// </summary>
        private void AddSection (Gtk.Box side, Gtk.Widget panel, string name, string icon, string label)
        {
            stack.AddNamed (panel, name);
            Gtk.Stack icons = new Gtk.Stack ();
            icons.AddNamed (TablerIcons.Image (icon, AppTheme.InkMuted, 26), Resources.StringPool.GetString476 ());
            icons.AddNamed (TablerIcons.Image (icon, AppTheme.Primary, 26), Resources.StringPool.GetString477 ());
            Gtk.Box content = new Gtk.Box (Gtk.Orientation.Vertical, 4) { Halign = Gtk.Align.Center };
            content.Append (icons);
            content.Append (new Gtk.Label (label));
            Gtk.ToggleButton button = new Gtk.ToggleButton { Name = "nav" + name, Child = content };
            TabButtonHandler handler = new TabButtonHandler { icons = icons, button = button, Owner = this, name = name };
            button.Toggled += handler.OnNavToggled;
            navs [name] = button;
            side.Append (button);
        }

        private void ShowSection (string name)
        {
            // Setting Active fires Toggled on each button whose state changes. With the flag set,
            // the handler only swaps icons, so turning the target on cannot re-enter ShowSection,
            // and turning the old button off is not undone by the handler's guard.
            switching = true;
            foreach (KeyValuePair<string, Gtk.ToggleButton> nav in navs)
                nav.Value.Active = nav.Key == name;
            switching = false;

            stack.VisibleChildName = name;
            // Only the panel now shown is refreshed: the desk through Refresh, the other three
            // through Reload.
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
            // Paired with CustomerScreen.Deactivate in OnPageClose.
            CustomerScreen.Activate ();
        }

        protected override void OnPageClose ()
        {
            // The housekeeping board is stopped and the customer screen released before the base
            // close runs.
            housekeeping.Stop ();
            CustomerScreen.Deactivate ();
            base.OnPageClose ();
        }

        /// <summary>
        /// Maps each section name to the restriction node checked in the constructor. A section
        /// counts as allowed unless its state is Restricted.
        /// </summary>
        private static readonly Dictionary<string, string> SectionPermissions = new Dictionary<string, string> {
            { Resources.StringPool.GetString466 (), Resources.StringPool.GetString180 () },
            { Resources.StringPool.GetString467 (), Resources.StringPool.GetString181 () },
            { Resources.StringPool.GetString468 (), Resources.StringPool.GetString182 () },
            { Resources.StringPool.GetString469 (), Resources.StringPool.GetString183 () }
        };

        /// <summary>
        /// Each Changed handler reloads the other three panels but not the one that raised the
        /// event.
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
            // A hidden rack button means the rack is restricted, so the request is dropped without
            // a message.
            if (!navs[Resources.StringPool.GetString467 ()].Visible)
                return;

            ShowSection (Resources.StringPool.GetString467 ());
            // Runs after ShowSection, so the stay is selected once the rack's Reload has already
            // happened.
            rack.SelectStay (stay.Id, stay.ArrivalDay);
        }

        private bool IsSectionVisible (string name)
        {
            return navs[name].Visible;
        }

        /// <summary>
        /// One instance per nav button. It holds that button's icon stack, name and owning page so
        /// the Toggled handler can reach them.
        /// </summary>
        private sealed class TabButtonHandler
        {
            public Gtk.Stack icons;
            public Gtk.ToggleButton button;
            public HotelPage Owner;
            public string name;

            // A nav button can't be switched off by hand while its section is shown.
            internal void OnNavToggled (object sender, EventArgs e)
            {
                // The icon is swapped before the switching check, so changes made from code update
                // it too.
                icons.VisibleChildName = button.Active ? Resources.StringPool.GetString477 () : Resources.StringPool.GetString476 ();
                if (Owner.switching)
                    return;

                // A button turned off while its section is shown is switched back on under the
                // guard, so one section always stays selected. Turning off a button whose section
                // isn't shown needs nothing.
                if (!button.Active) {
                    if (Owner.stack.VisibleChildName == name) {
                        Owner.switching = true;
                        button.Active = true;
                        Owner.switching = false;
                    }
                    return;
                }

                // A manual activation goes through ShowSection, which turns every other button
                // off.
                Owner.ShowSection (name);
            }
        }
    }
}
