using System;
using Cairo;
using Warehouse.Component;

namespace Warehouse.AxisWidgets {
	// Light color scheme with flat tiles and white item cards on a light chrome.
	// Geometry follows AxisThemeNewModern (flat color fills, helper arrow); hues, ink and
	// corner radii come from the palette.
	public class AxisThemeAxisWeb : AxisThemeNewModern {
		private const double CardRadius = 10;
		private const double GroupRadius = 12;

		public AxisWebPalette Palette { get; }

		public AxisThemeAxisWeb (AxisWebPalette palette) {
			Palette = palette;
			// Base-class drawing that reads ColorScheme gets colors derived from the palette's
			// chrome.
			ColorScheme = new AxisColorScheme (palette.Chrome);
		}

		public override Cairo.Color LabelInk
		{
			get { return Palette.Ink; }
		}

		public override Cairo.Color PageBackground
		{
			get { return Palette.AppBg; }
		}

		public override Cairo.Color TicketInk
		{
			get { return Palette.TicketInk; }
		}

		// The ink a button's label must use so it stays readable on the fill this theme draws.
		public override Gdk.Color LabelInkFor (AxisBaseButton widget)
		{
			switch (widget.Kind)
			{
				case AxisButtonKind.Tile:
					return AxisWebPalette.ToGdk (widget.Selected ? Palette.TileOnInk : Palette.TileInk);
				case AxisButtonKind.ItemCard:
					return AxisWebPalette.ToGdk (Palette.ItemInk);
				case AxisButtonKind.Pay:
				case AxisButtonKind.Send:
				case AxisButtonKind.Refund:
					return AxisWebPalette.ToGdk (Palette.TileInk);
				case AxisButtonKind.SheetPrimary:
				case AxisButtonKind.SheetSecondary:
				case AxisButtonKind.SheetClose:
				case AxisButtonKind.LocationBusy:
					return AxisWebPalette.ToGdk (Palette.TicketInk);
			}

			// Other kinds use the ink of their surface, and the general ink when the surface gives
			// none.
			return AxisWebPalette.ToGdk (AxisSurfaces.InkFor (widget) ?? Palette.Ink);
		}

