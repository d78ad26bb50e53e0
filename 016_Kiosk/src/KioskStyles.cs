/*
 * Builds the kiosk GTK theme from one CSS template, installs it display-wide, and supplies widget
 * factories that apply its ks- classes. The template names colours as {Const} placeholders and
 * sizes as {n}px. Scaled fills in the constants, remaps the hex values onto AxisWebPalette
 * colours, then multiplies every px number by the scale. ApplyScale keeps a single CssProvider in
 * static state and rebuilds it only when the scale moves by at least 0.01, so repeated calls are
 * cheap. The widget helpers only set classes and layout properties; FormatQuantity formats counts
 * for display.
 */
using System;
using System.Text.RegularExpressions;
using Gdk;
using Gtk;
using Warehouse.AxisWidgets;

namespace Kiosk {
    /// <summary>
    /// The kiosk look: the theme CSS scaled up to self-ordering size, every
    /// pixel value multiplied by the scale factor (Scaled, ApplyScale), plus
    /// the widget helpers that wear its classes.
    /// </summary>
    public static class KioskStyles {
        /// <summary>
        /// These must stay public string fields. Scaled resolves {Name} placeholders through
        /// typeof(KioskStyles).GetField, which with default binding finds only public members, and
        /// any non-string value falls back to the bare name.
        /// </summary>
        public const string Primary      = "#1F4FA8";
        public const string PrimaryHover = "#2A62C4";
        public const string Ink          = "#163A75";
        public const string InkSoft      = "#4A7BD0";
        public const string InkMuted     = "#7A93BF";
        public const string Tile         = "#BBD6F7";
        public const string TileHover    = "#A9CBF4";
        public const string AppBg        = "#EEF4FD";
        public const string Card         = "#FFFFFF";
        public const string Field        = "#E6EFFC";
        public const string Border       = "#D3E2F7";
        public const string Danger       = "#E53935";
        public const string Ok           = "#2E9E4F";
        public const string White        = "#FFFFFF";

