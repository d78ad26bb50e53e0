/*
 * Builds the hotel desk's widgets and keeps one style sheet for them in step with the touch
 * widgets' light or dark palette. The sheet is a template whose {Token} placeholders Refresh fills
 * through Resolve, which reads the palette properties; each property picks its light or dark
 * colour through Pick at the moment it is read. Refresh must run before the gy-* classes show any
 * colour, and again after the palette changes. The Create* factories only add class names, so
 * their look depends on the loaded sheet, and the short aliases at the end forward to those
 * factories unchanged.
 */
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Component;

namespace App.Hotel
{
	/// <summary>
	/// The hotel desk's widgets and palette, after the gym desk's styles (the gy-* classes the panels
	/// pass): labels, buttons, cards, chips and metrics, each under the names the panels call it by
	/// (A/a, Button/Label, CreateButton/CreateLabel/CreateCard/CreateBadge/ClearChildren).
	/// </summary>
	public static class AppTheme
	{
		/// <summary>
		/// Colours appear only as brace tokens such as {Card}. Refresh swaps each one for Resolve's
		/// colour, and a token Resolve does not know stays in the sheet as written. The gy-warn
		/// class means a danger-coloured value inside a metric but amber colours on a chip, so the
		/// same class reads differently by container.
		/// </summary>
		private const string Css =
			".gy-card { background-color: {Card}; border: 1px solid {Border}; border-radius: 12px; padding: 12px; }\n" +
			".gy-col { background-color: {Card}; border: 1px solid {Border}; border-radius: 12px; padding: 8px; }\n" +
			".gy-colhead, .gy-title { font-weight: 700; color: {Ink}; }\n" +
			".gy-title { font-size: 16px; }\n" +
			".gy-text { color: {Ink}; }\n" +
			".gy-sub, .gy-hint, .gy-metric-caption { color: {InkMuted}; font-size: 12px; }\n" +
			".gy-metric { background-color: {Card}; border: 1px solid {Border}; border-radius: 10px; padding: 8px 14px; }\n" +
			".gy-metric-value { font-size: 22px; font-weight: 800; color: {Ink}; }\n" +
			".gy-metric.gy-warn .gy-metric-value { color: {Danger}; }\n" +
			"button.gy-btn { border-radius: 8px; padding: 6px 12px; }\n" +
			"button.gy-btn.gy-primary { background-image: none; background-color: {Primary}; color: white; }\n" +
			"button.gy-rowbtn { background-image: none; background-color: transparent; border: none; box-shadow: none; padding: 0; }\n" +
			".gy-row { border-radius: 8px; padding: 6px 8px; background-color: {Field}; }\n" +
			".gy-row.gy-selected { background-color: {AccentBg}; border: 1px solid {AccentBorder}; }\n" +
			"button.gy-locker { min-width: 120px; min-height: 72px; border-radius: 10px; border: 1px solid {Border}; background-image: none; }\n" +
			".gy-locker-no { font-weight: 700; color: {Ink}; }\n" +
			".gy-chip { border-radius: 999px; padding: 2px 8px; font-size: 11px; border: 1px solid {Border}; }\n" +
			".gy-chip.gy-ok { background-color: {SuccessBg}; color: {Success}; }\n" +
			".gy-chip.gy-warn { background-color: {WarningBg}; color: {Warning}; }\n" +
			".gy-chip.gy-bad { background-color: {DangerBg}; color: {Danger}; }\n" +
			".gy-chip.gy-info { background-color: {AccentBg}; color: {Accent}; }\n" +
			".gy-chip.gy-muted { background-color: {Field}; color: {InkMuted}; }\n";

		/// <summary>
		/// The one provider on the default display, null until the first Refresh. loadedDark
		/// records the mode it was filled in, so Refresh can tell whether it is stale.
		/// </summary>
		private static CssProvider provider;
		private static bool loadedDark;

		/// <summary>Dark when the touch widgets' theme is the web theme with a dark palette.</summary>
		public static bool IsDark => AxisTheme.DefaultTheme is AxisThemeAxisWeb web && web.Palette.IsDark;

		/// <summary>
		/// Evaluated on every read, so each colour property follows the palette as it is now, not
		/// as it was when the sheet was loaded.
		/// </summary>
		private static string Pick (string light, string dark) => IsDark ? dark : light;