		public override void DrawButton (Context cr, Rectangle bodyAllocation, ButtonState state, double roundSize, double lineWidth, double arrowSize, double arrowPadding, bool drawSeparator, AxisBaseButton widget)
		{
			// The sheet buttons are filled pills, with the arrow of their drop-down menu.
			if (DrawSheetButton (cr, bodyAllocation, state, widget)) {
				DrawArrow (cr, bodyAllocation, arrowSize, arrowPadding, drawSeparator, LabelInkCairo (widget));
				return;
			}

			Cairo.Color fill;
			var stroke = new Cairo.Color (0, 0, 0, 0);

			switch (widget.Kind) {
			case AxisButtonKind.ItemCard:
				fill = Palette.ItemCard;
				stroke = Palette.ItemCardBorder;
				break;
			case AxisButtonKind.Tile:
				fill = widget.Selected ? Palette.TileOn : Palette.Tile;
				break;
			case AxisButtonKind.Pay:
				fill = Palette.Pay;
				break;
			case AxisButtonKind.Send:
				fill = Palette.Send;
				break;
			case AxisButtonKind.Refund:
				fill = Palette.Refund;
				break;
			case AxisButtonKind.LocationBusy:
				fill = Palette.Accent;
				break;
			default:
				if (AxisSurfaces.OnChrome (widget)) {
					// A resting frameless chrome button only draws its arrow; anything that
					// draws a fill takes the chrome button color.
					if (!widget.DrawBackground && state == ButtonState.Normal) {
						DrawArrow (cr, bodyAllocation, arrowSize, arrowPadding, drawSeparator, Palette.TicketInk);
						return;
					}
					fill = Palette.ChromeButton;
				} else {
					bool onTicket = AxisSurfaces.OnTicket (widget);

					// A resting frameless key only draws its arrow in the ink of its surface.
					if (!widget.DrawBackground && state == ButtonState.Normal) {
						DrawArrow (cr, bodyAllocation, arrowSize, arrowPadding, drawSeparator,
							onTicket ? Palette.TicketInk : Palette.Ink);
						return;
					}

					if (onTicket) {
						// A key on the ticket band takes the key shade; everything else on the ticket takes the band.
						fill = AxisSurfaces.Of (widget) == AxisSurface.TicketBand ? Palette.TicketKey : Palette.TicketBand;
					} else {
						fill = widget.OpaqueBackground ? Palette.Card : Palette.Key;
					}
				}

				break;
			}

			var white = new Cairo.Color (1, 1, 1);
			var black = new Cairo.Color (0, 0, 0);

			switch (state) {
			case ButtonState.Hover:
				// Item cards have their own hover color instead of a mix.
				fill = widget.Kind == AxisButtonKind.ItemCard
					? Palette.ItemCardHover
					: AxisWebPalette.Mix (fill, Palette.IsDark ? white : black, 0.08);
				break;
			case ButtonState.Pressed:
				// Tiles and cards take the "on" fill while pressed
				fill = widget.Kind == AxisButtonKind.Tile || widget.Kind == AxisButtonKind.ItemCard
					? Palette.TileOn
					: AxisWebPalette.Mix (fill, black, 0.15);
				break;
			case ButtonState.Toogled:
				// A toggled key on the ticket stays a lighter ticket key; everything else takes the "on" fill.
				fill = AxisSurfaces.OnTicket (widget) && widget.Kind == AxisButtonKind.Key
					? AxisWebPalette.Mix (Palette.TicketKey, white, 0.12)
					: Palette.TileOn;
				break;
			}

			// Disabled buttons draw at 45% opacity, applied to both fill and stroke.
			double alpha = widget.Enabled ? 1.0 : 0.45;
			// Insetting by half a pixel and shrinking by one puts a 1px stroke on pixel centres,
			// so the card border stays sharp and inside the allocation; a 100x60 allocation at 0,0
			// is outlined from 0.5 to 99.5 across.
			double x = bodyAllocation.X + 0.5, y = bodyAllocation.Y + 0.5;
			double w = bodyAllocation.Width - 1, h = bodyAllocation.Height - 1;

			// The radius never exceeds half the shorter side, so a 16px high button (15 after the
			// inset) gets 7.5 and becomes a pill.
			RoundedRect (cr, x, y, w, h, Math.Min (CardRadius, Math.Min (w, h) / 2));

			cr.SetSourceRGBA (fill.R, fill.G, fill.B, fill.A * alpha);

			// Only item cards set a visible stroke; the path is preserved so the border follows
			// the outline that was just filled.
			if (stroke.A > 0) {
				cr.FillPreserve ();
				cr.LineWidth = 1;
				cr.SetSourceRGBA (stroke.R, stroke.G, stroke.B, stroke.A * alpha);
				cr.Stroke ();
			} else {
				cr.Fill ();
			}

			// The arrow is drawn last so it sits over the fill, in the same ink as the label.
			DrawArrow (cr, bodyAllocation, arrowSize, arrowPadding, drawSeparator, LabelInkCairo (widget));
		}

		// Draws the primary, secondary and close sheet buttons; returns false for any other kind.
		private bool DrawSheetButton (Context cr, Rectangle r, ButtonState state, AxisBaseButton widget)
		{
			Cairo.Color fill;
			Cairo.Color hover;

			switch (widget.Kind) {
			case AxisButtonKind.SheetPrimary:
				fill = Palette.Accent;
				hover = Palette.AccentHover;
				break;
			case AxisButtonKind.SheetSecondary:
				fill = Palette.TicketKey;
				hover = AxisWebPalette.Mix (Palette.TicketKey, new Cairo.Color (1, 1, 1), 0.1);
				break;
			case AxisButtonKind.SheetClose:
				fill = Palette.ChromeButton;
				hover = Palette.AccentHover;
				break;
			default:
				return false;
			}

			if (state == ButtonState.Hover) {
				fill = hover;
			} else if (state == ButtonState.Pressed || state == ButtonState.Toogled) {
				// Pressed and toggled sheet buttons darken the hover color by 12% black, not the
				// resting fill.
				fill = AxisWebPalette.Mix (hover, new Cairo.Color (0, 0, 0), 0.12);
			}

			double alpha = widget.Enabled ? 1.0 : 0.5;
			double x = r.X + 0.5, y = r.Y + 0.5;
			double w = r.Width - 1, h = r.Height - 1;
			// The close button is a circle; the other sheet buttons use an 8px radius.
			double radius = widget.Kind == AxisButtonKind.SheetClose
				? Math.Min (w, h) / 2
				: 8;

			RoundedRect (cr, x, y, w, h, radius);
			cr.SetSourceRGBA (fill.R, fill.G, fill.B, fill.A * alpha);
			cr.Fill ();
			return true;
		}

