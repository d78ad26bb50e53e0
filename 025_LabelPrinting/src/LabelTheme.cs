/*
 * Holds the CSS class names used by the label editor's widgets and a CSS template with {Token}
 * placeholders. ApplyTheme fills those placeholders from the current app palette, installs the
 * result as a display-wide provider, and replaces it when the palette switches between dark and
 * light. On its first call it subscribes to configuration changes so a Theme change reapplies the
 * styles by itself.
 */
using System.Collections.Generic;
using Gdk;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;

namespace LabelPrinting;

/// <summary>
/// Style classes and the themed CSS of the label editor, built from the app palette so it follows the light and
/// dark themes.
/// </summary>
public static class LabelTheme
{
    /// <summary>
    /// These values must match the selectors in Css; renaming one side only leaves the widgets
    /// unstyled.
    /// </summary>
    public const string Page = "lbl-page";
    public const string Card = "lbl-card";
    public const string Section = "lbl-section";
    public const string Muted = "lbl-muted";
    public const string Layers = "lbl-layers";
    public const string Records = "lbl-records";
    public const string Avatar = "lbl-avatar";
    public const string Price = "lbl-price";
    public const string Chip = "lbl-chip";
    public const string Title = "lbl-title";
    public const string StatusBar = "lbl-status";
    public const string Dot = "lbl-dot";
    /// <summary>
    /// Only takes effect alongside Dot, since the rule selects elements carrying both classes.
    /// </summary>
    public const string DotOff = "lbl-dot-off";
    public const string Tools = "lbl-tools";
    public const string PrintBar = "lbl-printbar";

