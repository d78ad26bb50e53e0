/*
 * Keeps one rack stylesheet installed on the default display and provides helpers that tag cell
 * containers with state classes. ApplyTheme compares the theme's dark flag with the one it last
 * loaded and replaces the provider only when the two differ, so repeated calls from page
 * constructors do no work. ResolveColors turns a template into CSS in two passes: palette
 * placeholders become theme colour strings, then numeric tokens matched by a regex are rewritten
 * as plain integers. CellStateClass maps a numeric cell state onto one of three class names, and
 * CreateCellContainer applies that class together with a fixed one.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Gtk;

namespace App.Hotel
{
    // The occupancy rack's stylesheet, resolved against the current theme palette.
    public static class RackStyles
    {
        /// <summary>
        /// Brace placeholders hold colour names such as {Card} and sizes such as {6}. Start cells
        /// get a 4px left border, and rules such as ht-blocked.ht-start set its colour per state;
        /// they override plain ht-start by specificity even where they come first.
        /// </summary>
        private const string Css = "\n" +
            ".ht-rack { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; padding: {6}px; }\n" +
            ".ht-roomhead { font-size: {15}px; font-weight: 700; color: {Ink}; padding: {4}px {8}px; }\n" +
            ".ht-roomsub { font-size: {11}px; color: {InkMuted}; }\n" +
            ".ht-dayhead { font-size: {12}px; font-weight: 700; color: {InkMuted}; padding: {4}px 0; }\n" +
            ".ht-dayhead.ht-today { color: {Primary}; }\n" +
            ".ht-dayhead.ht-weekend { color: {Warning}; }\n" +
            "button.ht-cell { min-height: {44}px; min-width: {56}px; padding: 0; border: 1px solid {Border}; border-radius: 6px; box-shadow: none; background-image: none; background-color: {Field}; margin: 1px; }\n" +
            "button.ht-cell:hover { background-color: {TileHover}; }\n" +
            "button.ht-cell.ht-reserved { background-color: {AccentBg}; border-color: {AccentBorder}; }\n" +
            "button.ht-cell.ht-inhouse { background-color: {SuccessBg}; border-color: {SuccessBorder}; }\n" +
            "button.ht-cell.ht-draft { background-color: {WarningBg}; border-color: {WarningBorder}; }\n" +
            "button.ht-cell.ht-done { background-color: {Field}; border-color: {Border}; opacity: 0.7; }\n" +
            "button.ht-cell.ht-blocked { background-color: {DangerBg}; border-color: {DangerBorder}; opacity: 0.8; }\n" +
            "button.ht-cell.ht-blocked.ht-start { border-left-color: {Danger}; }\n" +
            "button.ht-cell.ht-start { border-left: 4px solid {Accent}; border-top-left-radius: 10px; border-bottom-left-radius: 10px; }\n" +
            "button.ht-cell.ht-inhouse.ht-start { border-left-color: {Success}; }\n" +
            "button.ht-cell.ht-draft.ht-start { border-left-color: {Warning}; }\n" +
            "button.ht-cell.ht-selected { border-color: {Primary}; border-width: 2px; }\n" +
            ".ht-cell label { font-size: {12}px; font-weight: 600; color: {Ink}; }\n" +
            ".ht-dot { border-radius: 999px; min-width: {10}px; min-height: {10}px; }\n" +
            ".ht-dot.ht-clean { background-color: {Success}; }\n" +
            ".ht-dot.ht-dirty { background-color: {Danger}; }\n" +
            ".ht-dot.ht-cleaning { background-color: {Warning}; }\n" +
            "button.gy-locker.ht-dirty { background-color: {DangerBg}; border-color: {DangerBorder}; }\n" +
            "button.gy-locker.ht-cleaning { background-color: {WarningBg}; border-color: {WarningBorder}; }\n" +
            "button.gy-locker.ht-clean { background-color: {SuccessBg}; border-color: {SuccessBorder}; }\n" +
            ".ht-dirty .gy-locker-who { color: {Danger}; }\n" +
            ".ht-cleaning .gy-locker-who { color: {Warning}; }\n" +
            ".ht-clean .gy-locker-who { color: {Success}; }\n" +
            ".ht-total { font-size: {22}px; font-weight: 800; color: {Ink}; }\n" +
            ".ht-row-total { font-size: {15}px; font-weight: 700; color: {Ink}; }\n";

        /// <summary>
        /// Shared by every caller; null until the first ApplyTheme.
        /// </summary>
        private static CssProvider provider;
        /// <summary>
        /// The IsDark value the current provider was built for.
        /// </summary>
        private static bool loadedDark;

        // Loads the stylesheet once per theme; a switch between light and dark reloads it.
        public static void ApplyTheme ()
        {
            // Refresh runs first, so IsDark reflects the current theme before it is compared.
            AppTheme.Refresh ();
            if (provider != null && loadedDark == AppTheme.IsDark)
                return;

            // The old provider is removed before the new one is added, so the light and dark
            // sheets don't pile up on the display.
            if (provider != null)
                StyleContext.RemoveProviderForDisplay (Gdk.Display.Default, provider);

            provider = new CssProvider ();
            provider.LoadFromData (ResolveColors (Resources.StringPool.GetString415 ()));
            StyleContext.AddProviderForDisplay (Gdk.Display.Default, provider, 661u);
            loadedDark = AppTheme.IsDark;
        }

        private static string ResolveColors (string css)
        {
            // Each placeholder is replaced by plain text search, one palette entry after another.
            css = css
                .Replace (Resources.StringPool.GetString416 (), AppTheme.CardBg)
                .Replace (Resources.StringPool.GetString417 (), AppTheme.Field)
                .Replace (Resources.StringPool.GetString418 (), AppTheme.Border)
                .Replace (Resources.StringPool.GetString419 (), AppTheme.Primary)
                .Replace (Resources.StringPool.GetString420 (), AppTheme.Ink)
                .Replace (Resources.StringPool.GetString421 (), AppTheme.InkMuted)
                .Replace (Resources.StringPool.GetString422 (), AppTheme.TileHover)
                .Replace (Resources.StringPool.GetString423 (), AppTheme.Success)
                .Replace (Resources.StringPool.GetString424 (), AppTheme.SuccessBg)
                .Replace (Resources.StringPool.GetString425 (), AppTheme.SuccessBorder)
                .Replace (Resources.StringPool.GetString426 (), AppTheme.Warning)
                .Replace (Resources.StringPool.GetString427 (), AppTheme.WarningBg)
                .Replace (Resources.StringPool.GetString428 (), AppTheme.WarningBorder)
                .Replace (Resources.StringPool.GetString429 (), AppTheme.Danger)
                .Replace (Resources.StringPool.GetString430 (), AppTheme.DangerBg)
                .Replace (Resources.StringPool.GetString431 (), AppTheme.DangerBorder)
                .Replace (Resources.StringPool.GetString432 (), AppTheme.Accent)
                .Replace (Resources.StringPool.GetString433 (), AppTheme.AccentBg)
                .Replace (Resources.StringPool.GetString434 (), AppTheme.AccentBorder);

            // Each match is replaced by its first capture group, parsed with int.Parse and written
            // back with the invariant culture; for example a group of "06" becomes "6". A group
            // that int.Parse cannot read throws FormatException.
            return Regex.Replace (css, Resources.StringPool.GetString435 (),
                m => int.Parse (m.Groups[1].Value).ToString (CultureInfo.InvariantCulture));
        }

        public static Widget CreateCellContainer (int state)
        {
            Widget box = new Box (Orientation.Horizontal, 0);
            box.Halign = Align.Center;
            box.Valign = Align.Center;
            // Every container carries this fixed class plus exactly one state class.
            box.AddCssClass (Resources.StringPool.GetString436 ());
            box.AddCssClass (CellStateClass (state));
            return box;
        }

        public static string CellStateClass (int state)
        {
            // States 2 and 3 have their own classes; any other value, including 0 and negatives,
            // gets the default class.
            switch (state) {
            case 2:
                return Resources.StringPool.GetString437 ();
            case 3:
                return Resources.StringPool.GetString438 ();
            default:
                return Resources.StringPool.GetString439 ();
            }
        }
    }
}
