/*
 * Builds a settings page for hotel options from ChannelConfig.Current, then writes the widget
 * state back to that same object in SaveSettings. The constructor builds every widget once through
 * Body, so SaveSettings depends on those fields already existing. Pinned adjunct items appear as
 * one check button per item from Stock.ItemsForHotel. Each button's Name is a pooled prefix plus
 * the item id, and saving recovers the ids by cutting that prefix off again. The mail subject and
 * body show the built-in defaults when the stored value is empty, and they are stored as empty
 * again when left equal to those defaults.
 */
using System.Collections.Generic;
using System.Linq;
using ValtaTro.Addins;
using ValtaTro.Widgets;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Business.Sales;
using Warehouse.Presentation;

namespace App.Hotel
{
    // Settings-tree node: hotel configuration (rack days, pinned adjunct items, confirmation mail,
    // channel sync).
    [Extension("/Warehouse/Presentation/Settings")]
    public class RackSettingsPage : SettingsPage
    {
        /// <summary>
        /// Created once from StayLabels.Title when the page is constructed and returned unchanged
        /// by PageLabel.
        /// </summary>
        readonly Widget pageLabel = new Label(StayLabels.Title);
        SpinButton spbRackDays;
        CheckButton chbCustomerScreen, chbDirtyWarning, chbOfferMail, chbSyncChannels;
        Entry txtMailSubject;
        TextView txtMailBody;
        /// <summary>
        /// One entry per hotel item, in the order Stock.ItemsForHotel yields them; SaveSettings
        /// reads their Active state.
        /// </summary>
        readonly List<CheckButton> boardChecks = new List<CheckButton>();

        public RackSettingsPage() { Body(); }

        public override Widget PageLabel => pageLabel;
        public override int Priority => 2;

        public override bool SaveSettings()
        {
            // Assigns the shared ChannelConfig.Current properties directly and always reports
            // success; nothing here validates the input.
            var s = ChannelConfig.Current;
            s.RackDays = spbRackDays.ValueAsInt;
            s.ShowOnCustomerScreen = chbCustomerScreen.Active;
            s.DirtyRoomWarning = chbDirtyWarning.Active;
            // Example: if the buttons named prefix+"12" and prefix+"40" are active, the result is
            // "12,40"; with none active it is an empty string. This only works while the Name set
            // in Body is exactly the prefix followed by the id.
            s.BoardItemIds = string.Join(",", boardChecks.Where(c => c.Active).Select(c => c.Name.Substring(Resources.StringPool.GetString219().Length)));
            s.OfferConfirmationMail = chbOfferMail.Active;
            s.SyncChannels = chbSyncChannels.Active;
            // Persist empty when it equals the built-in defaults, so upgrades still pick up updated wording.
            s.ConfirmationSubject = StripDefault(txtMailSubject.Text, HotelMail.DefaultSubject);
            s.ConfirmationBody = StripDefault(txtMailBody.Buffer.Text, HotelMail.DefaultBody);
            return true;
        }

        /// <summary>
        /// Null becomes empty and the value is trimmed before comparing it with the trimmed
        /// default, so a default differing only by surrounding whitespace still maps to empty.
        /// Non-default values are also stored trimmed.
        /// </summary>
        static string StripDefault(string v, string def) { v = (v ?? "").Trim(); return v == def.Trim() ? "" : v; }

