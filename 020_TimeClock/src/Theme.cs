/*
 * Holds the timeclock palette and a CSS sheet whose colours are named slots, and installs that
 * sheet as a display-wide style provider. Small factories build labels, buttons, chips, cards and
 * metric tiles that carry the sheet's classes. Every colour property picks a light or dark
 * resource value through IsDark, which reads the default Axis theme's palette, so each read
 * reflects the current appearance. ApplyTheme installs the resolved sheet and keeps the provider
 * together with the appearance it was built for. It rebuilds only when that appearance flips, and
 * the classes have no colours until it has run once.
 */
using System;
using System.Globalization;
using App.Resources;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Component;

namespace TimeClock
{
    // Visual language shared by the timeclock screens.
    public static class Theme
    {
        // Stylesheet with colour placeholders, resolved per appearance.
        private const string Css = "\n.tc-root { background-color: {AppBg}; background-image: none; }\n.tc-side { background-color: {Card}; background-image: none; border-right: 1px solid {Border}; padding: 8px; }\nbutton.tc-nav { min-height: 68px; min-width: 104px; padding: 6px; border: none; border-radius: 12px; box-shadow: none; background-image: none; background-color: transparent; color: {InkMuted}; font-size: 13px; font-weight: 600; }\nbutton.tc-nav:hover { background-color: {Field}; }\nbutton.tc-nav:checked { background-color: {Tile}; color: {Primary}; }\nbutton.tc-nav label { color: inherit; }\n.tc-card { background-color: {Card}; background-image: none; border-radius: 14px; border: 1px solid {Border}; padding: 16px; }\n.tc-card.tc-in { background-color: {SuccessBg}; border-color: {SuccessBorder}; }\n.tc-card.tc-out { background-color: {AccentBg}; border-color: {AccentBorder}; }\n.tc-card.tc-error { background-color: {DangerBg}; border-color: {DangerBorder}; }\n.tc-card label, .tc-row label { color: {Ink}; }\n.tc-clock { font-size: 64px; font-weight: 800; color: {Ink}; }\n.tc-date { font-size: 18px; color: {InkMuted}; }\n.tc-name { font-size: 26px; font-weight: 700; color: {Ink}; }\n.tc-state { font-size: 28px; font-weight: 800; color: {Ink}; }\n.tc-in .tc-state { color: {Success}; }\n.tc-out .tc-state { color: {Accent}; }\n.tc-error .tc-state { color: {Danger}; }\n.tc-title { font-size: 18px; font-weight: 700; color: {Ink}; }\n.tc-text { font-size: 15px; color: {Ink}; }\n.tc-sub { font-size: 14px; color: {InkMuted}; }\n.tc-hint { font-size: 13px; color: {InkMuted}; }\nentry.tc-code { min-height: 56px; font-size: 26px; font-weight: 700; border-radius: 12px; background-color: {Card}; color: {Ink}; border: 1px solid {Border}; }\nentry.tc-search { min-height: 44px; font-size: 16px; border-radius: 12px; background-color: {Card}; color: {Ink}; border: 1px solid {Border}; }\nbutton.tc-key { min-height: 64px; min-width: 88px; border: 1px solid {Border}; border-radius: 12px; box-shadow: none; background-image: none; background-color: {Card}; color: {Ink}; font-size: 26px; font-weight: 700; }\nbutton.tc-key:hover { background-color: {Field}; }\nbutton.tc-btn { min-height: 52px; padding: 6px 14px; border: 1px solid {Border}; border-radius: 12px; box-shadow: none; background-image: none; background-color: {Card}; color: {Ink}; font-size: 15px; font-weight: 600; }\nbutton.tc-btn:hover { background-color: {Field}; }\nbutton.tc-btn.tc-primary { background-color: {Primary}; border-color: {Primary}; color: #FFFFFF; }\nbutton.tc-btn.tc-primary:hover { background-color: {PrimaryHover}; }\nbutton.tc-btn.tc-big { min-height: 76px; font-size: 22px; font-weight: 800; }\nbutton.tc-btn:disabled { opacity: 0.45; }\nbutton.tc-btn label { color: inherit; }\n.tc-row { background-color: {Card}; background-image: none; border-radius: 10px; border: 1px solid {Border}; padding: 8px 12px; }\nbutton.tc-rowbtn { padding: 0; border: none; box-shadow: none; background-image: none; background-color: transparent; }\n.tc-chip { border-radius: 999px; padding: 2px 10px; font-size: 12px; font-weight: 600; }\n.tc-chip.tc-ok { background-color: {SuccessBg}; color: {Success}; border: 1px solid {SuccessBorder}; }\n.tc-chip.tc-warn { background-color: {WarningBg}; color: {Warning}; border: 1px solid {WarningBorder}; }\n.tc-chip.tc-bad { background-color: {DangerBg}; color: {Danger}; border: 1px solid {DangerBorder}; }\n.tc-chip.tc-info { background-color: {AccentBg}; color: {Accent}; border: 1px solid {AccentBorder}; }\n.tc-chip.tc-muted { background-color: {Field}; color: {InkMuted}; border: 1px solid {Border}; }\n.tc-metric { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; padding: 10px 14px; }\n.tc-metric-label { font-size: 12px; color: {InkMuted}; }\n.tc-metric-value { font-size: 24px; font-weight: 700; color: {Ink}; }\n";
        /// <summary>
        /// The provider currently registered on the default display. It stays null until the first
        /// ApplyTheme call.
        /// </summary>
        private static CssProvider provider;
        /// <summary>
        /// The appearance the registered provider was resolved for. ApplyTheme compares it with
        /// IsDark to decide whether to rebuild.
        /// </summary>
        private static bool loadedDark;

