/*
 * Draws the "new modern" look on a Cairo context for three things: keyboard-shortcut badges,
 * option windows and buttons. Shortcut badges take their colors from the default theme's color
 * scheme, while the window footer, button fills and drop-down arrow use this theme's own
 * ColorScheme. A button is drawn in up to three passes: a rounded body chosen by its state, edge
 * strokes for a resting button with a background, and then an optional arrow placed according to
 * where the button's image sits. Each method builds its paths from the rectangle or allocation it
 * is given.
 */
using System;
using Cairo;
using Warehouse.Component;
using Color = Cairo.Color;

namespace Warehouse.AxisWidgets {
	public class AxisThemeNewModern : AxisTheme {
		public override void DrawKeyShortcut (Context cr, Point reference, double horizontalAlign, double verticalAlign, Pango.Layout layout)
		{
			// The letter "O" is measured so that the badge is at least one letter wide and tall,
			// even for a narrow label; for example, with a 6px-wide label and a 9px-wide "O", the
			// badge is 9px wide.
			Pango.Layout underscoreLayout = PangoCairoHelper.CreateLayout (cr);

			underscoreLayout.SetText ("O");
			Pango.CairoHelper.UpdateLayout (cr, underscoreLayout);

			underscoreLayout.GetPixelSize (out int width, out int height);

			layout.GetPixelSize (out var w, out var h);

			var textWidth = Math.Max (width, w);
			var textHeight = Math.Max (height, h);

			// An align of 0 puts the badge's left or top edge at the reference point, 1 puts its
			// right or bottom edge there, and 0.5 centers it; for example, a width of 10, an align
			// of 0.5 and an X of 100 give a badge from 95 to 105.
			double x = reference.X - textWidth * horizontalAlign, xw = x + textWidth;
			double y = reference.Y - textHeight * verticalAlign, yh = y + textHeight;

			// The outline cuts each corner with a one-pixel diagonal, and the half-pixel offsets
			// center the 1px line on pixel rows so that it stays sharp.
			cr.LineWidth = 1;
			cr.MoveTo (x + 1.5, y + .5);
			cr.LineTo (xw - 1.5, y + .5);
			cr.LineTo (xw - .5, y + 1.5);
			cr.LineTo (xw - .5, yh - 1.5);
			cr.LineTo (xw - 1.5, yh - .5);
			cr.LineTo (x + 1.5, yh - .5);
			cr.LineTo (x + .5, yh - 1.5);
			cr.LineTo (x + .5, y + 1.5);
			cr.LineTo (x + .5, y + .5);
			cr.Color = AxisTheme.DefaultTheme.ColorScheme.Dark;
			// StrokePreserve keeps the octagon path, so the fill below uses the same shape as the
			// border.
			cr.StrokePreserve ();

			var bg = new LinearGradient (0, y, 0, yh);

			bg.AddColorStop (0, AxisTheme.DefaultTheme.ColorScheme.PrettyBright);
			// The fill fades from PrettyBright at the top to a fully transparent Bright at the
			// bottom.
			bg.AddColorStop (1, AxisColorScheme.SetAlphaChannel (AxisTheme.DefaultTheme.ColorScheme.Bright, 0));
			cr.Pattern = bg;
			cr.Fill ();
			bg.Dispose ();

			// The caller's layout is updated for this context before it is shown, and the text
			// starts one pixel inside the border.
			Pango.CairoHelper.UpdateLayout (cr, layout);
			cr.MoveTo (x + 1, y + 1);
			cr.Color = new Color (0, 0, 0);
			Pango.CairoHelper.ShowLayout (cr, layout);
		}

		/// <summary>
		/// Paints the whole surface mid gray, then fills the allocation dark, a 24px header band
		/// with a horizontal gradient, and a footer band in PrettyGray.
		/// </summary>
		public override void DrawOptionsWindow (Context cr, Rectangle r, double lineWidth, AxisSyntheticWindow w)
		{
			Gdk.Rectangle allocation = w.Allocation;

			cr.Color = new Color (0.4, 0.4, 0.4);

			cr.Paint ();

			cr.Rectangle (allocation.X, allocation.Y, allocation.Width, allocation.Height);

			var bgPat = new LinearGradient (0, allocation.Y, 0, allocation.Height);

			bgPat.AddColorStop (0, new Color (0.1, 0.1, 0.1));
			cr.Pattern = bgPat;
			cr.Fill ();

			bgPat.Destroy ();

			//header
			cr.Rectangle (allocation.X, allocation.Y, allocation.Width, 24);

			bgPat = new LinearGradient (0, 0, allocation.Width, 24);

			bgPat.AddColorStop (0, new Color (0.4, 0.4, 0.4));
			bgPat.AddColorStop (0.3, new Color (0.2, 0.2, 0.2));
			// The two stops at 0.3 make a hard edge from dark gray to black instead of a blend.
			bgPat.AddColorStop (0.3, new Color (0, 0, 0));
			bgPat.AddColorStop (1, new Color (0.4, 0.4, 0.4));

			cr.Pattern = bgPat;
			cr.Fill ();
			bgPat.Destroy ();

			//footer
			cr.Rectangle (allocation.X, allocation.Bottom - 35, allocation.Width, allocation.Bottom - 35);

			bgPat = new LinearGradient (0, allocation.Bottom - 20, 0, allocation.Bottom);
			bgPat.AddColorStop (0, ColorScheme.PrettyGray);
			cr.Pattern = bgPat;
			cr.Fill ();

			bgPat.Destroy ();
		}

