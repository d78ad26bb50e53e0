/*
 * Runs the stay card's actions. Each public method may ask the user in a dialog, then calls the
 * booking and hotel services, and returns true only when it changed the stay. Ask returns true
 * only for OK, and Confirmed returns true only for Yes on a warning message. Service failures are
 * caught and passed to Report, whose result the action returns. ChannelConfig.Instance may be
 * null: a setting compared with == true then stays off, and one compared with != false stays on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Documenting;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Hotel
{
    // The stay card's actions; each says whether the stay changed, so the panels reload.
    public static partial class StayActions
    {
        /// <summary>
        /// Any dialog result other than OK counts as a refusal.
        /// </summary>
        private static bool Ask (Widget content, string title)
        {
            return DialogFactory.ShowCustomDialog (content, "{2}", title).Run (false) == AxisDialogResult.OK;
        }

        /// <summary>
        /// No, and any other response such as closing the message, gives false.
        /// </summary>
        private static bool Confirmed (string question)
        {
            return MessageError.ShowDialog (question, ErrorSeverity.Warning, null, MessageButtons.YesNo) == ResponseType.Yes;
        }

        /// <summary>A block not begun is cancelled; one under way ends today, its past nights kept.</summary>
        public static bool ReleaseBlock (StayInfo stay)
        {
            try {
                // A block that starts today counts as not begun and is cancelled whole. If the
                // block started two days ago, its dates become that day to today, which keeps the
                // two past nights, and the booking is closed as checked out.
                if (stay.ArrivalDay >= DateTime.Today) {
                    ResvBookingService.SetStatus (stay.Booking, BookingStatus.Cancelled);
                } else {
                    HotelService.ChangeDates (stay, stay.ArrivalDay, DateTime.Today);
                    // The status is set on the booking and committed directly, after ChangeDates
                    // has stored the shorter range.
                    stay.Booking.Status = BookingStatus.CheckedOut;
                    stay.Booking.CommitChanges ();
                }
                return true;
            } catch (Exception ex) {
                return Report (ex);
            }
        }

        /// <summary>The guest arrives: a dirty room is warned of first (as the settings ask).</summary>
        public static bool CheckIn (StayInfo stay)
        {
            // The warning is shown only when the setting is true and at least one of the stay's
            // rooms is dirty. A No answer returns before anything is saved.
            if (ChannelConfig.Instance?.DirtyRoomWarning == true && stay.Rooms.Any (r => r.CleanState == (int) RoomCleanState.Dirty) &&
                !Confirmed (Translator.GetString ("The room is marked dirty. Check the guest in anyway?")))
                return false;
            try {
                ResvBookingService.SetStatus (stay.Booking, BookingStatus.CheckedIn);
                // The welcome is shown unless the setting is false, so it also shows when there is
                // no config. It runs after the status is saved, so a failed check-in shows no
                // welcome.
                if (ChannelConfig.Instance?.ShowOnCustomerScreen != false)
                    CustomerScreen.ShowMessage (string.Format (Translator.GetString ("Welcome, {0}"), stay.GuestName),
                        string.Format (Translator.GetString ("Room: {0}"), stay.RoomsText) + " · " + StayLabels.NightsText (stay.Nights), CustomerScreenTone.Success, 0);
                return true;
            } catch (Exception ex) {
                return Report (ex);
            }
        }

        /// <summary>An item (the pinned ones first) on the stay's account.</summary>
        public static bool AddCharge (StayInfo stay)
        {
            // Without a config the pinned list is empty, so items are ordered by name alone.
            List<long> pinned = ChannelConfig.Instance?.GetBoardItemIdList () ?? new List<long> ();
            // Pinned items get key 0 and the rest get 1, and each group is then sorted by name.
            // With item 5 pinned, item 5 comes first and item 7 follows, whatever their names.
            List<Item> items = Item.GetAll ().OrderBy (i => pinned.Contains (i.Id) ? 0 : 1).ThenBy (i => i.Name).ToList ();
            ComboBoxText cmbItem = new ComboBoxText { Hexpand = true, Name = "cmbItem" };
            foreach (Item item in items)
                cmbItem.Append (item.Id.ToString (), item.Name);
            // With no items nothing is selected, so ActiveId does not parse and the action returns
            // false after the dialog.
            cmbItem.Active = items.Count > 0 ? 0 : -1;
            // The quantity runs from 1 to 1000 in steps of 1 and starts at 1.
            SpinButton spnQuantity = new SpinButton (1, 1000, 1) { Value = 1, Name = "spnQuantity" };
            Box box = new Box (Orientation.Vertical, 8);
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Item"), cmbItem));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Quantity"), spnQuantity));
            if (!Ask (box, Translator.GetString ("Add charge")) || !long.TryParse (cmbItem.ActiveId, out long itemId))
                return false;
            try {
                // The sale is built for the booking's partner at the stay's location and then
                // charged to the stay's account.
                HotelService.ChargeOrderToRoom (ResvBookingService.BuildItemSale (stay.Booking.PartnerId, itemId, spnQuantity.Value, DisplayLocationFor (stay), UserId), stay, UserId);
                return true;
            } catch (Exception ex) {
                return Report (ex);
            }
        }

        /// <summary>The stay's account: lodging, charges and the total; nothing changes.</summary>
        public static bool ShowFolio (StayInfo stay)
        {
            Box box = new Box (Orientation.Vertical, 4);
            foreach (BookingLine line in stay.Lines)
                box.Append (new Label (FolioText (stay, line) + ": " + Currency.ToString (line.Price * line.Qty, PriceType.Unknown)) { Xalign = 0 });
            box.Append (new Label (string.Format (Translator.GetString ("Total: {0}"), Currency.ToString (stay.Lines.Sum (l => l.Price * l.Qty), PriceType.Unknown))) { Xalign = 0 });
            Ask (box, string.Format (Translator.GetString ("Folio {0}"), stay.Booking.Code));
            // The dialog's answer is ignored, and false is returned in every case.
            return false;
        }

        /// <summary>The guest leaves before the last night: the stay ends today and is counted again.</summary>
        public static bool EarlyCheckOut (StayInfo stay)
        {
            if (!Confirmed (string.Format (Translator.GetString ("End the stay of {0} today?"), stay.GuestName)))
                return false;
            ApplyDates (stay, true, stay.ArrivalDay, DateTime.Today);
            return true;
        }

        /// <summary>Moves the stay to another room free on its nights.</summary>
        public static bool ChangeRoom (StayInfo stay)
        {
            // A room counts as free when the stay does not already use it and it has no
            // overlapping reservation on the stay's days. The stay itself is left out of the
            // overlap count by its id.
            List<Resource> free = HotelService.GetRooms ().Where (r => stay.Rooms.All (s => s.Id != r.Id) &&
                BusinessDomain.DataAccessProvider.CountResvOverlaps (r.Id, stay.ArrivalDay, stay.DepartureDay, stay.Id) == 0).ToList ();
            // A stay without rooms has no room to move from, so it gets the same message.
            if (free.Count == 0 || stay.Rooms.Count == 0) {
                MessageError.ShowDialog (Translator.GetString ("No other room is free on those nights."), ErrorSeverity.Information);
                return false;
            }
            ComboBoxText cmbRoom = new ComboBoxText { Hexpand = true, Name = "cmbRoom" };
            foreach (Resource room in free)
                cmbRoom.Append (room.Id.ToString (), room.Name);
            cmbRoom.Active = 0;
            if (!Ask (DialogFactory.LabeledRow (Translator.GetString ("Room"), cmbRoom), Translator.GetString ("Change room")))
                return false;
            // Only the lodging lines on the stay's first room move, and each is committed on its
            // own. Lines on the stay's other rooms keep their room.
            long from = stay.Rooms [0].Id;
            foreach (BookingLine line in stay.LodgingLines.Where (l => l.ResourceId == from)) {
                line.ResourceId = long.Parse (cmbRoom.ActiveId);
                line.CommitChanges ();
            }
            return true;
        }

        /// <summary>New arrival and departure days; a longer stay is told to the guest on the customer screen.</summary>
        public static bool EditDates (StayInfo stay)
        {
            Entry txtArrival = new Entry { Name = "txtArrival", Text = BusinessDomain.GetFormattedDate (stay.ArrivalDay) };
            Entry txtDeparture = new Entry { Name = "txtDeparture", Text = BusinessDomain.GetFormattedDate (stay.DepartureDay) };
            Box box = new Box (Orientation.Vertical, 8);
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Arrival"), txtArrival));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Departure"), txtDeparture));
            // DateTime.TryParse reads the dates in the current culture. Text that does not parse
            // ends the action with false and no change.
            if (!Ask (box, Translator.GetString ("Edit dates")) || !DateTime.TryParse (txtArrival.Text, out DateTime arrival) || !DateTime.TryParse (txtDeparture.Text, out DateTime departure))
                return false;
            // Departure must fall after arrival, so equal days, which would give zero nights, are
            // refused with the same message as an overlap. Only the first room is checked, and id
            // 0 is passed when the stay has no rooms.
            if (departure.Date <= arrival.Date || BusinessDomain.DataAccessProvider.CountResvOverlaps (stay.Rooms.FirstOrDefault ()?.Id ?? 0, arrival.Date, departure.Date, stay.Id) > 0)
                return Report (new InvalidOperationException (Translator.GetString ("The room is taken on those nights.")));
            // This is computed before ApplyDates changes the stay. Moving the departure from the
            // 10th to the 12th counts as longer, but moving only the arrival earlier does not.
            bool longer = departure.Date > stay.DepartureDay;
            ApplyDates (stay, true, arrival.Date, departure.Date);
            if (longer && ChannelConfig.Instance?.ShowOnCustomerScreen != false)
                TellCustomer (HotelService.Load (stay.Id));
            return true;
        }

        /// <summary>What a line of the stay's folio is: its room and nights, or the day, item and quantity of a charge.</summary>
        private static string FolioText (StayInfo stay, BookingLine line)
        {
            // A line with a room id is lodging: it shows the names of the stay's rooms with that
            // id and its quantity as nights. Any other line is a charge: it shows its start day,
            // the item name (empty if no item is found), "×" and its quantity.
            return line.ResourceId > 0 ? string.Join (", ", stay.Rooms.Where (r => r.Id == line.ResourceId).Select (r => r.Name)) + " · " + StayLabels.NightsText ((int) line.Qty)
                : BusinessDomain.GetFormattedDate (line.StartDate) + " " + (Item.GetById (line.ItemId)?.Name ?? string.Empty) + " × " + line.Qty;
        }

        /// <summary>The stay's folio (its lines and total) in the print preview, to print it from there.</summary>
        public static bool PrintStay (StayInfo stay)
        {
            // The table has two columns, one row per line, and a total row computed the same way
            // as in the folio.
            DataTable lines = new DataTable ();
            lines.Columns.Add (Translator.GetString ("Item"));
            lines.Columns.Add (Translator.GetString ("Amount"));
            foreach (BookingLine line in stay.Lines)
                lines.Rows.Add (FolioText (stay, line), Currency.ToString (line.Price * line.Qty, PriceType.Unknown));
            lines.Rows.Add (Translator.GetString ("Total"), Currency.ToString (stay.Lines.Sum (l => l.Price * l.Qty), PriceType.Unknown));
            FormHelper.PrintPreviewObject (new Report {
                ReportName = string.Format (Translator.GetString ("Folio {0}"), stay.Booking.Code),
                ReportDate = BusinessDomain.GetFormattedDate (BusinessDomain.Now), ReportDetails = lines
            });
            // Printing happens from the preview, and the stay is not changed.
            return false;
        }

        /// <summary>A tentative booking confirmed; the confirmation mail is offered when the settings ask.</summary>
        public static bool Confirm (StayInfo stay)
        {
            try {
                // The status is saved first, and a failure returns before any mail is offered.
                ResvBookingService.SetStatus (stay.Booking, BookingStatus.Confirmed);
            } catch (Exception ex) {
                return Report (ex);
            }
            // The mail is offered only when the setting is true, the stay has a guest, and that
            // guest's address passes Validator.IsValidEmail.
            if (ChannelConfig.Instance?.OfferConfirmationMail == true && stay.Guest != null && Validator.IsValidEmail (stay.Guest.Email))
                SendConfirmationEmail (stay, true);
            return true;
        }

        /// <summary>No-show or cancelled, once the user agrees.</summary>
        public static bool SetStatus (StayInfo stay, BookingStatus status)
        {
            // The question names the booking code and StayLabels.StatusText of the new status, and
            // a No leaves the booking unchanged.
            if (!Confirmed (string.Format (Translator.GetString ("Mark {0} as {1}?"), stay.Booking.Code, StayLabels.StatusText (status))))
                return false;
            try {
                ResvBookingService.SetStatus (stay.Booking, status);
                return true;
            } catch (Exception ex) {
                return Report (ex);
            }
        }
    }
}
