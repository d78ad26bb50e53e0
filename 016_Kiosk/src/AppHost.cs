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
    }
}