        /// <summary>
        /// False whenever the default theme is not an AxisThemeAxisWeb, so any other theme always
        /// gets the light values.
        /// </summary>
        public static bool IsDark => AxisTheme.DefaultTheme is AxisThemeAxisWeb w && w.Palette.IsDark;

        private static string Pick(string i, string j)
        {
            // The first argument is the light value and the second the dark one.
            return Theme.IsDark ? j : i;
        }

        public static string Primary => Theme.Pick(StringResources.GetString91(), StringResources.GetString92());

        /// <summary>
        /// The light hover colour reuses the same resource as Primary's dark value.
        /// </summary>
        public static string PrimaryHover => Theme.Pick(StringResources.GetString92(), StringResources.GetString93());

        public static string Ink => Theme.Pick(StringResources.GetString94(), StringResources.GetString95());

        public static string InkMuted => Theme.Pick(StringResources.GetString96(), StringResources.GetString97());

        public static string AppBg => Theme.Pick(StringResources.GetString98(), StringResources.GetString99());

        public static string CardBg => Theme.Pick(StringResources.GetString100(), StringResources.GetString101());

        public static string Field => Theme.Pick(StringResources.GetString102(), StringResources.GetString103());

        public static string Border => Theme.Pick(StringResources.GetString104(), StringResources.GetString105());

        public static string Tile => Theme.Pick(StringResources.GetString106(), StringResources.GetString107());

        public static string Success => Theme.Pick(StringResources.GetString108(), StringResources.GetString109());

        public static string SuccessBg => Theme.Pick(StringResources.GetString110(), StringResources.GetString111());

        public static string SuccessBorder => Theme.Pick(StringResources.GetString112(), StringResources.GetString113());

        public static string Warning => Theme.Pick(StringResources.GetString114(), StringResources.GetString115());

        public static string WarningBg => Theme.Pick(StringResources.GetString116(), StringResources.GetString117());

        public static string WarningBorder => Theme.Pick(StringResources.GetString118(), StringResources.GetString119());

        public static string Danger => Theme.Pick(StringResources.GetString120(), StringResources.GetString121());

