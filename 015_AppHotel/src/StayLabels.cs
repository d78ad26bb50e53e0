/*
 * Turns stay data into display texts and CSS class names for the hotel views. Texts go through
 * Translator, while the class-name methods return untranslated names. Booking states and room
 * cleaning states draw on the same few class names, so a room state and a booking state can share
 * a look.
 */
using System;
using Warehouse.Business;
using Warehouse.Business.Resv;

namespace App.Hotel
{
    // Display texts and style classes for stays, booking states and room cleaning states.
    public static class StayLabels
    {
        /// <summary>
        /// Translated on every access, so the current language applies each time it is read.
        /// </summary>
        public static string Title => Translator.GetString (Resources.StringPool.GetString81 ());

        public static string FormatDate (DateTime date)
        {
            return DateFormatter.Format (date);
        }

        // Short day name and the day of the month.
        public static string FormatDayLabel (DateTime date)
        {
            // Day names longer than three characters are cut to three: a six-letter name keeps its
            // first three letters, followed by the separator and the day of the month, such as 7.
            string day = Translator.GetDayOfWeek (date.DayOfWeek);
            if (day.Length > 3)
                day = day.Substring (0, 3);

            return day + Resources.StringPool.GetString403 () + date.Day.ToString ();
        }

        public static string StatusText (BookingStatus status)
        {
            // An unlisted status, such as DayUse, falls to the generic default text.
            switch (status) {
            // Draft and Tentative share one text.
            case BookingStatus.Draft:
            case BookingStatus.Tentative:
                return Translator.GetString (Resources.StringPool.GetString440 ());
            case BookingStatus.Reserved:
                return Translator.GetString (Resources.StringPool.GetString441 ());
            case BookingStatus.InHouse:
                return Translator.GetString (Resources.StringPool.GetString38 ());
            case BookingStatus.CheckedOut:
                return Translator.GetString (Resources.StringPool.GetString442 ());
            case BookingStatus.NoShow:
                return Translator.GetString (Resources.StringPool.GetString443 ());
            case BookingStatus.Cancelled:
                return Translator.GetString ("Cancelled");
            default:
                return Translator.GetString (Resources.StringPool.GetString159 ());
            }
        }

        /// <summary>
        /// Draft and Cancelled share a class, and states not listed, such as Reserved and
        /// Tentative, get the default one.
        /// </summary>
        public static string StatusCssClass (BookingStatus status)
        {
            switch (status) {
            case BookingStatus.InHouse:
                return Resources.StringPool.GetString444 ();
            case BookingStatus.CheckedOut:
                return Resources.StringPool.GetString115 ();
            case BookingStatus.NoShow:
                return Resources.StringPool.GetString116 ();
            case BookingStatus.Draft:
            case BookingStatus.Cancelled:
                return Resources.StringPool.GetString55 ();
            default:
                return Resources.StringPool.GetString56 ();
            }
        }

        /// <summary>
        /// Only InHouse, CheckedOut and Draft have short texts of their own; every other status
        /// shares the default.
        /// </summary>
        public static string StatusShortText (BookingStatus status)
        {
            switch (status) {
            case BookingStatus.InHouse:
                return Resources.StringPool.GetString445 ();
            case BookingStatus.CheckedOut:
                return Resources.StringPool.GetString446 ();
            case BookingStatus.Draft:
                return Resources.StringPool.GetString447 ();
            default:
                return Resources.StringPool.GetString448 ();
            }
        }

        public static string Blocked => Translator.GetString (Resources.StringPool.GetString449 ());

        /// <summary>
        /// Uses the same split as RackStyles.CellStateClass: 2, 3, and every other value.
        /// </summary>
        public static string RoomKindText (int cleanState)
        {
            switch (cleanState) {
            case 2:
                return Translator.GetString (Resources.StringPool.GetString450 ());
            case 3:
                return Translator.GetString (Resources.StringPool.GetString451 ());
            default:
                return Translator.GetString (Resources.StringPool.GetString452 ());
            }
        }

        /// <summary>
        /// Reuses booking-state class names: 2 shares NoShow's, 3 shares Draft and Cancelled's, and
        /// the default shares InHouse's.
        /// </summary>
        public static string RoomKindCssClass (int cleanState)
        {
            switch (cleanState) {
            case 2:
                return Resources.StringPool.GetString116 ();
            case 3:
                return Resources.StringPool.GetString55 ();
            default:
                return Resources.StringPool.GetString444 ();
            }
        }

        public static string NightsText (int nights)
        {
            // Every count except exactly 1, including 0, goes through the plural format with the
            // number; 1 uses a fixed singular text.
            if (nights != 1)
                return string.Format (Translator.GetString (Resources.StringPool.GetString453 ()), nights);

            return Translator.GetString (Resources.StringPool.GetString454 ());
        }

        public static string StaySummary (StayInfo stay)
        {
            // Joins nights, rooms and arrival date with one separator, then adds another before
            // the departure date. For a 3-night stay, NightsText(3) comes first, then RoomsText,
            // then both formatted dates.
            return NightsText (stay.Nights) + Resources.StringPool.GetString23 () + stay.RoomsText +
                Resources.StringPool.GetString23 () + FormatDate (stay.ArrivalDay) +
                Resources.StringPool.GetString57 () + FormatDate (stay.DepartureDay);
        }
    }
}