		public static string Primary => Pick ("#2563eb", "#60a5fa");
		public static string Ink => Pick ("#111827", "#f3f4f6");
		public static string InkMuted => Pick ("#6b7280", "#9ca3af");
		public static string CardBg => Pick ("#ffffff", "#1f2937");
		public static string Field => Pick ("#f3f4f6", "#374151");
		public static string Border => Pick ("#e5e7eb", "#4b5563");
		public static string TileHover => Pick ("#e5e7eb", "#4b5563");
		public static string Success => Pick ("#15803d", "#4ade80");
		public static string SuccessBg => Pick ("#dcfce7", "#14532d");
		public static string SuccessBorder => Pick ("#86efac", "#166534");
		public static string Warning => Pick ("#b45309", "#fbbf24");
		public static string WarningBg => Pick ("#fef3c7", "#78350f");
		public static string WarningBorder => Pick ("#fcd34d", "#92400e");
		public static string Danger => Pick ("#b91c1c", "#f87171");
		public static string DangerBg => Pick ("#fee2e2", "#7f1d1d");
		public static string DangerBorder => Pick ("#fca5a5", "#991b1b");
		public static string Accent => Pick ("#1d4ed8", "#93c5fd");
		public static string AccentBg => Pick ("#dbeafe", "#1e3a8a");
		public static string AccentBorder => Pick ("#93c5fd", "#1e40af");

		/// <summary>The palette's colour for a token of the style sheets ("{Card}", "{Ink}"...); null for none.</summary>
		public static string Resolve (string token)
		{
			// Tokens match exactly, braces and case included, so "{card}" or "Card" gives null.
			// The {Card} token maps to CardBg.
			switch (token) {
			case "{Card}": return CardBg;
			case "{Field}": return Field;
			case "{Border}": return Border;
			case "{Primary}": return Primary;
			case "{Ink}": return Ink;
			case "{InkMuted}": return InkMuted;
			case "{TileHover}": return TileHover;
			case "{Success}": return Success;
			case "{SuccessBg}": return SuccessBg;
			case "{SuccessBorder}": return SuccessBorder;
			case "{Warning}": return Warning;
			case "{WarningBg}": return WarningBg;
			case "{WarningBorder}": return WarningBorder;
			case "{Danger}": return Danger;
			case "{DangerBg}": return DangerBg;
			case "{DangerBorder}": return DangerBorder;
			case "{Accent}": return Accent;
			case "{AccentBg}": return AccentBg;
			case "{AccentBorder}": return AccentBorder;
			default: return null;
			}
		}

		/// <summary>Loads the sheet of the gy-* classes in the palette's mode; again only when the mode changed.</summary>
		public static void Refresh ()
		{
			// Skips the work when a sheet is already loaded in the current mode. A first call
			// always loads, because provider is null.
			if (provider != null && loadedDark == IsDark)
				return;
			// The stale provider is removed before the new one is added, so the two sheets never
			// apply together with conflicting colours.
			if (provider != null)
				StyleContext.RemoveProviderForDisplay (Gdk.Display.Default, provider);
			provider = new CssProvider ();
			// The pattern accepts letters only between braces, so CSS rule bodies such as "{
			// background-color: ... }" contain spaces and are not matched; only the placeholders
			// are replaced.
			provider.LoadFromData (System.Text.RegularExpressions.Regex.Replace (Css, @"\{[A-Za-z]+\}", m => Resolve (m.Value) ?? m.Value));
			StyleContext.AddProviderForDisplay (Gdk.Display.Default, provider, 660u);
			// Recorded after loading, for the check at the top of the next call.
			loadedDark = IsDark;
		}

		/// <summary>A wrapping label with the classes (space separated).</summary>
		public static Gtk.Label CreateLabel (string classes, string text = null, float xalign = 0f)
		{
			Gtk.Label label = new Gtk.Label { Xalign = xalign, Yalign = 0.5f, Wrap = true, LineWrapMode = Pango.WrapMode.WordChar };
			// Empty pieces from double or trailing spaces are skipped, since an empty class name
			// cannot be added. Null classes give a label with no class at all.
			foreach (string cls in (classes ?? string.Empty).Split (' '))
				if (cls.Length > 0)
					label.AddCssClass (cls);
			if (text != null)
				label.Text = text;
			return label;
		}