        public static string DangerBg => Theme.Pick(StringResources.GetString122(), StringResources.GetString123());

        public static string DangerBorder => Theme.Pick(StringResources.GetString124(), StringResources.GetString125());

        public static string AccentBg => Theme.Pick(StringResources.GetString126(), StringResources.GetString127());

        public static string Accent => Theme.Pick(StringResources.GetString128(), StringResources.GetString129());

        public static string AccentBorder => Theme.Pick(StringResources.GetString130(), StringResources.GetString131());

        // Reloads the stylesheet only when the appearance changed.
        public static void ApplyTheme()
        {
            // Returns without work when a provider exists and the appearance has not changed since
            // it was built.
            if ((object)provider != null && loadedDark == Theme.IsDark)
            {
                return;
            }

            // The old provider is removed before the new one is added. Without this, both sheets
            // would stay registered on the display at once.
            if ((object)provider != null)
            {
                StyleContext.RemoveProviderForDisplay(Gdk.Display.Default, provider);
            }

            provider = new CssProvider();
            // Colours are fixed into the sheet at load time from the current IsDark. They stay
            // frozen in this provider until the next rebuild.
            provider.LoadFromData(ResolvePlaceholders(Css));
            StyleContext.AddProviderForDisplay(Gdk.Display.Default, provider, 660);
            // Recorded after registration so the next call can detect an appearance change.
            loadedDark = Theme.IsDark;
        }

        // Templated stylesheet to this appearance's literal colours. GTK CSS here has no variables, so the sheet carries placeholders and resolves them.
        private static string ResolvePlaceholders(string i)
        {
            // Replace calls run left to right over the whole sheet. Each one swaps every
            // occurrence of a resource-held token for one palette property read at this moment, 21
            // properties in all.
            return i
            .Replace(StringResources.GetString133(), Theme.AppBg).Replace(StringResources.GetString134(), Theme.CardBg).Replace(StringResources.GetString135(), Theme.Field).Replace(StringResources.GetString136(), Theme.Border).Replace(StringResources.GetString137(), Theme.Primary).Replace(StringResources.GetString138(), Theme.PrimaryHover).Replace(StringResources.GetString139(), Theme.Ink).Replace(StringResources.GetString140(), Theme.InkMuted).Replace(StringResources.GetString141(), Theme.Tile).Replace(StringResources.GetString142(), Theme.Success).Replace(StringResources.GetString143(), Theme.SuccessBg).Replace(StringResources.GetString144(), Theme.SuccessBorder).Replace(StringResources.GetString145(), Theme.Warning).Replace(StringResources.GetString146(), Theme.WarningBg).Replace(StringResources.GetString147(), Theme.WarningBorder).Replace(StringResources.GetString148(), Theme.Danger).Replace(StringResources.GetString149(), Theme.DangerBg).Replace(StringResources.GetString150(), Theme.DangerBorder).Replace(StringResources.GetString151(), Theme.Accent).Replace(StringResources.GetString152(), Theme.AccentBg).Replace(StringResources.GetString153(), Theme.AccentBorder);
        }

        // Space separated css tokens, then set the text.
        public static Gtk.Label CreateLabel(string i, string j = null, float k = 0f)
        {
            // k sets the horizontal alignment, where 0 is left-aligned. Labels are always
            // vertically centred and wrapped.
            var label = new Gtk.Label
            {
                Xalign = k,
                Yalign = 0.5f,
                Wrap = true
            };
            // WordChar breaks lines between words, and inside a word only when the word alone is
            // too long for the line.
            label.LineWrapMode = Pango.WrapMode.WordChar;
            // Splitting on single spaces keeps empty parts for doubled spaces. The length check
            // drops them, so "a  b" adds just the classes a and b.
            foreach (string text in i.Split(' ', StringSplitOptions.None))
            {
                if (text.Length > 0)
                {
                    label.AddCssClass(text);
                }
            }
            // A null j leaves the label empty for the caller to fill in later.
            if (j != null)
            {
                label.Text = j;
            }
            return label;
        }

