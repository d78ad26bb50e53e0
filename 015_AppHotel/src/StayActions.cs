/*
 * Static helpers that act on a stay for the guest: a message on the customer screen, a date change
 * through HotelService, and the confirmation e-mail. The screen message and the date change only
 * log failures as warnings. The e-mail path shows each refusal or error in a dialog and returns
 * whether a message went out.
 */
using System;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Display;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;

namespace App.Hotel
{
    // Guest-facing actions on a stay: the customer screen message, the date change
    // and the confirmation e-mail to the main guest.
    public static partial class StayActions
    {
        /// <summary>
        /// Read anew from the logged user on every access.
        /// </summary>
        private static long UserId => BusinessDomain.LoggedUser.Id;

        // The first room of the stay that has a location; 1 when there is none.
        private static long DisplayLocationFor (StayInfo stay)
        {
            // A null stay gives null here and then 0. Rooms without a location count as 0 and are
            // skipped. Example: locations null, 0 and 7 give 7; with none positive the result is
            // 1.
            long loc = stay?.Rooms.Select (r => r.LocationId ?? 0).FirstOrDefault (v => v > 0) ?? 0;
            return loc > 0 ? loc : 1;
        }

        private static bool Report (Exception ex)
        {
            // An InvalidOperationException shows only its message, without exception details. The
            // method returns false so a catch block can return its result directly.
            MessageError.ShowDialog (ex.Message, ErrorSeverity.Error,
                ex is System.InvalidOperationException ? null : ex, MessageButtons.Close);
            return false;
        }

        // The screen text is one translated line with the name, so languages with another
        // word order still get a clean sentence.
        private static void TellCustomer (StayInfo stay)
        {
            try
            {
                string name = stay.Guest?.Name;
                // A blank or missing name uses the plain text; otherwise the trimmed name goes
                // into the translated format.
                CustomerScreen.ShowMessage (
                    string.IsNullOrWhiteSpace (name) ? Translator.GetString ("Stay extended") : string.Format (Translator.GetString ("Stay extended, {0}"), name.Trim ()),
                    string.Format (Translator.GetString ("Room: {0}"), stay.RoomsText) + " · " + StayLabels.NightsText (stay.Nights),
                    CustomerScreenTone.Success, 0);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException (ex, ErrorSeverity.Warning);
            }
        }

        private static void ApplyDates (StayInfo stay, bool move, DateTime arrival, DateTime departure)
        {
            // When move is false the dates are left unchanged.
            if (!move)
                return;

            try
            {
                HotelService.ChangeDates (stay, arrival, departure);
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException (ex, ErrorSeverity.Warning);
            }
        }

        public static bool SendConfirmationEmail (StayInfo stay, bool askFirst = true)
        {
            // A missing stay or guest yields false without any dialog.
            if (stay?.Guest == null)
                return false;

            string title = Translator.GetString (Resources.StringPool.GetString410 ());

            if (!Validator.IsValidEmail (stay.Guest.Email))
            {
                MessageError.ShowDialog (Translator.GetString ("The guest has no e-mail address"), ErrorSeverity.Error, (Exception) null, MessageButtons.Close);
                return false;
            }

            if (askFirst)
            {
                using (var ask = new MessageOkCancel (title, string.Empty,
                    string.Format (Translator.GetString ("Send the confirmation {0} to {1}?"), stay.Booking.Code, stay.Guest.Email),
                    Resources.StringPool.GetString274 ())) {
                // Any response other than Ok cancels, and the using block disposes the dialog
                // either way.
                if (ask.Run () != Gtk.ResponseType.Ok)
                    return false;
                }
            }

            try
            {
                // Refused up front, with a reason, when no SMTP server is configured.
                var ok = GymReminders.CheckSmtp ();
                if (ok != EmailResult.Success)
                {
                    Message.ShowDialog (title, null, GymReminders.Describe (ok),
                        Resources.StringPool.GetString413 (), MessageButtons.Close);
                    return false;
                }

                var b = ChannelConfig.Current;
                var result = HotelMail.SendConfirmation (stay, b.ConfirmationSubject, b.ConfirmationBody);
                // Success means at least one message was sent. Otherwise the first error text is
                // shown, or a description of the overall result when there is none.
                if (result.Sent > 0)
                    return true;

                Message.ShowDialog (title, null,
                    result.FirstError ?? GymReminders.Describe (result.Result),
                    Resources.StringPool.GetString413 (), MessageButtons.Close);
                return false;
            }
            catch (System.Exception ex)
            {
                // Any exception from the check or the send ends here and yields false.
                return Report (ex);
            }
        }
    }
}