		/// <summary>
		/// All four corner flags are true, so every corner is rounded with roundSize; the else
		/// branches would give square corners.
		/// </summary>
		public override void DrawButton (Context cr, Rectangle bodyAllocation, ButtonState state, double roundSize, double lineWidth, double arrowSize, double arrowPadding, bool drawSeparator, AxisBaseButton widget)
		{
			const double offset = 0.5;

			cr.LineWidth = 0;

			bool leftUp = true;
			bool rightUp = true;
			bool rightDown = true;
			bool leftDown = true;

			// Hover, toggled and pressed buttons get an orange fill with no edge strokes; a
			// resting button with DrawBackground gets a gray fill plus strokes; any other button
			// draws no body, only the arrow.
			if (state == ButtonState.Pressed || state == ButtonState.Hover || state == ButtonState.Toogled) {
				if (state == ButtonState.Hover)
					cr.SetSourceRGB (1, 0.5, 0.15);
				else if (state == ButtonState.Toogled)
					cr.SetSourceRGB (0.874, 0.263, 0);
				else if (state == ButtonState.Pressed) {
					cr.SetSourceRGB (ColorScheme.Dark.R, ColorScheme.Dark.G, ColorScheme.Dark.B);
					cr.SetSourceRGB (1, 0.5, 0.15);
				}

				var leftx = bodyAllocation.X + offset;
				var topy = bodyAllocation.Y + offset;
				var rightx = bodyAllocation.X + bodyAllocation.Width - offset;
				var bottomy = bodyAllocation.Y + bodyAllocation.Height - offset;

				// The path starts at the top edge just after the top-left corner and then goes
				// clockwise through the top-right, bottom-right, bottom-left and top-left arcs, so
				// Fill gets one closed shape.
				if (leftUp)
					cr.MoveTo (leftx + roundSize, topy);
				else
					cr.MoveTo (leftx, topy);

				if (rightUp)
					cr.Arc (rightx - roundSize, topy + roundSize, roundSize, 3 * Math.PI / 2, 0);
				else
					cr.LineTo (rightx, topy);

				if (rightDown)
					cr.Arc (rightx - roundSize, bottomy - roundSize, roundSize, 0, Math.PI / 2);
				else
					cr.LineTo (rightx, bottomy);

				if (leftDown)
					cr.Arc (leftx + roundSize, bottomy - roundSize, roundSize, Math.PI / 2, Math.PI);
				else
					cr.LineTo (leftx, bottomy);

				if (leftUp)
					cr.Arc (leftx + roundSize, topy + roundSize, roundSize, Math.PI, 3 * Math.PI / 2);
				else
					cr.LineTo (leftx, topy);

				cr.Fill ();
			}
			else if (widget.DrawBackground && state != ButtonState.Toogled) {
				// An opaque button gets a translucent mid gray; any other button gets a solid
				// PrettyDark.
				if (widget.OpaqueBackground)
					cr.SetSourceRGBA (0.5, 0.5, 0.5, 0.7);
				else
					cr.SetSourceRGB (this.ColorScheme.PrettyDark.R, this.ColorScheme.PrettyDark.G, this.ColorScheme.PrettyDark.B);

				var leftx = bodyAllocation.X + offset;
				var topy = bodyAllocation.Y + offset;
				var rightx = bodyAllocation.X + bodyAllocation.Width - offset;
				var bottomy = bodyAllocation.Y + bodyAllocation.Height - offset;

				if (leftUp)
					cr.MoveTo (leftx + roundSize, topy);
				else
					cr.MoveTo (leftx, topy);

				if (rightUp)
					cr.Arc (rightx - roundSize, topy + roundSize, roundSize, 3 * Math.PI / 2, 0);
				else
					cr.LineTo (rightx, topy);

				if (rightDown)
					cr.Arc (rightx - roundSize, bottomy - roundSize, roundSize, 0, Math.PI / 2);
				else
					cr.LineTo (rightx, bottomy);

				if (leftDown)
					cr.Arc (leftx + roundSize, bottomy - roundSize, roundSize, Math.PI / 2, Math.PI);
				else
					cr.LineTo (leftx, bottomy);

				if (leftUp)
					cr.Arc (leftx + roundSize, topy + roundSize, roundSize, Math.PI, 3 * Math.PI / 2);
				else
					cr.LineTo (leftx, topy);

				cr.Fill ();

				// A half-white stroke up the left side, from the bottom-left corner to the
				// top-left corner, works as a highlight; buttons grouped on the left skip it.
				if (widget.GroupStyle != AxisGroupStyle.Left) {
					//bright account
					if (leftDown)
						cr.Arc (leftx + roundSize, bottomy - roundSize, roundSize, Math.PI / 2, Math.PI);
					else
						cr.MoveTo (leftx, bottomy);

					if (leftUp)
						cr.Arc (leftx + roundSize, topy + roundSize, roundSize, Math.PI, 3 * Math.PI / 2);
					else
						cr.LineTo (leftx, topy);

					cr.Color = new Color (1, 1, 1, 0.5);
					cr.Stroke ();
				}

				//shadow
				if (leftUp)
					cr.Arc (leftx + roundSize, topy + roundSize, roundSize, Math.PI, 3 * Math.PI / 2);
				else
					cr.MoveTo (leftx, topy);

				if (rightUp)
					cr.Arc (rightx - roundSize, topy + roundSize, roundSize, 3 * Math.PI / 2, 0);
				else
					cr.LineTo (rightx, topy);

				if (rightDown)
					cr.Arc (rightx - roundSize, bottomy - roundSize, roundSize, 0, Math.PI / 2);
				else
					cr.LineTo (rightx, bottomy);

				if (leftDown)
					cr.Arc (leftx + roundSize, bottomy - roundSize, roundSize, Math.PI / 2, Math.PI);
				else
					cr.LineTo (leftx, bottomy);

				// For a left-grouped button, the shadow continues from the bottom-left corner up
				// the left side, so its left edge is shaded too; then the path closes at the
				// top-left point.
				if (widget.GroupStyle == AxisGroupStyle.Left) {
					if (leftUp)
						cr.LineTo (leftx, topy + roundSize);
					else
						cr.LineTo (leftx, topy);
				}

				cr.LineTo (leftx, topy);

				// The top, right and bottom edges are stroked in 20% black as a shadow.
				cr.Color = new Color (0, 0, 0, 0.2);
				cr.Stroke ();
			}
			
			// arrow
			if (arrowSize > 0) {
				double arrowX, arrowY;

				// When the image is above or below, the arrow is centered at the bottom with a
				// horizontal separator above it; otherwise it sits at the right with a vertical
				// separator to its left.
				if (widget.ImagePosition == Gtk.PositionType.Bottom || widget.ImagePosition == Gtk.PositionType.Top) {
					arrowX = bodyAllocation.X + (bodyAllocation.Width - arrowSize) / 2;
					// Example: Y 0, height 40, lineWidth 1, arrowSize 8 and padding 2 give arrowY
					// = 40 - 2 - 8 - 4 = 26; adding the padding gives 28, and the shift below
					// brings it to 30.5.
					arrowY = bodyAllocation.Y + bodyAllocation.Height - 2 * lineWidth - arrowSize - 2 * arrowPadding;

					if (drawSeparator) {
						double separatorX = bodyAllocation.X + 2 * lineWidth;
						double separatorWidth = bodyAllocation.X + bodyAllocation.Width - 2 * lineWidth;

						// Each separator is two lines, one dark at 10% and one white at 60%, half
						// a lineWidth either side of the arrow edge, which gives an etched groove.
						cr.MoveTo (separatorX, arrowY - lineWidth / 2);
						cr.LineTo (separatorWidth, arrowY - lineWidth / 2);
						cr.SetSourceRGBA (0, 0, 0, 0.10);
						cr.Stroke ();

						cr.MoveTo (separatorX, arrowY + lineWidth / 2);
						cr.LineTo (separatorWidth, arrowY + lineWidth / 2);
						cr.SetSourceRGBA (1, 1, 1, 0.6);
						cr.Stroke ();
					}

					arrowY += arrowPadding;
				}
				else {
					arrowX = bodyAllocation.X + bodyAllocation.Width - 2 * lineWidth - arrowSize - 2 * arrowPadding;
					arrowY = bodyAllocation.Y + (bodyAllocation.Height - arrowSize) / 2;

					if (drawSeparator) {
						double separatorY = bodyAllocation.Y + 2 * lineWidth;
						double separatorHeight = bodyAllocation.Y + bodyAllocation.Height - 2 * lineWidth;

						cr.MoveTo (arrowX - lineWidth / 2, separatorY);
						cr.LineTo (arrowX - lineWidth / 2, separatorHeight);
						cr.SetSourceRGBA (0, 0, 0, 0.10);
						cr.Stroke ();

						cr.MoveTo (arrowX + lineWidth / 2, separatorY);
						cr.LineTo (arrowX + lineWidth / 2, separatorHeight);
						cr.SetSourceRGBA (1, 1, 1, 0.6);
						cr.Stroke ();
					}

					arrowX += arrowPadding;
				}

				// The triangle is arrowSize wide and arrowSize/2 tall and points down; the
				// quarter-size shift centers it on the slot measured above.
				arrowY += arrowSize / 4 + lineWidth / 2;
				cr.MoveTo (arrowX, arrowY);
				cr.LineTo (arrowX + arrowSize, arrowY);
				cr.LineTo (arrowX + arrowSize / 2, arrowY + arrowSize / 2);
				cr.LineTo (arrowX, arrowY);

				cr.SetSourceRGB (this.ColorScheme.LightGray.R, this.ColorScheme.LightGray.G, this.ColorScheme.LightGray.B);
				cr.Fill ();
			}
		}
	}
}