        /// <summary>
        /// Rule blocks open with a brace followed by a space, so only braces wrapping a bare word,
        /// such as {Ink} or {12}, count as placeholders. Every px value is scaled, placeholder or
        /// not: border-radius: 12px grows just as {12}px does. Unitless values such as padding: 0,
        /// opacity and rgba stay as written.
        /// </summary>
        const string Css = @"
.ks-page { background-color: {AppBg}; background-image: none; }
.ks-header { background-color: {Card}; background-image: none; border-bottom: 1px solid {Border}; padding: {12}px {20}px; }
.ks-title { font-size: {26}px; font-weight: 700; color: {Ink}; }
.ks-subtitle { font-size: {18}px; font-weight: 600; color: {InkSoft}; }
.ks-caption { font-size: {17}px; font-weight: 700; color: {Ink}; }
.ks-caption-bar { background-color: {Tile}; background-image: none; border-radius: 3px; min-width: 6px; }
.ks-banner { background-color: {Primary}; background-image: none; border-radius: 14px; }
.ks-banner-title { font-size: {40}px; font-weight: 800; color: {White}; }
.ks-banner-sub { font-size: {20}px; font-weight: 600; color: {White}; }
.ks-card { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; }
.ks-card.ks-pressed { background-color: {Field}; }
button.ks-card-body { padding: 0; border: none; border-radius: 12px 12px 0 0; box-shadow: none; background-image: none; background-color: transparent; }
button.ks-card-body:hover { background-color: {Field}; }
button.ks-card-body:active { background-color: {Tile}; }
.ks-item-name { font-size: {14}px; font-weight: 600; color: {InkSoft}; }
.ks-item-price { font-size: {16}px; font-weight: 700; color: {Ink}; }
.ks-glyph { font-size: {44}px; font-weight: 700; color: {InkSoft}; }
button.ks-plus { min-width: {38}px; min-height: {38}px; padding: 0; border: none; border-radius: 999px; box-shadow: none; background-image: none; background-color: {Tile}; color: {Ink}; font-size: {22}px; font-weight: 700; }
button.ks-plus:hover, button.ks-plus:active { background-color: {TileHover}; }
button.ks-btn { min-height: {64}px; padding: {8}px {16}px; border: none; border-radius: 12px; box-shadow: none; background-image: none; font-size: {17}px; font-weight: 700; }
button.ks-btn.ks-secondary { background-color: {Tile}; color: {Ink}; }
button.ks-btn.ks-secondary:hover, button.ks-btn.ks-secondary:active { background-color: {TileHover}; }
button.ks-btn.ks-primary { background-color: {Primary}; color: {White}; }
button.ks-btn.ks-primary:hover, button.ks-btn.ks-primary:active { background-color: {PrimaryHover}; }
button.ks-btn.ks-tile { min-height: {200}px; font-size: {20}px; }
button.ks-btn:disabled { opacity: 0.45; }
button.ks-icon { min-width: {44}px; min-height: {44}px; padding: 0; border: none; border-radius: 999px; box-shadow: none; background-image: none; background-color: transparent; color: {Ink}; font-size: {26}px; font-weight: 700; }
button.ks-icon:hover { background-color: {Field}; }
.ks-summary { background-color: {Field}; background-image: none; border-radius: 12px; padding: {12}px {24}px; }
.ks-summary-label { font-size: {16}px; font-weight: 600; color: {Ink}; }
.ks-summary-total-label { font-size: {22}px; font-weight: 600; color: {Ink}; }
.ks-summary-value { font-size: {18}px; font-weight: 700; color: {Ink}; }
.ks-total { font-size: {32}px; font-weight: 800; color: {Ink}; }
.ks-footer { background-color: {Card}; background-image: none; border-top: 1px solid {Border}; padding: {14}px {20}px; }
.ks-cart-list { background-color: {Tile}; background-image: none; border-radius: 14px; padding: {12}px; }
.ks-cart-row { background-color: {Field}; background-image: none; border-radius: 10px; }
.ks-cart-image { background-color: {Card}; background-image: none; border-radius: 10px 0 0 10px; }
.ks-cart-name { font-size: {18}px; font-weight: 700; color: {Ink}; }
.ks-cart-mods { font-size: {14}px; font-weight: 500; color: {InkSoft}; }
.ks-cart-price { font-size: {17}px; font-weight: 700; color: {Ink}; }
.ks-cart-sum { font-size: {20}px; font-weight: 700; color: {Ink}; }
.ks-sep { background-color: {Tile}; background-image: none; min-width: 1px; }
button.ks-step { min-width: {40}px; min-height: {40}px; padding: 0; border: none; border-radius: 999px; box-shadow: none; background-image: none; background-color: {Tile}; color: {Ink}; font-size: {22}px; font-weight: 700; }
button.ks-step:hover, button.ks-step:active { background-color: {TileHover}; }
.ks-qty { font-size: {20}px; font-weight: 700; color: {Ink}; min-width: {44}px; }
button.ks-remove { min-width: {40}px; min-height: {40}px; padding: 0; border: none; border-radius: 999px; box-shadow: none; background-image: none; background-color: transparent; color: {Danger}; font-size: {26}px; font-weight: 700; }
button.ks-remove:hover { background-color: {Field}; }
.ks-sheet-name { font-size: {30}px; font-weight: 700; }
.ks-sheet-price { font-size: {30}px; font-weight: 700; }
.ks-sheet-label { font-size: {18}px; font-weight: 700; }
.ks-sheet-final { font-size: {28}px; font-weight: 800; }
.ks-sheet-qty { font-size: {22}px; font-weight: 700; min-width: {44}px; }
button.ks-chip { min-height: {40}px; padding: 0 {18}px; border: 2px solid {Tile}; border-radius: 999px; box-shadow: none; background-image: none; background-color: transparent; color: {White}; font-size: {16}px; font-weight: 600; }
button.ks-chip:hover { background-color: rgba(255,255,255,0.08); }
button.ks-chip:checked { background-color: {PrimaryHover}; border-color: {PrimaryHover}; color: {White}; }
.ks-qr-frame { background-color: {Field}; background-image: none; border-radius: 14px; padding: {24}px; }
.ks-done-icon { font-size: {96}px; color: {Ok}; }
.ks-done-title { font-size: {34}px; font-weight: 800; color: {Ink}; }
.ks-done-text { font-size: {20}px; font-weight: 600; color: {InkSoft}; }
.ks-order-no { font-size: {56}px; font-weight: 800; color: {Primary}; }
";

        /// <summary>
        /// This is the provider registered on the default display, or null before the first
        /// ApplyScale; it is kept so a rescale can remove it.
        /// </summary>
        static CssProvider provider;
        /// <summary>
        /// Scale the current provider was built with; it is only meaningful while provider is
        /// non-null.
        /// </summary>
        static double loadedScale;

