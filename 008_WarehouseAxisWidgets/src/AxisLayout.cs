using Cairo;
using Gtk;
using ValtaTro.Addins;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// Theme helpers for the AxisWeb control containers: dark, flat, card and field surfaces.
	/// </summary>
	public static class AxisLayout
	{
		/// <summary>
		/// Applies to both the scrolled window and its viewport so neither paints a background or
		/// border over the themed parent.
		/// </summary>
		const string TransparentCss =
			"scrolledwindow, viewport { " +
			"background-color: transparent; background-image: none; " +
			"border: none; box-shadow: none; }";

		/// <summary>
		/// A vertical-only scrolled window with AxisWeb kinetic scrolling.
		/// </summary>
		public static ScrolledWindow VerticalScroll(Widget child, bool propagateNaturalWidth = true)
		{
			ScrolledWindow scroll = new ScrolledWindow {
				HscrollbarPolicy = PolicyType.Never,
				VscrollbarPolicy = PolicyType.Automatic,
				ShadowType = ShadowType.None,
				OverlayScrolling = true,
				KineticScrolling = true,
				PropagateNaturalWidth = propagateNaturalWidth
			};
			// Add the child before Transparent, because Transparent only styles a Viewport that is
			// already the scroll's child.
			scroll.Add(child);
			Transparent(scroll);
			return scroll;
		}

		/// <summary>
		/// Strip the scrolled window and its viewport of any GTK bevel or chrome.
		/// </summary>
		public static void Transparent(ScrolledWindow scroll)
		{
			scroll.ShadowType = ShadowType.None;
			AddCss(scroll, TransparentCss);
			// A child that is not a Viewport gets no styling here; only the scrolled window itself
			// is made transparent.
			if (scroll.Child is Viewport viewport) {
				viewport.ShadowType = ShadowType.None;
				AddCss(viewport, TransparentCss);
			}
		}

		/// <summary>
		/// Fill a receipt, dialog or page container with the quiet dark backdrop.
		/// </summary>
		public static void PageBackground(Gtk.Widget widget)
		{
			// Only the AxisWeb theme has a palette; under any other theme the widget keeps its
			// default background.
			if (!(AxisTheme.DefaultTheme is AxisThemeAxisWeb theme)) {
				return;
			}
			AddCss(widget,
				"* { background-color: " + Hex(theme.Palette.AppBg) + "; background-image: none; }");
		}

		/// <summary>
		/// A titled or bordered card on the raised surface.
		/// </summary>
		public static void Card(Gtk.Widget widget)
		{
			if (!(AxisTheme.DefaultTheme is AxisThemeAxisWeb theme)) {
				return;
			}
			AxisWebPalette p = theme.Palette;
			// On dark palettes the border is the card colour mixed ten percent toward white, so it
			// always stays a little lighter than the card.
			Color border = p.IsDark
				? AxisWebPalette.Mix(p.Card, new Color(1, 1, 1), 0.10)
				: p.RailBorder;
			widget.StyleContext.AddClass("axis-card");
			AddCss(widget, ".axis-card { background-color: " + Hex(p.Card) + "; " +
				"background-image: none; border: 1px solid " + Hex(border) + "; " +
				"border-radius: 12px; }");
		}

		/// <summary>
		/// Frame an entry, search box or text area with the themed field treatment.
		/// </summary>
		public static Gtk.Widget Field(Gtk.Widget child, AxisSurface surface = AxisSurface.Card)
		{
			Box box = new Box(Orientation.Horizontal, 0);
			box.PackStart(child, true, true, 0);
			// The child is boxed under every theme, so callers always get a Box back, even when no
			// styling is applied.
			if (!(AxisTheme.DefaultTheme is AxisThemeAxisWeb theme)) {
				return box;
			}
			AxisWebPalette p = theme.Palette;
			// Ticket, ticket band and chrome surfaces share the ticket field colours; every other
			// surface uses the card field colours.
			bool ticket = surface == AxisSurface.Ticket || surface == AxisSurface.TicketBand
				|| surface == AxisSurface.Chrome;
			string fill = Hex(ticket ? p.TicketField : p.Field);
			string stroke = Hex(ticket ? p.TicketKey : p.Key);
			string ink = Hex(ticket ? p.TicketInk : p.Ink);
			string teal = Hex(p.Pay);
			box.StyleContext.AddClass("axis-field");
			AddCss(box, ".axis-field { background-color: " + fill + "; " +
				"background-image: none; border: 1px solid " + stroke + "; " +
				"border-radius: 10px; padding: 6px 10px; }\n" +
				".axis-field.focused { border-color: " + teal + "; " +
				"box-shadow: 0 0 0 1px " + teal + "; }");
			AddCss(child, "textview, textview text, entry { background-color: transparent; " +
				"background-image: none; border: none; box-shadow: none; " +
				"color: " + ink + "; caret-color: " + ink + "; }");
			// The focused class drives the teal ring in the CSS above and is removed again when
			// focus leaves the child.
			child.FocusInEvent += (o, args) => box.StyleContext.AddClass("focused");
			child.FocusOutEvent += (o, args) => box.StyleContext.RemoveClass("focused");
			return box;
		}

		/// <summary>
		/// Each call adds a new provider at priority 600, which is above the application priority
		/// (600 &gt; 400), so these rules win over app-wide CSS.
		/// </summary>
		static void AddCss(Gtk.Widget widget, string css)
		{
			CssProvider provider = new CssProvider();
			provider.LoadFromData(css);
			widget.StyleContext.AddProvider(provider, 600);
		}

		/// <summary>
		/// Gdk channels are 16-bit, so shifting right by 8 keeps the top byte; for example 0xFFFF
		/// becomes FF.
		/// </summary>
		static string Hex(Color c)
		{
			Gdk.Color g = AxisWebPalette.ToGdk(c);
			return $"#{g.Red >> 8:X2}{g.Green >> 8:X2}{g.Blue >> 8:X2}";
		}
	}
}