        void Body()
        {
            var s = ChannelConfig.Current;
            var box = new Box(Orientation.Vertical, 8) { MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 12 };

            var displayGrid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
            // The range is 7 to 31 in steps of 1. GTK clamps the value to that range, so a stored
            // RackDays of 5 shows as 7 and is saved as 7.
            spbRackDays = new SpinButton(7, 31, 1) { Name = Resources.StringPool.GetString212(), Value = s.RackDays };
            AddRow(displayGrid, 0, Translator.GetString("Days in Rack view"), spbRackDays);
            box.Append(displayGrid);
            chbCustomerScreen = new CheckButton { Name = Resources.StringPool.GetString214(), Label = Translator.GetString("Show room info on the customer display"), Active = s.ShowOnCustomerScreen };
            box.Append(chbCustomerScreen);
            chbDirtyWarning = new CheckButton { Name = Resources.StringPool.GetString216(), Label = Translator.GetString("Warn before assigning a dirty room"), Active = s.DirtyRoomWarning };
            box.Append(chbDirtyWarning);

            box.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
            box.Append(new Label(Translator.GetString("Pinned adjunct items (shown in Charge to room)")) { Xalign = 0, Wrap = true });
            // The set gives constant-time lookup for each item below; repeated ids in the stored
            // list collapse to one.
            var pinned = new HashSet<long>(s.GetBoardItemIdList());
            foreach (var it in Stock.ItemsForHotel())
            {
                var chk = new CheckButton
                {
                    Name = Resources.StringPool.GetString219() + it.Id,
                    Label = it.Name + "  ·  " + Currency.ToString(it.RetailPrice, PriceType.Retail) + Resources.StringPool.GetString221(),
                    Active = pinned.Contains(it.Id),
                };
                boardChecks.Add(chk);
                box.Append(chk);
            }

            box.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
            chbSyncChannels = new CheckButton { Name = Resources.StringPool.GetString222(), Label = Translator.GetString("Push availability to booking channels"), Active = s.SyncChannels };
            box.Append(chbSyncChannels);
            var btnChannels = new Button { Label = Translator.GetString("Channels..."), Name = "btnChannels", Halign = Align.Start };
            // Opens the channel editor at once, on its own; it does not wait for SaveSettings.
            btnChannels.Clicked += (o, e) => ChannelDialogs.EditChannels();
            box.Append(btnChannels);

            box.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
            chbOfferMail = new CheckButton { Name = Resources.StringPool.GetString224(), Label = Translator.GetString("Offer to mail the guest a reservation confirmation after booking"), Active = s.OfferConfirmationMail };
            box.Append(chbOfferMail);
            var mailGrid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
            // Showing the default when the stored value is empty pairs with StripDefault: an
            // untouched default comes back as empty on save.
            txtMailSubject = new Entry { Name = Resources.StringPool.GetString226(), Text = string.IsNullOrEmpty(s.ConfirmationSubject) ? HotelMail.DefaultSubject : s.ConfirmationSubject };
            AddRow(mailGrid, 0, Translator.GetString("Mail subject"), txtMailSubject);
            box.Append(mailGrid);
            box.Append(new Label(Translator.GetString("Mail body")) { Xalign = 0 });
            txtMailBody = new TextView { Name = Resources.StringPool.GetString229(), WrapMode = WrapMode.WordChar };
            txtMailBody.Buffer.Text = string.IsNullOrEmpty(s.ConfirmationBody) ? HotelMail.DefaultBody : s.ConfirmationBody;
            var mailFrame = new ScrolledWindow { Child = txtMailBody, HasFrame = true };
            // A minimum height of 140 keeps the multi-line body editor usable inside the scrolling
            // page.
            mailFrame.SetSizeRequest(-1, 140);
            box.Append(mailFrame);
            box.Append(new Label(Translator.GetString("Placeholders: {guest} {room} {arrival} {departure} {nights} {hotel}")) { Xalign = 0, Wrap = true });

            box.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
            var hint = new Label(string.Format(Translator.GetString("Defaults: rack {0} days, board room, customer screen on, dirty-room warning on. Channel availability is pushed over the VALTATRO channel manager protocol (AXIS_PROTOCOL_URL) — configure the API key in the channel manager itself. Restrict access to this module through Administrator → Roles."), 14, 12)) { Xalign = 0, Wrap = true };
            box.Append(hint);

            var scroll = AxisLayout.VerticalScroll(box, false);
            scroll.Vexpand = true;
            // The whole page sits in one vertical scroll, and ShowAll makes the widgets built
            // above visible.
            Add(scroll);
            scroll.ShowAll();
        }

        /// <summary>
        /// Puts the label in column 0 and the widget in column 1 of the given row; Hexpand lets the
        /// widget stretch to the grid width.
        /// </summary>
        static void AddRow(Grid grid, int row, string label, Widget w)
        {
            var l = new Label(label) { Xalign = 0 };
            grid.Attach(l, 0, row, 1, 1);
            w.Hexpand = true;
            grid.Attach(w, 1, row, 1, 1);
        }
    }
}