        /// <summary>
        /// Reload the theme at a given scale. Reloading the same scale is
        /// skipped by a tolerance test.
        /// </summary>
        public static void ApplyScale(double scale) {
            // The first call always loads because provider is null. For example, after loading at
            // 1.5, a call with 1.505 returns here (difference 0.005), while 1.52 rebuilds.
            if (provider != null && Math.Abs(loadedScale - scale) < 0.01) {
                return;
            }
            if (provider != null) {
                // A scale change replaces the provider (not layers a second copy).
                StyleContext.RemoveProviderForDisplay(Display.Default, provider);
            }
            provider = new CssProvider();
            provider.LoadFromData(Scaled(Css, scale));
            StyleContext.AddProviderForDisplay(
                Display.Default, provider, 660);
            // This is recorded last, so the tolerance test compares against the scale of the
            // provider now installed.
            loadedScale = scale;
        }

        /// <summary>
        /// Three passes run in a fixed order: placeholder fill, palette remap, px scaling. The
        /// order matters because the remap needs the hex text in place, and the px pattern needs
        /// digits directly before px, which {12}px only has once the braces are gone. A word that
        /// names no field, such as an unknown name, stays as its bare text.
        /// </summary>
        static string Scaled(string css, double scale) {
            // Replacement works on the literal hex text, so constants that share a value (Card and
            // White are both #FFFFFF) map to the same palette colour whichever comes first.
            // The template's {Name} and {12} placeholders: a colour constant's value, or the number itself.
            css = Regex.Replace(css, @"\{(\w+)\}", m => typeof(KioskStyles).GetField(m.Groups[1].Value)?.GetValue(null) as string ?? m.Groups[1].Value);
            // Each Replace is an ordinal, case-sensitive swap over the whole sheet in sequence. A
            // later Replace therefore also rewrites palette text written by an earlier one if the
            // text matches.
            css = css
                .Replace(KioskStyles.Primary, AxisWebPalette.Red)
                .Replace(KioskStyles.Ink, AxisWebPalette.Black)
                .Replace(KioskStyles.InkSoft, AxisWebPalette.Gray)
                .Replace(KioskStyles.InkMuted, AxisWebPalette.GrayDark)
                .Replace(KioskStyles.Tile, AxisWebPalette.Background)
                .Replace(KioskStyles.TileHover, AxisWebPalette.GrayLight)
                .Replace(KioskStyles.AppBg, AxisWebPalette.White)
                .Replace(KioskStyles.Card, AxisWebPalette.White)
                .Replace(KioskStyles.Field, AxisWebPalette.Background)
                .Replace(KioskStyles.Border, AxisWebPalette.GrayBorder)
                .Replace(KioskStyles.Danger, AxisWebPalette.Red)
                .Replace(KioskStyles.Ok, AxisWebPalette.Success)
                .Replace(KioskStyles.White, AxisWebPalette.White);
            // Each number is parsed and printed with the invariant culture, so decimal-comma
            // locales cannot break it, and it is rounded by Math.Round's default half-to-even
            // rule. At scale 1.5, {12}px becomes 18px, 1px becomes 2px, 3px (4.5) becomes 4px and
            // 999px (1498.5) becomes 1498px.
            return Regex.Replace(css, @"([0-9]*\.?[0-9]+)px",
                m => ((int)Math.Round(
                        double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) * scale))
                    .ToString(
                        System.Globalization.CultureInfo.InvariantCulture) + "px");
        }

        /// <summary>
        /// One label with its space-separated class names.
        /// </summary>
        public static Label CreateLabel(
            string classes, string text = null, float xAlign = 0f) {
            // An xAlign of 0 puts text at the start edge and 0.5 centres it; Yalign 0.5 centres it
            // vertically.
            Label label = new Label();
            label.Xalign = xAlign;
            label.Yalign = 0.5f;
            // Repeated spaces give empty entries, which the length check skips. A null classes
            // string throws NullReferenceException here.
            string[] cssClasses = classes.Split(' ');
            foreach (string name in cssClasses) {
                if (name.Length > 0) {
                    label.AddCssClass(name);
                }
            }
            // A null text leaves the label empty.
            if (text != null) {
                label.Text = text;
            }
            return label;
        }


        /// <summary>
        /// Sets a widget's ink colour through the shared surface helper.
        /// </summary>
        public static void SetWidgetInk(Widget widget, string color) {
            // Unlike the CSS colours, this value does not go through Scaled's palette remap; it
            // reaches AxisWebPalette.C exactly as given.
            AxisSurfaces.SetInk(widget, AxisWebPalette.C(color));
        }

