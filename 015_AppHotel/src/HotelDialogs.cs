/*
 * Runs the hotel desk's modal dialogs: each builds its fields, shows them through Ask and, on OK,
 * calls HotelService, StayActions or ResvBookingService to do the work. Business refusals arrive
 * as InvalidOperationException and Refuse shows them as a plain warning. NewBooking reopens its
 * dialog until a booking succeeds or the user cancels, while the others stop after one refusal.
 * Combo and Chosen carry record ids through the combo boxes as string ids. CheckInOut hands a
 * checked-in stay to Settle, which bills it, records the checkout and marks its rooms dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;

namespace App.Hotel
{
    // The desk's dialogs: book a stay or block a room, check in and out, settle with a sale, cancel,
    // take a charge back, the guest's card, a day, the rooms' set-up. Each gives what it did, or
    // nothing (null, false, 0) when cancelled or refused.
    public static class HotelDialogs
    {
        /// <summary>
        /// The logged user's Id, or 1 when no user is logged in; it is stamped on bookings, sales
        /// and payments.
        /// </summary>
        private static long UserId => BusinessDomain.LoggedUser?.Id ?? 1;

        private static bool Ask (Widget content, string title)
        {
            // True only for an OK result; any other way of closing counts as a cancel.
            bool ok = DialogFactory.ShowCustomDialog (content, "{2}", title).Run (false) == AxisDialogResult.OK;
            // Taken out of the closed window, so a dialog asked again after a refusal shows its fields.
            (content.Parent as Box)?.Remove (content);
            return ok;
        }

        private static void Refuse (Exception ex)
        {
            // An InvalidOperationException is an expected refusal and shows only its message. Any
            // other exception is passed to the dialog as well.
            MessageError.ShowDialog (ex.Message, ErrorSeverity.Warning, ex is InvalidOperationException ? null : ex);
        }

        private static ComboBoxText Combo (string name, IEnumerable<KeyValuePair<long, string>> choices, long selected = 0)
        {
            ComboBoxText combo = new ComboBoxText { Hexpand = true, Name = name };
            foreach (KeyValuePair<long, string> choice in choices)
                combo.Append (choice.Key.ToString (), choice.Value);
            // A selected id that matches no choice, 0 included, falls back to the first entry, so
            // a combo with choices always has one active.
            combo.ActiveId = selected.ToString ();
            if (combo.Active < 0)
                combo.Active = 0;
            return combo;
        }

        private static long Chosen (ComboBoxText combo)
        {
            // Returns 0 when nothing is active or the id is not a number, the same value the
            // "None" lodging choice carries.
            return long.TryParse (combo.ActiveId, out long id) ? id : 0;
        }

        private static Entry DateEntry (string name, DateTime day)
        {
            return new Entry { Name = name, Text = BusinessDomain.GetFormattedDate (day) };
        }

        private static DateTime? ParseDate (Entry entry)
        {
            // Only the date part is kept, so a typed time is dropped. Text the current culture
            // cannot parse gives null.
            return DateTime.TryParse (entry.Text.Trim (), out DateTime day) ? day.Date : null;
        }

        public static Booking Book ()
        {
            return NewBooking (null, DateTime.Today);
        }

        /// <summary>A stay of a guest (found by name, or new) in the room (chosen when null) from the day for some nights, at the lodging item's price.</summary>
        public static Booking NewBooking (Resource room, DateTime day)
        {
            List<Resource> rooms = HotelService.GetRooms ();
            if (rooms.Count == 0)
                return null;
            List<long> pinned = ChannelConfig.Instance?.GetBoardItemIdList () ?? new List<long> ();
            // Pinned items come first, then all items by name. The default lodging is the first
            // pinned id, or 0 ("None") when nothing is pinned.
            List<Item> items = Item.GetAll ().OrderBy (i => pinned.Contains (i.Id) ? 0 : 1).ThenBy (i => i.Name).ToList ();
            Entry txtGuest = new Entry { Name = "txtGuest" };
            Entry txtEmail = new Entry { Name = "txtEmail" };
            ComboBoxText cmbRoom = Combo ("cmbRoom", rooms.Select (r => new KeyValuePair<long, string> (r.Id, r.Name)), room?.Id ?? 0);
            Entry txtArrival = DateEntry ("txtArrival", day);
            SpinButton spnNights = new SpinButton (1, 365, 1) { Value = 1, Name = "spnNights" };
            SpinButton spnPersons = new SpinButton (1, 20, 1) { Value = 1, Name = "spnPersons" };
            ComboBoxText cmbItem = Combo ("cmbItem", new [] { new KeyValuePair<long, string> (0, Translator.GetString ("None")) }
                .Concat (items.Select (i => new KeyValuePair<long, string> (i.Id, i.Name))), pinned.FirstOrDefault ());
            SpinButton spnPrice = new SpinButton (0, 1000000, 1) { Digits = 2, Name = "spnPrice" };
            // Picking a lodging item resets the nightly price to its sale price, and "None" resets
            // it to 0. The next line does the same for the starting choice, which was set before
            // this handler existed.
            cmbItem.Changed += (o, e) => spnPrice.Value = items.FirstOrDefault (i => i.Id == Chosen (cmbItem))?.PriceOut ?? 0;
            spnPrice.Value = items.FirstOrDefault (i => i.Id == Chosen (cmbItem))?.PriceOut ?? 0;

            Box box = new Box (Orientation.Vertical, 8);
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Guest"), txtGuest));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("E-mail"), txtEmail));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Room"), cmbRoom));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Arrival"), txtArrival));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Nights"), spnNights));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Persons"), spnPersons));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Lodging"), cmbItem));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Price per night"), spnPrice));
            // Each refusal shows its warning and loops back to the same dialog with the typed
            // fields kept, which is why Ask detaches the content.
            while (Ask (box, Translator.GetString ("New booking"))) {
                try {
                    string name = txtGuest.Text.Trim ();
                    DateTime? arrival = ParseDate (txtArrival);
                    if (name.Length == 0 || arrival == null)
                        throw new InvalidOperationException (Translator.GetString ("Enter the guest's name and the arrival day."));
                    // The nights are billed as the lodging item: a price with none would be left off the bill.
                    if (Chosen (cmbItem) == 0 && spnPrice.Value > 0)
                        throw new InvalidOperationException (Translator.GetString ("Choose the lodging item the nights are billed as."));
                    // A guest with the same name is reused. The e-mail is overwritten only when
                    // one is typed, so an empty field keeps the stored one. The guest is committed
                    // before BookStay, which takes guest.Id.
                    Partner guest = Partner.GetByName (name) ?? new Partner { Name = name };
                    if (txtEmail.Text.Trim ().Length > 0)
                        guest.Email = txtEmail.Text.Trim ();
                    guest.CommitChanges ();
                    // The combo always has an active entry, so First finds a room: the one picked,
                    // which starts as the given room or, when that is null or not listed, the
                    // first room.
                    Resource chosen = rooms.First (r => r.Id == Chosen (cmbRoom));
                    // Departure is arrival plus the nights: arriving on the 10th for 3 nights
                    // books until the 13th.
                    return HotelService.BookStay (BookingKind.Stay, guest.Id, new [] { chosen }, arrival.Value, arrival.Value.AddDays (spnNights.ValueAsInt),
                        spnPersons.ValueAsInt, Chosen (cmbItem), spnPrice.Value, null, UserId);
                } catch (InvalidOperationException ex) {
                    Refuse (ex);
                }
            }
            return null;
        }

        /// <summary>Holds the room out of sale from the day for some nights, with a reason.</summary>
        public static Booking NewBlock (Resource room, DateTime day)
        {
            SpinButton spnNights = new SpinButton (1, 365, 1) { Value = 1, Name = "spnNights" };
            Entry txtNote = new Entry { Name = "txtNote", Text = Translator.GetString ("Maintenance") };
            Box box = new Box (Orientation.Vertical, 8);
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Nights"), spnNights));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Reason"), txtNote));
            // Unlike NewBooking, there is only one attempt: a refused block is reported and
            // returns null without reopening the dialog.
            if (!Ask (box, string.Format (Translator.GetString ("Block {0}"), room.Name)))
                return null;
            try {
                // A block has no guest (0), one person, no lodging item and no price. Its reason
                // goes in the argument that NewBooking leaves null.
                return HotelService.BookStay (BookingKind.Block, 0, new [] { room }, day, day.AddDays (spnNights.ValueAsInt), 1, 0, 0, txtNote.Text.Trim (), UserId);
            } catch (InvalidOperationException ex) {
                Refuse (ex);
                return null;
            }
        }

        /// <summary>Checks in one of today's arrivals, or settles one of the stays in house; 1 when done.</summary>
        public static int CheckInOut ()
        {
            // Today's arrivals are listed before the stays in house. The chosen stay's status
            // decides the action: a checked-in stay is settled, and any other is checked in.
            List<StayInfo> stays = HotelService.Arrivals (DateTime.Today).Concat (HotelService.InHouse ()).ToList ();
            if (stays.Count == 0) {
                MessageError.ShowDialog (Translator.GetString ("No arrivals today and no guests in house."), ErrorSeverity.Information);
                return 0;
            }
            ComboBoxText cmbStay = Combo ("cmbStay", stays.Select (s => new KeyValuePair<long, string> (s.Id, s.RoomsText + " — " + s.GuestName + " · " + StayLabels.StatusText (s.Status))));
            if (!Ask (DialogFactory.LabeledRow (Translator.GetString ("Stay"), cmbStay), Translator.GetString ("Check in/out")))
                return 0;
            StayInfo stay = stays.First (s => s.Id == Chosen (cmbStay));
            bool done = stay.Status == BookingStatus.CheckedIn ? Settle (stay) : StayActions.CheckIn (stay);
            // 1 when the check-in or settlement went through, 0 after a cancel or refusal.
            return done ? 1 : 0;
        }

        /// <summary>Cancels the chosen stay of those not in house yet.</summary>
        public static bool CancelStays (bool noShow = false)
        {
            // Looks at 366 days of the rack from yesterday and keeps only guest stays (no blocks)
            // that are active and not checked in, so stays in house cannot be cancelled here.
            List<StayInfo> stays = HotelService.LoadRack (DateTime.Today.AddDays (-1), 366).Stays
                .Where (s => !s.IsBlock && s.IsActive && s.Status != BookingStatus.CheckedIn).ToList ();
            if (stays.Count == 0)
                return false;
            ComboBoxText cmbStay = Combo ("cmbStay", stays.Select (s => new KeyValuePair<long, string> (s.Id, s.GuestName + " · " + StayLabels.StaySummary (s))));
            if (!Ask (DialogFactory.LabeledRow (Translator.GetString ("Stay"), cmbStay), Translator.GetString ("Cancel stays")))
                return false;
            // noShow records the stay as a no-show instead of a cancellation; the result is
            // whatever SetStatus reports.
            return StayActions.SetStatus (stays.First (s => s.Id == Chosen (cmbStay)), noShow ? BookingStatus.NoShow : BookingStatus.Cancelled);
        }

        /// <summary>Takes a charge back from the account of a guest in house; the charge removed.</summary>
        public static BookingLine RemoveCharge ()
        {
            List<StayInfo> stays = HotelService.InHouse ();
            // Every charge of every stay in house is paired with its stay, so the choice text can
            // name the rooms. A charge whose item is gone shows an empty name.
            List<(StayInfo stay, BookingLine line)> charges = stays.SelectMany (s => s.Charges.Select (c => (s, c))).ToList ();
            if (charges.Count == 0) {
                MessageError.ShowDialog (Translator.GetString ("No charges to remove."), ErrorSeverity.Information);
                return null;
            }
            ComboBoxText cmbCharge = Combo ("cmbCharge", charges.Select (c => new KeyValuePair<long, string> (c.line.Id,
                c.stay.RoomsText + " — " + (Item.GetById (c.line.ItemId)?.Name ?? string.Empty) + " × " + c.line.Qty + " = " +
                Currency.ToString (c.line.Price * c.line.Qty, PriceType.Unknown))));
            if (!Ask (DialogFactory.LabeledRow (Translator.GetString ("Charge"), cmbCharge), Translator.GetString ("Remove charge")))
                return null;
            BookingLine removed = charges.First (c => c.line.Id == Chosen (cmbCharge)).line;
            // Deleted on OK with no second confirmation; the returned line is the deleted one.
            removed.Delete ();
            return removed;
        }

        /// <summary>Bills the stay: its lodging and charges as a sale to the guest, paid in the type chosen; the stay is checked out with it.</summary>
        public static bool Settle (StayInfo stay)
        {
            // When the dirty-room warning is on and any of the stay's rooms is dirty, billing goes
            // on only after a Yes.
            if (ChannelConfig.Instance?.DirtyRoomWarning == true && stay.Rooms.Any (r => r.CleanState == (int) RoomCleanState.Dirty) &&
                MessageError.ShowDialog (Translator.GetString ("The room is marked dirty. Bill the stay anyway?"), ErrorSeverity.Warning, null, MessageButtons.YesNo) != ResponseType.Yes)
                return false;
            try {
                // The sale is booked at the first room location above 0, or at location 1 when no
                // room has one.
                long location = stay.Rooms.Select (r => r.LocationId ?? 0).FirstOrDefault (l => l > 0);
                Sale sale = ResvBookingService.BuildCheckoutSale (stay.Booking, stay.Lines, location > 0 ? location : 1, UserId);
                List<PaymentType> types = PaymentType.GetAll ();
                ComboBoxText cmbType = Combo ("cmbPaymentType", types.Select (t => new KeyValuePair<long, string> (t.Id, t.Name)));
                Box box = new Box (Orientation.Vertical, 8);
                box.Append (new Label (string.Format (Translator.GetString ("Total: {0}"), Currency.ToString (sale.Total, PriceType.Unknown))) { Xalign = 0 });
                box.Append (DialogFactory.LabeledRow (Translator.GetString ("Payment"), cmbType));
                if (!Ask (box, string.Format (Translator.GetString ("Settle {0}"), stay.Booking.Code)))
                    return false;
                // The payment covers the total less the advance already taken, never below 0: a
                // total of 300 with an advance of 100 takes 200, and an advance of 400 takes 0.
                // Its type is the one chosen, while its mode is always cash.
                sale.Payments.Add (new Payment { Quantity = Math.Max (0, sale.Total - stay.Booking.AdvanceAmount), TypeId = Chosen (cmbType), PartnerId = sale.PartnerId, UserId = UserId, Mode = PaymentMode.Cash, Sign = 1 });
                // Saved with its payment and its receipt printed on the cash receipt printer, as the desk's sales are.
                BusinessDomain.DeviceManager.TryReceiptPrinterCommand (_ => BusinessDomain.DeviceManager.FinalizeOperation (new FinalizeOperationOptions {
                    Sale = sale, Action = FinalizeAction.CommitEntities | FinalizeAction.PrintFiscalReceipt }), false);
                // The checkout is recorded only after the sale is finalized, which is asked to
                // commit it, and it takes the sale's Id. Then every room of the stay is marked
                // dirty.
                ResvBookingService.ApplyCheckout (stay.Booking, stay.Lines, sale.Id);
                foreach (Resource room in stay.Rooms)
                    HotelService.SetCleanState (room, RoomCleanState.Dirty);
                return true;
            } catch (InvalidOperationException ex) {
                Refuse (ex);
                return false;
            }
        }

        /// <summary>The guest's name, contact and hotel card (preferences, birthday, document).</summary>
        public static bool EditGuest (Partner guest)
        {
            HotelGuestInfo info = HotelGuests.Load (guest.Id);
            Entry txtName = new Entry { Name = "txtName", Text = guest.Name };
            Entry txtPhone = new Entry { Name = "txtPhone", Text = guest.Telephone };
            Entry txtEmail = new Entry { Name = "txtEmail", Text = guest.Email };
            Entry txtDocument = new Entry { Name = "txtDocument", Text = info.DocumentNumber };
            Entry txtBirthday = new Entry { Name = "txtBirthday", Text = info.Birthday == null ? string.Empty : BusinessDomain.GetFormattedDate (info.Birthday.Value) };
            Entry txtPreferences = new Entry { Name = "txtPreferences", Text = info.Preferences };
            Box box = new Box (Orientation.Vertical, 8);
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Name"), txtName));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Phone"), txtPhone));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("E-mail"), txtEmail));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Document"), txtDocument));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Birthday"), txtBirthday));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Preferences"), txtPreferences));
            // A cleared name counts as a cancel: nothing is saved, not even the hotel card.
            if (!Ask (box, guest.Name) || txtName.Text.Trim ().Length == 0)
                return false;
            guest.Name = txtName.Text.Trim ();
            guest.Telephone = txtPhone.Text.Trim ();
            guest.Email = txtEmail.Text.Trim ();
            // The partner is saved before the hotel card. A blank or unreadable birthday clears
            // the stored one to null.
            guest.CommitChanges ();
            info.DocumentNumber = txtDocument.Text.Trim ();
            info.Birthday = ParseDate (txtBirthday);
            info.Preferences = txtPreferences.Text.Trim ();
            info.CommitChanges ();
            return true;
        }

        public static DateTime? PickDate (string title, DateTime day)
        {
            Entry txtDate = DateEntry ("txtDate", day);
            // Null both when cancelled and when the text is not a date.
            return Ask (txtDate, title) ? ParseDate (txtDate) : null;
        }

        /// <summary>Adds numbered rooms (a first number, how many, beds each); the number of rooms added.</summary>
        public static int SetupRooms (int count = 3)
        {
            SpinButton spnFirst = new SpinButton (1, 9999, 1) { Value = 101, Name = "spnFirst" };
            SpinButton spnCount = new SpinButton (1, 500, 1) { Value = count, Name = "spnCount" };
            SpinButton spnBeds = new SpinButton (1, 20, 1) { Value = 2, Name = "spnBeds" };
            Box box = new Box (Orientation.Vertical, 8);
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("First number"), spnFirst));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Rooms"), spnCount));
            box.Append (DialogFactory.LabeledRow (Translator.GetString ("Beds"), spnBeds));
            if (!Ask (box, Translator.GetString ("Set up rooms")))
                return 0;
            // New rooms get ordinals after the rooms already counted, so they sort after them:
            // with 4 rooms, a first number of 101 and 3 rooms, Room 101, 102 and 103 get ordinals
            // 4, 5 and 6.
            int ordinal = HotelService.GetRooms (true).Count;
            for (int i = 0; i < spnCount.ValueAsInt; i++) {
                string number = (spnFirst.ValueAsInt + i).ToString ();
                new Resource {
                    Code = number, Name = string.Format (Translator.GetString ("Room {0}"), number), Kind = ResourceKind.HotelRoom,
                    Capacity = spnBeds.ValueAsInt, Ordinal = ordinal + i
                }.CommitChanges ();
            }
            // Returns the count asked for, each room having been committed in the loop above.
            return spnCount.ValueAsInt;
        }
    }

    // The desk's "new booking" button: the same dialog as the rack's empty cell.
    public static class NewBookingDialog
    {
        /// <summary>
        /// Forwards to NewBooking unchanged, so it returns the booking, or null when cancelled.
        /// </summary>
        public static Booking A (Resource room, DateTime day)
        {
            return HotelDialogs.NewBooking (room, day);
        }
    }
}
