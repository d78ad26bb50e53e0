using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Component;

namespace Kiosk
{
    /// <summary>The program's configuration and markup as the kiosk reaches them.</summary>
    internal static class AppHost
    {
        public static ConfigurationHolder AppConfig => BusinessDomain.AppConfiguration;

        /// <summary>Pango markup of a text in a size, colour (a name or #RRGGBB, null for none) and style.</summary>
        public static string Markup(string text, PangoStyle.TextSize size, string color, bool bold, bool italic, bool underline, bool strikethrough)
        {
            return new PangoStyle { Text = text, Size = size, ColorText = color, Bold = bold, Italic = italic, Underline = underline, Strikethrough = strikethrough }.ToString();
        }

        /// <summary>A copy of a list of ids (null: an empty list), to change without touching the original.</summary>
        public static List<long> CopyIds(IEnumerable<long> ids)
        {
            return ids?.ToList() ?? new List<long>();
        }
    }

    /// <summary>Text and widget helpers the kiosk's screens call.</summary>
    internal static class KioskExtensions
    {
        /// <summary>The text with its first letter in capitals.</summary>
        public static string ToFirstUpperWord(this string text)
        {
            return Warehouse.Data.Str.ToFirstUpperWord(text);
        }

        /// <summary>The box's children, first to last.</summary>
        public static IEnumerable<Gtk.Widget> ChildWidgets(this Gtk.Box box)
        {
            for (Gtk.Widget child = box.FirstChild; child != null; child = child.NextSibling)
                yield return child;
        }
    }
}