        /// <summary>A labelled button carrying its theme classes.</summary>
        public static Button CreateActionButton(string text, bool isPrimary, string name = null) {
            // Setting Label makes GTK create a Label child, which the type test below adjusts.
            Button button = new Button { Label = text };
            if (name != null) {
                button.Name = name;
            }
            button.AddCssClass("ks-btn");
            // Non-primary buttons get ks-tile, the tall tile style ({200}px minimum height before
            // scaling), not ks-secondary.
            button.AddCssClass(
                isPrimary ? "ks-primary" : "ks-tile");
            // Ellipsizing stops a long caption from widening the button; the text is cut with an
            // ellipsis instead.
            if (button.Child is Label caption) {
                caption.Ellipsize = Pango.EllipsizeMode.End;
                caption.Justify = Justification.Center;   // wrapped languages center
            }
            return button;
        }

        /// <summary>
        /// A tile button: an optional figure above a centered, wrapping caption.
        /// </summary>
        public static Button CreateContentButton(
            Widget figure, string text, bool isPrimary, string name = null) {
            // This uses the same classes as CreateActionButton, but with a custom child box
            // instead of a Label, so the caption wraps rather than ellipsizes.
            Button button = new Button();
            if (name != null) {
                button.Name = name;
            }
            button.AddCssClass("ks-btn");
            button.AddCssClass(isPrimary ? "ks-primary" : "ks-tile");
            Box content = new Box(Gtk.Orientation.Vertical, 4);
            content.Halign = Align.Center;
            content.Valign = Align.Center;
            // A null figure leaves only the caption. The caller's figure has its Halign
            // overwritten.
            if (figure != null) {
                figure.Halign = Align.Center;
                content.Append(figure);
            }
            Label caption = new Label(text);
            caption.Xalign = 0.5f;
            caption.Justify = Justification.Center;
            caption.Wrap = true;
            // WordChar breaks at word boundaries and falls back to character breaks when a single
            // word is wider than the line.
            caption.LineWrapMode = Pango.WrapMode.WordChar;
            content.Append(caption);
            button.Child = content;
            return button;
        }

        /// <summary>A labelled button with a single given class.</summary>
        public static Button CreateNamedButton(string text, string cssClass, string name = null) {
            // Only cssClass is added, with no ks-btn base, so classes such as ks-step or ks-icon
            // carry their whole look in that one rule.
            Button button = new Button { Label = text };
            if (name != null) {
                button.Name = name;
            }
            button.AddCssClass(cssClass);
            return button;
        }

        /// <summary>
        /// The inner content column: padding lives on this child, never on
        /// the card container.
        /// </summary>
        public static Box CreateCenteredBox(Widget content) {
            Box holder = new Box(Gtk.Orientation.Vertical, 0);
            holder.AddCssClass("ks-card-body");
            holder.Append(content);
            return holder;
        }

        /// <summary>A slim accent stripe beside a caption label --- the mark
        /// for a section title.</summary>
        public static Box CreateAccentLabelRow(Label caption) {
            // The 10 of spacing here and the sizes below are widget properties, not CSS, so Scaled
            // never touches them and they stay fixed at any scale.
            Box row = new Box(Gtk.Orientation.Horizontal, 10);
            Box bar = new Box(Gtk.Orientation.Vertical, 0);
            bar.AddCssClass("ks-caption-bar");
            // The width request of 6 uses -1 for natural height. The CSS min-width on
            // ks-caption-bar is scaled, so at scale 2 the CSS asks for 12px while this request
            // stays at 6.
            bar.SetSizeRequest(6, -1);
            row.Append(bar);
            caption.AddCssClass("ks-caption");
            caption.Hexpand = true;
            // The passed label is changed in place: it gets a class, expands to fill the row and
            // ellipsizes at the end.
            caption.Ellipsize = Pango.EllipsizeMode.End;
            row.Append(caption);
            return row;
        }

        /// <summary>
        /// How many of an item a line reads: whole numbers print bare; a
        /// fractional quantity goes through Quantity.ToString.
        /// </summary>
        public static string FormatQuantity(double quantity) {
            // The 1e-7 tolerance decides the branch. 4.00000000002 prints as 4, while 2.5 (0.5
            // away from its rounded value 2) goes to Quantity.ToString.
            double whole = Math.Round(quantity);
            if (Math.Abs(quantity - whole) < 0.0000001) {
                // Whole numbers use the current culture, with no decimals and no group separators.
                return whole.ToString("0",
                    System.Globalization.CultureInfo.CurrentCulture);
            }
            return Warehouse.Business.Entities.Quantity.ToString(quantity);
        }
    }
}