		private Cairo.Color LabelInkCairo (AxisBaseButton widget)
		{
			Gdk.Color ink = LabelInkFor (widget);
			// Gdk channels run 0 to 65535 and Cairo channels 0 to 1; 32768 maps to about 0.5.
			return new Cairo.Color (ink.Red / 65535d, ink.Green / 65535d, ink.Blue / 65535d);
		}

		private static void DrawArrow (Context cr, Rectangle r, double arrowSize, double arrowPadding, bool drawSeparator, Cairo.Color ink)
		{
			// A zero or negative size draws neither the arrow nor its separator.
			if (arrowSize <= 0)
				return;

			// With width 100 at X 0, arrowSize 12 and padding 6, cx is 88; the triangle spans x 82
			// to 94 and runs from 3px above cy to 3px below it.
			double cx = r.X + r.Width - arrowPadding - arrowSize / 2, cy = r.Y + r.Height / 2;
			double h = arrowSize / 2;

			cr.MoveTo (cx - h, cy - h / 2);
			cr.LineTo (cx + h, cy - h / 2);
			cr.LineTo (cx, cy + h / 2);
			cr.ClosePath ();
			cr.SetSourceRGBA (ink.R, ink.G, ink.B, 0.85);
			cr.Fill ();

			if (drawSeparator) {
				// The separator sits one padding left of the arrow (76 in the example above) and
				// stops 8px short of the top and bottom edges.
				double sx = cx - h - arrowPadding;
				cr.MoveTo (sx, r.Y + 8);
				cr.LineTo (sx, r.Y + r.Height - 8);
				cr.LineWidth = 1;
				cr.SetSourceRGBA (ink.R, ink.G, ink.B, 0.35);
				cr.Stroke ();
			}
		}

		// Paints the item code, price, glyph and footer of an item card, and the glyph disc of a tile.
		public override void DrawCardOverlay (Context cr, Rectangle r, AxisBaseButton widget)
		{
			if (widget.Kind == AxisButtonKind.ItemCard) {
				const double padding = 8;

				if (!string.IsNullOrEmpty (widget.Caption))	// item code
					Text (cr, widget.Caption, "Sans 9", Palette.ItemCode, r.X + padding, r.Y + padding, r.Width - 2 * padding, 0, Pango.Alignment.Left);

				if (!string.IsNullOrEmpty (widget.Trailing))	// unit price
					Text (cr, widget.Trailing, "Sans Bold 10", Palette.ItemInk, r.X + padding, r.Y + padding, r.Width - 2 * padding, 0, Pango.Alignment.Right);

				// The glyph sits between the header row and the label, centred in the space
				// above the label. A widget carrying its own image is not replaced by the glyph.
				if (widget.Image == null && !string.IsNullOrEmpty (widget.Glyph) && r.Height >= 90) {
					// The glyph band starts 24px below the card top and ends at 70% of the height,
					// or 2px above a visible label if that is higher.
					double top = r.Y + padding + 16;
					double bottom = r.Y + r.Height * 0.7;

					if (widget is AxisButton labelled && labelled.GtkLabel != null && labelled.GtkLabel.Visible
						&& labelled.GtkLabel.Allocation.Height > 1)
						bottom = Math.Min (bottom, labelled.GtkLabel.Allocation.Y - 2);

					// The glyph is at most 34px and is skipped under 16px; the font is 75% of the
					// size, so 34 gives "Sans Bold 25".
					double size = Math.Min (34, bottom - top);

					if (size >= 16) {
						Cairo.Color glyph = Palette.InkMuted;
						using (var layout = PangoCairoHelper.CreateLayout (cr)) {
							layout.FontDescription = ExtraFonts.FromString ("Sans Bold " + ((int)(size * 0.75)));
							// The layout spans the full card width, so centre alignment centres
							// the glyph across the card.
							layout.Width = (int)(r.Width * Pango.Scale.PangoScale);
							layout.Alignment = Pango.Alignment.Center;
							layout.SetText (widget.Glyph);
							layout.GetPixelSize (out var tw, out var th);
							// With top 124, bottom 170 and a 30px glyph, the glyph starts at 132.
							cr.MoveTo (r.X, top + (bottom - top - th) / 2);
							cr.SetSourceRGBA (glyph.R, glyph.G, glyph.B, glyph.A);
							Pango.CairoHelper.ShowLayout (cr, layout);
						}
					}
				}

				// Cards shorter than 56px get no footer; it starts padding plus 11px above the
				// bottom edge.
				if (!string.IsNullOrEmpty (widget.Footer) && r.Height >= 56) {
					Cairo.Color ink = widget.FooterDanger ? Palette.Danger : Palette.InkMuted;
					Text (cr, widget.Footer, "Sans 8", ink, r.X, r.Y + r.Height - padding - 11, r.Width, 0, Pango.Alignment.Center);
				}
			} else if (widget.Kind == AxisButtonKind.Tile && !string.IsNullOrEmpty (widget.Glyph) && widget.Image == null) {
				if (r.Height < 80)	// too short for the glyph disc + label pair
					return;

				// Tiles without an image get a shaded glyph disc above their label.
				double size = Math.Min (34, r.Height * 0.42);
				double left = r.X + (r.Width - size) / 2, top = r.Y + Math.Max (6, r.Height * 0.16);
				Cairo.Color disc = widget.Selected ? Palette.TileOnGlyph : Palette.TileGlyph;

				RoundedRect (cr, left, top, size, size, 7);
				cr.SetSourceRGBA (disc.R, disc.G, disc.B, disc.A);
				cr.Fill ();

				Cairo.Color glyph = widget.Selected ? Palette.TileOnInk : Palette.TileInk;
				// The glyph font is 45% of the disc, so a 33.6px disc gives "Sans Bold 15".
				Text (cr, widget.Glyph, "Sans Bold " + ((int)(size * 0.45)), glyph, left, top + size * 0.18, size, 0, Pango.Alignment.Center);
			}
		}

