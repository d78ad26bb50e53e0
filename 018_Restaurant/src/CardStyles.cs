/*
 * Holds the shared look of the restaurant order cards: a stylesheet text registered with the
 * default display the first time any card or row asks for it, and factory helpers that build
 * labels with space-separated style classes and an optional ink colour. OrderCard and
 * OrderDetailRow call EnsureStylesheet in their constructors, so the static provider is set once
 * and later calls return early. SetInkColor accepts only six- or eight-digit hex colours, so
 * callers may pass any string and non-colours are ignored. The same file registers a
 * setup-assistant purpose that makes the entity picker the startup page when chosen.
 */
using ValtaTro.Addins;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Presentation;
using Warehouse.Presentation.SetupAssistant;
using Localization;
using Gtk;
using System;

namespace Restaurant
{
    /// <summary>One-time CSS provider and label helpers for the order cards and their rows.</summary>
    public static class CardStyles
    {
        /// <summary>
        /// Hex colour strings in the form SetInkColor accepts, so any of them can be passed as a
        /// label's ink.
        /// </summary>
        public const string InkMuted = "#B9C3D2";
        public const string InkSubtle = "#8A94A2";
        public const string OnLight = "#0A2347";
        public const string Ok = "#73C200";
        public const string Warn = "#FF8D28";
        public const string Danger = "#FF383C";
        /// <summary>
        /// Covers the card frame and its state variants, header texts, status pills, the guest
        /// button, line rows with their sent, ready and chosen states, and the stepper and remove
        /// keys; each selector pairs a widget type with class names, so a class takes effect only
        /// on the matching kind of widget.
        /// </summary>
        const string Css = @"
.order-card { border-radius: 10px; border: 2px solid #3E5A8C; padding: 0; background-image: none; background-color: #0F2A55; }
.order-card.is-others { background-color: #2E333B; border-color: #3D434D; }
.order-card.has-ready { border-color: #3C74D8; }
.order-card.is-current { border-color: #73C200; }
box.rc-head { padding: 10px 12px; }
label.rc-title { font-size: 17px; font-weight: 600; }
label.rc-small { font-size: 13px; }
label.rc-amount { font-size: 17px; font-weight: 600; }
label.rc-pill { padding: 1px 8px; border-radius: 999px; background-color: rgba(255,255,255,0.14); font-size: 12px; font-weight: 600; }
label.rc-pill.ok { background-color: #73C200; }
label.rc-pill.warn { background-color: #FF8D28; }
label.rc-pill.accent { background-color: #2A62C4; }
button.rc-guest { border: none; border-radius: 10px; box-shadow: none; background-image: none; background-color: #FF8D28; padding: 10px 14px; }
button.rc-guest:hover { background-color: #FFA04D; }
button.rc-key.rc-primary { background-color: #2A62C4; }
button.rc-key.rc-primary:hover { background-color: #3C74D8; }
box.rc-lines { padding: 0 8px 8px 8px; }
box.rc-caption { margin: 8px 2px 4px 2px; }
label.rc-caption { font-size: 12px; font-weight: 600; letter-spacing: 0.04em; }
box.rc-line { border: 1px solid transparent; border-radius: 8px; background-color: #163A75; padding: 8px 12px; margin-bottom: 4px; }
box.rc-line.is-sent { padding: 6px 10px; }
box.rc-line.is-ready { box-shadow: inset 3px 0 0 #73C200; }
box.rc-line.is-chosen { border-color: #3C74D8; background-color: #1E4B8F; }
label.rc-name { font-size: 15px; font-weight: 600; }
label.rc-sum { font-size: 15px; font-weight: 600; }
label.rc-sub { font-size: 12px; }
box.rc-edit { margin-top: 8px; }
box.rc-step { border-radius: 8px; }
button.rc-key { min-width: 40px; min-height: 40px; padding: 0 10px; border: none; border-radius: 8px; box-shadow: none; background-image: none; background-color: #2E333B; font-size: 16px; }
button.rc-key:hover { background-color: #2A62C4; }
box.rc-step > button.rc-key { border-radius: 0; }
box.rc-step > button.rc-key:first-child { border-radius: 8px 0 0 8px; }
box.rc-step > button.rc-key:last-child { border-radius: 0 8px 8px 0; }
label.rc-qty { min-width: 64px; background-color: #0A2347; font-size: 15px; font-weight: 600; }
button.rc-drop { min-width: 40px; min-height: 40px; padding: 0; border: 2px solid #FF383C; border-radius: 999px; box-shadow: none; background-image: none; background-color: transparent; font-size: 18px; }
button.rc-drop:hover { background-color: #FF383C; }
";
        /// <summary>
        /// Non-null once the stylesheet is registered; it is the guard that keeps EnsureStylesheet
        /// from adding a second provider.
        /// </summary>
        static CssProvider provider;

        /// <summary>Applies the CSS once, at a priority just above the application's.</summary>
        public static void EnsureStylesheet ()
        {
            if (provider != null)
                return;
            provider = new CssProvider ();
            provider.LoadFromData (Css);
            // Priority 650 is also below GTK's user priority of 800, so user overrides still win.
            // The null-forgiving operator assumes a default display exists, so this must run after
            // GTK has opened one.
            StyleContext.AddProviderForDisplay (Gdk.Display.Default!, provider, 650);
        }

        /// <summary>
        /// Example: "#73C200" and "73C200" match the pattern, as does an eight-digit form with
        /// alpha; a three-digit "#FFF" or a null value returns without touching the widget.
        /// </summary>
        public static void SetInkColor (Widget widget, string value)
        {
            // A value that is no colour (a font's name, a word) leaves the ink as it is.
            if (value == null || !System.Text.RegularExpressions.Regex.IsMatch (value, "^#?([0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$"))
                return;
            AxisSurfaces.SetInk (widget, AxisWebPalette.C (value));
        }

        /// <summary>
        /// Each space-separated word becomes one style class; xalign 0 places the text at the start
        /// and 1 at the end, while Yalign is fixed at the centre. Ink goes through SetInkColor, so
        /// a non-colour ink string is ignored.
        /// </summary>
        public static Label CreateLabel (string classes, string ink = null, float xalign = 0)
        {
            var label = new Label { Xalign = xalign, Yalign = 0.5f };
            foreach (var cssClass in classes.Split (' '))
                label.AddCssClass (cssClass);
            if (ink != null)
                SetInkColor (label, ink);
            return label;
        }

        /// <summary>A pill label with the given text and an optional extra style class.</summary>
        public static Label CreateStyledLabel (string text, string cssClass = null)
        {
            // The base classes come from the string table; the table's ink is applied only when a
            // class is given and it differs from StringTable.GetString19, otherwise the label
            // keeps the stylesheet's colour. The extra class is added after the base ones.
            var label = CreateLabel (StringTable.GetString70 (),
                cssClass == null || cssClass == StringTable.GetString19 () ? null : StringTable.GetString71 (), 0);
            if (cssClass != null)
                label.AddCssClass (cssClass);
            label.Text = text;
            return label;
        }
    }

    /// <summary>Setup assistant purpose for the restaurant.</summary>
    [Extension ("/Warehouse/Presentation/SetupAssistant/Purpose")]
    public class RestaurantSetupPurpose : PurposeBase
    {
        public override int Ordinal => 1;

        public override string[] Modules => new[] {
            StringTable.GetString72 (),
            StringTable.GetString73 ()
        };

        protected override string Label => Translator.GetString (StringTable.GetString74 (), null);

        /// <summary>
        /// Expression-bodied, so every read loads a fresh image at 220 by 170.
        /// </summary>
        public override Gtk.Image Image =>
                FormHelper.LoadImage (StringTable.GetString75 (), 220, 170);

        public override void Select ()
        {
            // Choosing this purpose only records the startup page by the picker's full type name;
            // nothing is opened here.
            BusinessDomain.AppConfiguration.StartupPageClass = typeof (EntityPicker).FullName;
        }
    }
}
