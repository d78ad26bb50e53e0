/*
 * Holds the app's style sheet as a template and installs it on the default display, with colour
 * tokens resolved to a light or dark palette and numeric placeholders scaled. Each palette
 * property chooses between two StringTable entries on every read, according to IsDark, so the
 * palette follows the current default theme. ApplyTheme is the entry point and reloads only when
 * the mode differs from the last load. The helpers build labels, buttons, chips and columns that
 * carry the sheet's classes. SetButtonText depends on the child layout that CreateButton produces.
 */
using System;
using App.Strings;

namespace App.Gym
{
    public static class Styles
    {
        /// <summary>
        /// A template, not finished CSS: ResolveCss resolves the brace tokens before loading. A
        /// colour token added here needs a matching Replace there, or it reaches GTK unresolved.
        /// </summary>
        private const string Css = @"
.gy-root { background-color: {AppBg}; background-image: none; }
.gy-side { background-color: {Card}; background-image: none; border-right: 1px solid {Border}; padding: {8}px; }
button.gy-nav { min-height: {68}px; min-width: {104}px; padding: {6}px; border: none; border-radius: 12px; box-shadow: none; background-image: none; background-color: transparent; color: {InkMuted}; font-size: {13}px; font-weight: 600; }
button.gy-nav:hover { background-color: {Field}; }
button.gy-nav:checked { background-color: {Tile}; color: {Primary}; }
.gy-nav-glyph { font-size: {24}px; font-weight: 700; }
.gy-card { background-color: {Card}; background-image: none; border-radius: 14px; border: 1px solid {Border}; padding: {16}px; }
.gy-card.gy-current, .gy-card.gy-passonly { background-color: {SuccessBg}; border-color: {SuccessBorder}; }
.gy-card.gy-overdue { background-color: {WarningBg}; border-color: {WarningBorder}; }
.gy-card.gy-none { background-color: {DangerBg}; border-color: {DangerBorder}; }
.gy-card.gy-frozen { background-color: {AccentBg}; border-color: {AccentBorder}; }
.gy-avatar { background-color: {Card}; background-image: none; border-radius: 999px; border: 1px solid {Border}; min-width: {56}px; min-height: {56}px; font-size: {20}px; font-weight: 700; color: {Ink}; }
.gy-name { font-size: {24}px; font-weight: 700; color: {Ink}; }
.gy-state { font-size: {26}px; font-weight: 800; color: {Ink}; }
.gy-current .gy-state, .gy-passonly .gy-state { color: {Success}; }
.gy-overdue .gy-state { color: {Warning}; }
.gy-none .gy-state { color: {Danger}; }
.gy-frozen .gy-state { color: {Accent}; }
.gy-sub { font-size: {14}px; color: {InkMuted}; }
.gy-text { font-size: {15}px; color: {Ink}; }
.gy-title { font-size: {18}px; font-weight: 700; color: {Ink}; }
.gy-hint { font-size: {13}px; color: {InkMuted}; }
.gy-done { background-color: {Success}; background-image: none; border-radius: 10px; padding: {10}px {16}px; }
.gy-done.gy-warn { background-color: {Warning}; }
.gy-done-text { font-size: {17}px; font-weight: 700; color: #FFFFFF; }
.gy-metric { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; padding: {10}px {14}px; }
.gy-metric-label { font-size: {12}px; color: {InkMuted}; }
.gy-metric-value { font-size: {24}px; font-weight: 700; color: {Ink}; }
.gy-metric-value.gy-warn { color: {Warning}; }
button.gy-btn { min-height: {56}px; padding: {6}px {14}px; border: 1px solid {Border}; border-radius: 12px; box-shadow: none; background-image: none; background-color: {Card}; color: {Ink}; font-size: {15}px; font-weight: 600; }
button.gy-btn:hover { background-color: {Field}; }
button.gy-btn.gy-primary { background-color: {Primary}; border-color: {Primary}; color: #FFFFFF; }
button.gy-btn.gy-primary:hover { background-color: {PrimaryHover}; }
button.gy-btn:disabled { opacity: 0.45; }
button.gy-filter { min-height: {40}px; padding: 0 {14}px; border: 1px solid {Border}; border-radius: 999px; box-shadow: none; background-image: none; background-color: {Card}; color: {InkMuted}; font-size: {13}px; font-weight: 600; }
button.gy-filter:checked { background-color: {Primary}; border-color: {Primary}; color: #FFFFFF; }
.gy-row { background-color: {Card}; background-image: none; border-radius: 10px; border: 1px solid {Border}; padding: {8}px {12}px; }
.gy-row.gy-selected { background-color: {Tile}; border-color: {AccentBorder}; }
button.gy-rowbtn { padding: 0; border: none; box-shadow: none; background-image: none; background-color: transparent; }
.gy-chip { border-radius: 999px; padding: {2}px {10}px; font-size: {12}px; font-weight: 600; }
.gy-chip.gy-ok { background-color: {SuccessBg}; color: {Success}; border: 1px solid {SuccessBorder}; }
.gy-chip.gy-warn { background-color: {WarningBg}; color: {Warning}; border: 1px solid {WarningBorder}; }
.gy-chip.gy-bad { background-color: {DangerBg}; color: {Danger}; border: 1px solid {DangerBorder}; }
.gy-chip.gy-info { background-color: {AccentBg}; color: {Accent}; border: 1px solid {AccentBorder}; }
.gy-chip.gy-muted { background-color: {Field}; color: {InkMuted}; border: 1px solid {Border}; }
.gy-done.gy-out { background-color: {InkMuted}; }
button.gy-locker { min-height: {84}px; min-width: {104}px; padding: {6}px; border: 1px solid {Border}; border-radius: 12px; box-shadow: none; background-image: none; background-color: {Card}; }
button.gy-locker:hover { background-color: {Field}; }
button.gy-locker.gy-free { background-color: {SuccessBg}; border-color: {SuccessBorder}; }
button.gy-locker.gy-taken { background-color: {WarningBg}; border-color: {WarningBorder}; }
button.gy-locker.gy-selected { border-color: {Primary}; border-width: 2px; }
.gy-locker-no { font-size: {22}px; font-weight: 800; color: {Ink}; }
.gy-locker-who { font-size: {12}px; color: {InkMuted}; }
.gy-free .gy-locker-who { color: {Success}; }
.gy-taken .gy-locker-who { color: {Warning}; }
entry.gy-search { min-height: {48}px; font-size: {18}px; border-radius: 12px; background-color: {CardBg}; color: {Ink}; border: 1px solid {Border}; }
button.gy-nav label { color: inherit; }
.gy-row label, .gy-card label { color: {Ink}; }
.gy-col { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; padding: {6}px; }
.gy-day { font-size: {13}px; font-weight: 700; color: {InkMuted}; padding: {4}px 0; }
.gy-day.gy-today { color: {Primary}; }
.gy-row.gy-class { background-color: {Tile}; border-color: {Tile}; padding: {6}px {8}px; }
.gy-row.gy-class:hover { background-color: {TileHover}; }
.gy-row.gy-class.gy-selected { background-color: {AccentBg}; border-color: {Accent}; }
.gy-row.gy-class.gy-inactive { opacity: 0.5; }
.gy-time { font-size: {15}px; font-weight: 700; color: {Ink}; }
.gy-agenda { background-color: {Card}; background-image: none; border-radius: 12px; border: 1px solid {Border}; padding: {6}px; }
.gy-colhead { font-size: {14}px; font-weight: 700; color: {Ink}; padding: {6}px {4}px; }
.gy-colsub { font-size: {11}px; color: {InkMuted}; }
.gy-hour { font-size: {12}px; color: {InkMuted}; padding: 0 {6}px; }
.gy-hour.gy-half { opacity: 0.55; }
button.gy-slot { min-height: {38}px; padding: 0; border: none; border-top: 1px solid {Border}; border-radius: 0; box-shadow: none; background-image: none; background-color: transparent; }
button.gy-slot.gy-half { border-top: 1px dashed {Border}; }
button.gy-slot:hover { background-color: {Field}; }
.gy-appt { background-color: {AccentBg}; background-image: none; border: 1px solid {AccentBorder}; border-left: 4px solid {Accent}; border-radius: 8px; padding: {4}px {8}px; margin: 1px 2px; }
.gy-appt.gy-checkedin, .gy-appt.gy-completed { background-color: {SuccessBg}; border-color: {SuccessBorder}; border-left-color: {Success}; }
.gy-appt.gy-noshow, .gy-appt.gy-draft { background-color: {WarningBg}; border-color: {WarningBorder}; border-left-color: {Warning}; }
.gy-appt.gy-cancelled { background-color: {DangerBg}; border-color: {DangerBorder}; border-left-color: {Danger}; opacity: 0.6; }
.gy-appt.gy-selected { border-color: {Primary}; border-width: 2px; border-left-width: 4px; }
.gy-appt label { color: {Ink}; }
.gy-tile { background-color: #FFFFFF; background-image: none; border-radius: 10px; border: 1px solid {Border}; padding: {4}px; }
.gy-group { font-size: {13}px; font-weight: 700; color: {InkMuted}; padding: {8}px 0 0 0; }
.gy-superset { border-left: 4px solid {Accent}; padding-left: {8}px; }
.gy-week { font-size: {13}px; font-weight: 700; color: {InkMuted}; }
button.gy-daybtn { min-height: {64}px; padding: {6}px {8}px; border: 1px solid {Border}; border-radius: 10px; box-shadow: none; background-image: none; background-color: {Card}; color: {Ink}; }
button.gy-daybtn:hover { background-color: {Field}; }
button.gy-daybtn.gy-filled { background-color: {Tile}; border-color: {AccentBorder}; }
button.gy-daybtn.gy-today { border-color: {Primary}; border-width: 2px; }
button.gy-daybtn label { color: {Ink}; }
button.gy-small { min-height: {36}px; min-width: {36}px; padding: 0 {8}px; border: 1px solid {Border}; border-radius: 8px; box-shadow: none; background-image: none; background-color: {Card}; color: {Ink}; }
button.gy-small:hover { background-color: {Field}; }
";
        /// <summary>
        /// The provider currently registered on the default display, or null before the first
        /// ApplyTheme. It is kept so that it can be removed before a replacement is added.
        /// </summary>
        private static Gtk.CssProvider provider;
        /// <summary>
        /// The mode the current provider was resolved for; ApplyTheme compares it with IsDark to
        /// decide whether a reload is needed.
        /// </summary>
        private static bool loadedDark;

        /// <summary>
        /// Dark only when the default theme is that particular theme type and its palette says
        /// dark; any other theme, or none, counts as light.
        /// </summary>
        /// <summary>The classes (and a button's name) the dialogs name, as the sheet styles them.</summary>
        public static string CARD_CSS { get { return StringTable.ii(); } }
        /// <summary>
        /// These getters return StringTable entries that are also used directly elsewhere:
        /// HintClass's entry is the class the exercise picker puts on group headers and equipment
        /// lines.
        /// </summary>
        public static string MemberNameClass { get { return StringTable.PartnerNameCssClass(); } }
        public static string HintClass { get { return StringTable.fU(); } }
        public static string IconButtonClass { get { return StringTable.GetString70(); } }
        /// <summary>
        /// The only class name in this group held as a literal rather than a StringTable entry.
        /// </summary>
        public const string ACTION_BUTTON_POSITIVE_CSS = "btnPresence";

        /// <summary>
        /// Nothing is cached, so every palette property below reflects the theme at the moment it
        /// is read.
        /// </summary>
        public static bool IsDark { get { var t = global::Warehouse.AxisWidgets.AxisTheme.DefaultTheme as global::Warehouse.AxisWidgets.AxisThemeAxisWeb; return t != null && t.Palette.IsDark; } }
        /// <summary>
        /// The light value comes first and the dark second; every palette getter passes its pair in
        /// that order.
        /// </summary>
        static string Pick(string light, string dark) { return IsDark ? dark : light; }

        public static string Primary { get { return Pick(StringTable.IA(), StringTable.Ia()); } }

        /// <summary>
        /// The light hover colour comes from the same entry as the dark Primary.
        /// </summary>
        public static string PrimaryHover { get { return Pick(StringTable.Ia(), StringTable.IB()); } }

        public static string Ink { get { return Pick(StringTable.gD(), StringTable.Ib()); } }

        public static string InkMuted { get { return Pick(StringTable.ge(), StringTable.IC()); } }

        public static string AppBg { get { return Pick(StringTable.Ic(), StringTable.ID()); } }

        /// <summary>
        /// In ResolveCss two different sheet tokens both resolve to this value. Its light entry
        /// also colours the glyph on primary buttons in CreateButton, in either mode.
        /// </summary>
        public static string CardBg { get { return Pick(StringTable.Id(), StringTable.IE()); } }

        public static string Field { get { return Pick(StringTable.Ie(), StringTable.IF()); } }

        public static string Border { get { return Pick(StringTable.If(), StringTable.IG()); } }

        public static string Tile { get { return Pick(StringTable.Ig(), StringTable.IH()); } }

        public static string TileHover { get { return Pick(StringTable.Ih(), StringTable.II()); } }

        /// <summary>
        /// Success, Warning, Danger and Accent each have a text colour, a Bg and a Border, and the
        /// sheet uses these three together in its paired state classes, such as the chip variants.
        /// </summary>
        public static string Success { get { return Pick(StringTable.Ii(), StringTable.IJ()); } }

        public static string SuccessBg { get { return Pick(StringTable.Ij(), StringTable.IK()); } }

        public static string SuccessBorder { get { return Pick(StringTable.Ik(), StringTable.IL()); } }

        public static string Warning { get { return Pick(StringTable.Il(), StringTable.IM()); } }

        public static string WarningBg { get { return Pick(StringTable.Im(), StringTable.IN()); } }

        public static string WarningBorder { get { return Pick(StringTable.In(), StringTable.IO()); } }

        public static string Danger { get { return Pick(StringTable.Io(), StringTable.IP()); } }

        public static string DangerBg { get { return Pick(StringTable.Ip(), StringTable.IQ()); } }

        public static string DangerBorder { get { return Pick(StringTable.Iq(), StringTable.IR()); } }

        public static string Accent { get { return Pick(StringTable.Ir(), StringTable.IS()); } }

        public static string AccentBg { get { return Pick(StringTable.Is(), StringTable.IT()); } }

        public static string AccentBorder { get { return Pick(StringTable.It(), StringTable.IU()); } }

        // Installs the style sheet, reloading it only when the light/dark mode has changed.
        public static void ApplyTheme()
        {
            // Returns early when a sheet is already loaded for the current mode. The first call
            // always goes on, because provider is still null.
            if (provider != null && loadedDark == IsDark) return;
            // The old provider is removed first, so that after a mode switch the old sheet and the
            // new one are not both applied.
            if (provider != null)
                Gtk.StyleContext.RemoveProviderForDisplay(Gdk.Display.Default, provider);
            provider = new Gtk.CssProvider();
            // A scale of 1 leaves every numeric placeholder at its written value, because Round(n
            // * 1) is n.
            provider.LoadFromData(ResolveCss(Css, 1));
            Gtk.StyleContext.AddProviderForDisplay(Gdk.Display.Default, provider, 660u);
            loadedDark = IsDark;
        }

        /// <summary>
        /// Replace swaps every occurrence of each token, and the palette getters are read during
        /// this call. The resolved colours are therefore those of the mode IsDark reports at this
        /// time.
        /// </summary>
        private static string ResolveCss(string css, double scale)
        {
            // Colour tokens swapped for the palette, design px scaled by the given factor.
            css = css.Replace(StringTable.IV(), AppBg).Replace(StringTable.Iv(), CardBg).Replace(StringTable.IW(), CardBg)
                .Replace(StringTable.Iw(), Field).Replace(StringTable.IX(), Border).Replace(StringTable.Ix(), Primary)
                .Replace(StringTable.IY(), PrimaryHover).Replace(StringTable.Iy(), Ink).Replace(StringTable.IZ(), InkMuted)
                .Replace(StringTable.Iz(), Tile).Replace(StringTable.iA(), TileHover).Replace(StringTable.ia(), Success)
                .Replace(StringTable.iB(), SuccessBg).Replace(StringTable.ib(), SuccessBorder).Replace(StringTable.iC(), Warning)
                .Replace(StringTable.ic(), WarningBg).Replace(StringTable.iD(), WarningBorder).Replace(StringTable.id(), Danger)
                .Replace(StringTable.iE(), DangerBg).Replace(StringTable.ie(), DangerBorder).Replace(StringTable.iF(), Accent)
                .Replace(StringTable.@if(), AccentBg).Replace(StringTable.iG(), AccentBorder);
            // Each match of the StringTable.ig() pattern is replaced by its first group, parsed as
            // an int, multiplied by scale and rounded. Math.Round rounds halves to even, so at
            // scale 1.5 a 13 becomes 19.5 and then 20, and a 15 becomes 22.5 and then 22.
            // int.Parse throws if the group is not an integer, and InvariantCulture keeps the
            // output as plain digits.
            return System.Text.RegularExpressions.Regex.Replace(css, StringTable.ig(),
                m => ((int)System.Math.Round(int.Parse(m.Groups[1].Value) * scale)).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        // A wrapping label, for text that has to read in full.
        public static Gtk.Label CreateLabel(string classes, string text = null, float xalign = 0f)
        {
            // With Wrap on, long text flows onto more lines instead of widening the label; it is
            // centred vertically.
            var l = new Gtk.Label { Xalign = xalign, Yalign = 0.5f, Wrap = true };
            // WordChar breaks between words, and inside a word only when that word alone is wider
            // than the line.
            l.LineWrapMode = Pango.WrapMode.WordChar;
            // Splitting on single spaces gives empty pieces for doubled, leading or trailing
            // spaces, and these are skipped. A null classes string would throw here.
            foreach (string c in classes.Split(' '))
                if (c.Length > 0) l.AddCssClass(c);
            // A null text keeps the label's default text, so the caller can set it later.
            if (text != null) l.Text = text;
            return l;
        }

        // An optional glyph leads the title; primary colours the button itself.
        public static Gtk.Button CreateButton(string text, bool primary = false, string name = null, string glyph = null)
        {
            // Hexpand lets buttons placed side by side share the available width.
            var b = new Gtk.Button { Hexpand = true };
            if (name != null) b.Name = name;
            // Every button gets the base class; primary adds a second class on top of it.
            b.AddCssClass(StringTable.iH());
            if (primary) b.AddCssClass(StringTable.ih());
            // Ellipsized, so a long caption is cut short with an ellipsis rather than stretching
            // the button.
            var lab = new Gtk.Label(text) { Ellipsize = Pango.EllipsizeMode.End, Justify = Gtk.Justification.Center };
            // Without a glyph the label is the button's direct child, which is the plain case
            // SetButtonText handles.
            if (glyph == null) { b.Child = lab; return b; }
            var content = new Gtk.Box(Gtk.Orientation.Horizontal, 8) { Halign = Gtk.Align.Center, Valign = Gtk.Align.Center };
            // The icon gets size argument 20. On primary buttons it takes the light CardBg entry
            // instead of Ink, whatever the mode.
            content.Append(Icons.CreateIcon(glyph, primary ? StringTable.Id() : Ink, 20));
            // The label is appended last, so SetButtonText can find it as the box's LastChild.
            content.Append(lab);
            b.Child = content;
            return b;
        }

        // Sets a button's caption wherever it sits — centred glyph + label, or a plain label.
        public static void SetButtonText(Gtk.Button b, string text)
        {
            // A null button gives a null child, and nothing is changed.
            var child = b?.Child;
            // In the glyph layout the caption is the box's last child, so the glyph is skipped.
            if (child is Gtk.Box box) child = box.LastChild;
            // Any other kind of child is left as it is, without error.
            if (child is Gtk.Label lab) lab.Text = text;
        }

        public static Gtk.Label CreateChip(string text, string cls)
        {
            // Halign End pushes the chip to the trailing edge of a horizontal row.
            var l = new Gtk.Label(text) { Halign = Gtk.Align.End, Valign = Gtk.Align.Center };
            // A chip always carries the base chip class, plus the variant class passed in.
            l.AddCssClass(StringTable.iI());
            l.AddCssClass(cls);
            return l;
        }

        public static Gtk.Box CreateColumn(string cls = null)
        {
            // Children are stacked with a spacing of 10. The first class is the same entry that
            // CARD_CSS returns.
            var box = new Gtk.Box(Gtk.Orientation.Vertical, 10);
            box.AddCssClass(StringTable.ii());
            if (cls != null) box.AddCssClass(cls);
            return box;
        }

        // A caption over a value; warn colours the value.
        public static Gtk.Box CreateLabeledField(string value, string valueCls, bool warn = false)
        {
            var box = new Gtk.Box(Gtk.Orientation.Vertical, 2) { Hexpand = true };
            box.AddCssClass(StringTable.iJ());
            // The first argument becomes the upper label's text, with the class string from ij().
            // The second argument becomes the lower label's text.
            box.Append(CreateLabel(StringTable.ij(), value, 0));
            // warn chooses between the ik() and iK() class strings for the lower label. Both
            // labels are left-aligned and wrap through CreateLabel.
            box.Append(CreateLabel(warn ? StringTable.ik() : StringTable.iK(), valueCls, 0));
            return box;
        }

        public static void ClearChildren(Gtk.Box box)
        {
            Gtk.Widget child;
            // Keeps removing the first child until none remain, so no index is needed; an empty
            // box is left as it is.
            while ((child = box.FirstChild) != null)
                box.Remove(child);
        }

        public static string GetInitials(string name)
        {
            // Null, empty or whitespace-only names return a fixed StringTable entry instead of
            // initials.
            if (string.IsNullOrWhiteSpace(name)) return StringTable.iL();
            // RemoveEmptyEntries drops runs of spaces. Only the space character separates words,
            // so a tab stays inside a word.
            string[] parts = name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string initials = string.Empty;
            // At most the first two words are used, each giving its first character upper-cased
            // invariantly: "  ana maria lopez" gives "AM", and "bo" gives "B".
            for (int i = 0; i < parts.Length && i < 2; i++)
                initials += char.ToUpperInvariant(parts[i][0]);
            return initials;
        }
    }
}