        /// <summary>
        /// i is the caption, j adds the primary class, k is the optional widget name, and l is an
        /// optional icon name.
        /// </summary>
        public static Button CreateButton(string i, bool j = false, string k = null, string l = null)
        {
            var button = new Gtk.Button { Hexpand = true };
            if (k != null)
            {
                button.Name = k;
            }

            // Every button gets the base class. j adds a second class for the primary variant.
            button.AddCssClass(StringResources.GetString154());
            if (j)
            {
                button.AddCssClass(StringResources.GetString155());
            }

            // Long captions are cut with an ellipsis at the end and stay centred.
            var label = new Gtk.Label(i) { Ellipsize = Pango.EllipsizeMode.End, Justify = Gtk.Justification.Center };
            // Without an icon, the label is the button's direct child. With one, the child is a
            // box of icon then label, and SetButtonText handles both layouts.
            if (l == null)
            {
                button.Child = label;
                return button;
            }
            var box = new Gtk.Box(Gtk.Orientation.Horizontal, 8) { Halign = Gtk.Align.Center, Valign = Gtk.Align.Center };
            // Primary buttons draw their icon in a fixed resource colour, while others use Ink.
            // The colour is read once here, so the icon keeps it after an appearance change.
            string obj = j ? StringResources.GetString100() : Theme.Ink;
            box.Append(TablerIcons.Image(l, obj, 20));
            box.Append(label);
            button.Child = box;
            return button;
        }

        public static void SetButtonText(Button i, string j)
        {
            // A null button yields a null child, and nothing happens. For icon buttons the label
            // is the box's last child because it is appended after the icon.
            Widget widget = i?.Child;
            if (widget is Gtk.Box box)
            {
                widget = box.LastChild;
            }

            if (widget is Gtk.Label label)
            {
                label.Text = j;
            }
        }

        public static Gtk.Label CreateChip(string i, string j)
        {
            // i is the text and j the variant class added next to the base chip class. The chip
            // aligns to the end of its row.
            var label = new Gtk.Label(i) { Halign = Gtk.Align.End, Valign = Gtk.Align.Center };
            label.AddCssClass(StringResources.GetString156());
            label.AddCssClass(j);
            return label;
        }

        /// <summary>
        /// The optional class is added to the card class for state variants.
        /// </summary>
        public static Gtk.Box CreateCard(string i = null)
        {
            var box = new Gtk.Box(Gtk.Orientation.Vertical, 10);
            box.AddCssClass(StringResources.GetString157());
            if (i != null)
            {
                box.AddCssClass(i);
            }

            return box;
        }

        /// <summary>
        /// i is the caption and j the value. Each is a wrapped label with its own resource-held
        /// class.
        /// </summary>
        public static Gtk.Box CreateMetric(string i, string j)
        {
            var box = new Gtk.Box(Gtk.Orientation.Vertical, 2) { Hexpand = true };
            box.AddCssClass(StringResources.GetString158());
            box.Append(Theme.CreateLabel(StringResources.GetString159(), i, 0f));
            box.Append(Theme.CreateLabel(StringResources.GetString160(), j, 0f));
            return box;
        }

        public static void ClearChildren(Gtk.Box i)
        {
            Widget widget;
            // Keeps removing the current first child until none is left. This avoids walking a
            // sibling list that changes during removal.
            while ((object)(widget = i.FirstChild) != null)
            {
                i.Remove(widget);
            }
        }

        public static string FormatTwoDecimals(double i)
        {
            // Rounds to two places before formatting with a resource-held format in the current
            // culture, so 3.14159 reaches the format as 3.14.
            return string.Format(CultureInfo.CurrentCulture, StringResources.GetString161(), Math.Round(i, 2));
        }
    }
}
