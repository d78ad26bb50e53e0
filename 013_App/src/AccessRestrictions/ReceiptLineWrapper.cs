/*
 * Adds a label/value row to a receipt line list with the serial number appended to the title. A
 * serial longer than 15 characters is split over two rows: the first carries the title, and the
 * second carries the given value.
 */
using System;
using System.Collections.Generic;
using App.Resources;

namespace AccessRestrictions
{
    public class ReceiptLineWrapper
    {
        public static void AddWrappedLine(
            List<KeyValuePair<string, string>> lines,
            string title,
            string value,
            string serialNumber)
        {
            var remaining = serialNumber;

            // For a 30-character serial, the first row takes 25 characters with a StringTable
            // placeholder as its value. The second row takes the remaining 5 characters and the
            // value. A 16-character serial leaves nothing for the second row, so that row holds
            // only the prefix.
            if (remaining.Length > 15)
            {
                var len = Math.Min(25, remaining.Length);
                lines.Add(new KeyValuePair<string, string>(title + StringTable.GetString329() + remaining.Substring(0, len), StringTable.GetString80()));
                remaining = remaining.Substring(len);

                len = Math.Min(15, remaining.Length);
                lines.Add(new KeyValuePair<string, string>(StringTable.GetString356() + remaining.Substring(0, len), value));
                return;
            }
            lines.Add(new KeyValuePair<string, string>(title + StringTable.GetString329() + remaining, value));
        }
    }
}