		/// <summary>A button of the text, its Tabler icon before it; primary colours it.</summary>
		public static Gtk.Button CreateButton (string text, bool primary = false, string name = null, string icon = null)
		{
			// Buttons fill the width by default; callers that want a compact button set Hexpand to
			// false afterwards.
			Gtk.Button button = new Gtk.Button { Hexpand = true };
			if (name != null)
				button.Name = name;
			button.AddCssClass ("gy-btn");
			if (primary)
				button.AddCssClass ("gy-primary");
			Gtk.Label label = new Gtk.Label (text) { Ellipsize = Pango.EllipsizeMode.End };
			// With no icon, the label alone is the child. With an icon, the icon comes first,
			// white on a primary button and ink otherwise, and an empty text gives an icon-only
			// button.
			if (string.IsNullOrEmpty (icon)) {
				button.Child = label;
				return button;
			}
			Box content = new Box (Orientation.Horizontal, 6) { Halign = Align.Center };
			content.Append (TablerIcons.Image (icon, primary ? "#ffffff" : Ink, 18));
			if (!string.IsNullOrEmpty (text))
				content.Append (label);
			button.Child = content;
			return button;
		}

		/// <summary>A card: a vertical box on the card's background.</summary>
		public static Box CreateCard (string cls)
		{
			Box card = new Box (Orientation.Vertical, 8);
			card.AddCssClass ("gy-card");
			if (!string.IsNullOrEmpty (cls))
				card.AddCssClass (cls);
			return card;
		}

		/// <summary>A chip of the text in a variant (gy-ok, gy-warn, gy-bad, gy-info, gy-muted).</summary>
		public static Gtk.Label CreateBadge (string text, string cls)
		{
			Gtk.Label chip = new Gtk.Label (text) { Halign = Align.End, Valign = Align.Center };
			chip.AddCssClass ("gy-chip");
			if (!string.IsNullOrEmpty (cls))
				chip.AddCssClass (cls);
			return chip;
		}

		public static void ClearChildren (Box box)
		{
			Widget child;
			// Removes the first child until none is left, which empties the box without walking a
			// list that shrinks as it goes.
			while ((child = box.FirstChild) != null)
				box.Remove (child);
		}

		/// <summary>A metric: the value big over its caption; warn colours the value.</summary>
		public static Box CreateMetric (string caption, string value, bool warn)
		{
			Box metric = new Box (Orientation.Vertical, 2);
			metric.AddCssClass ("gy-metric");
			// Through the .gy-metric.gy-warn rule, gy-warn on the metric box colours only the
			// value label, not the caption.
			if (warn)
				metric.AddCssClass ("gy-warn");
			metric.Append (CreateLabel ("gy-metric-value", value));
			metric.Append (CreateLabel ("gy-metric-caption", caption));
			return metric;
		}

		// The desk's and the housekeeping's names of the same widgets.
		public static Gtk.Button A (string text, bool primary, string name, string icon) => CreateButton (text, primary, name, icon);
		/// <summary>
		/// The A overloads are told apart only by their parameter types: (string, bool, string,
		/// string) is a button, (string, string) a label, (string, string, bool) a metric, (Box) a
		/// clearing and () a card with no extra class.
		/// </summary>
		public static Gtk.Label A (string classes, string text) => CreateLabel (classes, text);
		public static Gtk.Label A (string classes, string text, float xalign) => CreateLabel (classes, text, xalign);
		public static Box A (string caption, string value, bool warn) => CreateMetric (caption, value, warn);
		public static void A (Box box) => ClearChildren (box);
		public static Box A () => CreateCard (null);
		public static Gtk.Label a (string text, string cls) => CreateBadge (text, cls);
		// The rooms board's names.
		public static Gtk.Button Button (string text, bool primary, string name, string icon) => CreateButton (text, primary, name, icon);
		/// <summary>
		/// Here the xalign must be given, unlike CreateLabel, where it defaults to 0.
		/// </summary>
		public static Gtk.Label Label (string classes, string text, float xalign) => CreateLabel (classes, text, xalign);
	}
}