		// Draws a single line of text, ellipsized at the end to the given width.
		private static void Text (Context cr, string text, string font, Cairo.Color ink, double x, double y, double width, double unused, Pango.Alignment align)
		{
			using (var layout = PangoCairoHelper.CreateLayout (cr)) {
				layout.FontDescription = ExtraFonts.FromString (font);
				layout.Width = (int)(width * Pango.Scale.PangoScale);
				layout.Alignment = align;
				layout.Ellipsize = Pango.EllipsizeMode.End;
				layout.SetText (text);
				cr.MoveTo (x, y);
				cr.SetSourceRGBA (ink.R, ink.G, ink.B, ink.A);
				Pango.CairoHelper.ShowLayout (cr, layout);
			}
		}

		// A rounded window is first cleared to a transparent surface, so its corners stay
		// see-through; every window is then drawn as a card with a rim.
		public override void DrawOptionsWindow (Context cr, Rectangle r, double lineWidth, AxisSyntheticWindow w)
		{
			// Source operator replaces the pixels, alpha included, so the whole target becomes
			// transparent; painting transparent with the default operator would leave it
			// unchanged. Save and Restore put the operator back.
			bool rounded = w is AxisWindow axis && axis.IsRounded;

			if (rounded) {
				cr.Save ();
				cr.Operator = Operator.Source;
				cr.SetSourceRGBA (0, 0, 0, 0);
				cr.Paint ();
				cr.Restore ();
			}

			RoundedRect (cr, r.X + 0.5, r.Y + 0.5, r.Width - 1, r.Height - 1, rounded ? GroupRadius : 0);
			cr.SetSourceRGBA (Palette.Card.R, Palette.Card.G, Palette.Card.B, 1);
			cr.FillPreserve ();
			// On a dark palette the rim is a lightened card color.
			Cairo.Color rim = Palette.IsDark
				? AxisWebPalette.Mix (Palette.Card, new Cairo.Color (1, 1, 1), 0.14)
				: Palette.RailBorder;
			cr.LineWidth = 1;
			cr.SetSourceRGBA (rim.R, rim.G, rim.B, 1);
			cr.Stroke ();
		}

		public static void RoundedRect (Context cr, double x, double y, double w, double h, double radius)
		{
			// Clamping keeps the corner arcs from crossing: with w 40 and h 20 a radius of 12
			// becomes 10, and a negative width or height gives a radius of 0.
			radius = Math.Max (0, Math.Min (radius, Math.Min (w, h) / 2));
			// Starting a new path drops any current point, so the first arc is not joined by a
			// line from an earlier position.
			cr.NewPath ();
			cr.Arc (x + w - radius, y + radius, radius, -Math.PI / 2, 0);
			cr.Arc (x + w - radius, y + h - radius, radius, 0, Math.PI / 2);
			cr.Arc (x + radius, y + h - radius, radius, Math.PI / 2, Math.PI);
			cr.Arc (x + radius, y + radius, radius, Math.PI, 3 * Math.PI / 2);
			cr.ClosePath ();
		}
	}
}