    /// <summary>
    /// Braces of CSS rules are left alone because only the exact token strings such as {Ink} are
    /// replaced.
    /// </summary>
    private const string Css =
@"
.lbl-page { background-color: {AppBg}; }
.lbl-card { background-color: {Card}; border: 1px solid {Border}; border-radius: 10px; }
.lbl-section { font-weight: bold; color: {Ink}; padding: 4px 2px; }
.lbl-muted { color: {InkMuted}; font-size: 9pt; }
.lbl-title { font-weight: bold; font-size: 13pt; }
.lbl-title entry, entry.lbl-title { font-weight: bold; font-size: 13pt; background-color: transparent; min-height: 28px; }
.lbl-title entry:focus, entry.lbl-title:focus { background-color: {Key}; }
list.lbl-layers, list.lbl-records { background-color: transparent; }
list.lbl-layers > row { border-radius: 6px; padding: 5px 6px; margin: 1px 4px; }
list.lbl-records > row { padding: 7px 10px; border-bottom: 1px solid {Border}; }
list.lbl-layers > row:hover, list.lbl-records > row:hover { background-color: alpha({Key}, 0.5); }
list.lbl-layers > row:selected, list.lbl-records > row:selected { background-color: {Key}; }
list.lbl-layers > row:selected label, list.lbl-records > row:selected label { color: {Ink}; }
list.lbl-records > row:selected label.lbl-muted, list.lbl-layers > row:selected label.lbl-muted { color: {InkMuted}; }
.lbl-avatar { background-color: {Key}; border-radius: 999px; min-width: 34px; min-height: 34px; }
.lbl-avatar label { color: {InkMuted}; font-weight: bold; font-size: 9pt; }
list.lbl-records > row:selected .lbl-avatar { background-color: {Pay}; }
list.lbl-records > row:selected .lbl-avatar label { color: #FFFFFF; }
label.lbl-price { font-weight: bold; color: {Ink}; }
button.lbl-chip { background-image: none; background-color: {Key}; border: none; box-shadow: none; border-radius: 999px;
    padding: 2px 12px; min-height: 22px; }
button.lbl-chip label { color: {Ink}; font-size: 9pt; }
button.lbl-chip:checked { background-color: alpha({Link}, 0.18); }
button.lbl-chip:checked label { color: {Link}; }
.lbl-status { background-color: {AppBg}; padding: 3px 12px; }
.lbl-status label { color: {InkMuted}; font-size: 9pt; }
.lbl-status button { background-image: none; background-color: transparent; border: none; box-shadow: none; min-height: 18px;
    min-width: 18px; padding: 0 6px; }
.lbl-status button:hover { background-color: {Key}; }
.lbl-dot { background-color: {Ok}; border-radius: 999px; min-width: 9px; min-height: 9px; }
.lbl-dot.lbl-dot-off { background-color: {InkMuted}; }
.lbl-tools { background-color: {Card}; border-bottom: 1px solid {Border}; padding: 2px 6px; }
.lbl-tools button, .lbl-tools menubutton > button { background-image: none; background-color: transparent; border: none;
    box-shadow: none; padding: 3px 5px; min-height: 22px; }
.lbl-tools button:hover { background-color: {Key}; }
.lbl-tools button:checked { background-color: {TileOn}; }
.lbl-printbar { border-top: 1px solid {Border}; padding: 10px; }
";

        /// <summary>
        /// The provider currently installed, or null before the first apply.
        /// </summary>
        private static Gtk.CssProvider? provider;
        /// <summary>
        /// Whether the installed CSS was built from a dark palette; null until the first load.
        /// </summary>
        private static bool? loadedDark;
        /// <summary>
        /// Guards the configuration subscription so it is added only once.
        /// </summary>
        private static bool subscribed;

        public static void ApplyTheme()
        {
            // Without this flag every call would add another handler, and each Theme change would
            // rebuild the CSS once per handler.
            if (!subscribed)
            {
                subscribed = true;
                BusinessDomain.AppConfiguration.PropertyChanged += (_, p) =>
                {
                    if (p.PropertyName == nameof(Warehouse.Business.Configuration.Theme))
                    {
                        ApplyTheme();
                    }
                };
            }

            var p = AppStyle.Palette;
            // A palette change that keeps IsDark the same does not rebuild the CSS.
            if (provider is not null && loadedDark == p.IsDark)
            {
                return;
            }

            if (provider is not null)
            {
                // The old provider is removed first so two generations of rules never apply at
                // once.
                Gtk.StyleContext.RemoveProviderForDisplay(Gdk.Display.Default!, provider);
            }

            // In dark mode the border is the card colour mixed 14% toward white; in light mode it
            // is the rail border colour.
            var cardBorder = AppStyle.Hex(p.IsDark
                ? AxisWebPalette.Mix(p.Card, new global::Cairo.Color(1, 1, 1), 0.14)
                : p.RailBorder);
            var tokens = new Dictionary<string, string>
            {
                ["{AppBg}"] = AppStyle.Hex(p.AppBg),
                ["{Card}"] = AppStyle.Hex(p.Card),
                ["{Border}"] = cardBorder,
                ["{Key}"] = AppStyle.Hex(p.Key),
                ["{Ink}"] = AppStyle.Hex(p.Ink),
                ["{InkMuted}"] = AppStyle.Hex(p.InkMuted),
                ["{Link}"] = AppStyle.Hex(p.Link),
                ["{Pay}"] = AppStyle.Hex(p.Pay),
                ["{Ok}"] = AppStyle.Hex(p.Ok),
                ["{TileOn}"] = AppStyle.Hex(p.TileOn)
            };

            // Each token keeps its closing brace, so replacing {Ink} cannot touch {InkMuted}, and
            // the order of replacement does not matter.
            var css = Css;
            foreach (var kv in tokens)
            {
                css = css.Replace(kv.Key, kv.Value);
            }

            provider = new Gtk.CssProvider();
            provider.LoadFromData(css);
            Gtk.StyleContext.AddProviderForDisplay(Gdk.Display.Default!, provider, 605u);
            // Recorded only after the provider is installed, so the early-return check matches
            // what is actually loaded.
            loadedDark = p.IsDark;
        }
}
