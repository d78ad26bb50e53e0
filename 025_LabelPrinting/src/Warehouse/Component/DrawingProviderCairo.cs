/*
 * Describes document drawing through small geometry and font types and the IDrawingProvider
 * contract, implements that contract on a Cairo context, and parses HTML colours. Each drawing
 * call of DrawingProviderCairo saves the context, applies DrawingScaleX/Y and the colour, draws,
 * then restores, so calls leave no state behind. All text shares one Pango layout, which Prepare
 * resets before each measure or draw. PushTransform and PopTransform must come in pairs, because
 * the state saved by the first stays on the context until the second.
 */
using System;
using Cairo;
using Gdk;
using Warehouse.Component.Documenting;

namespace Warehouse.Component.Documenting
{
	/// <summary>A rectangle of double coordinates.</summary>
	public struct RectangleD
	{
		public RectangleD (double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double X { get; set; }

		public double Y { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }
	}

	public struct SizeD
	{
		public SizeD (double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; }

		public double Height { get; }
	}

	/// <summary>A font of a document's object: family, size in points, style.</summary>
	public class ObjectFont
	{
		public string Name { get; set; } = "Sans";

		public float Size { get; set; } = 10;

		public bool Bold { get; set; }

		public bool Italic { get; set; }

		public bool Underline { get; set; }
	}

	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>How a picture fills its box.</summary>
	public enum SizeMode
	{
		Stretch
	}

	/// <summary>Draws shapes, text and pictures of a document in the provider's units.</summary>
	public interface IDrawingProvider
	{
		void FillRectangle (double x, double y, double width, double height, Cairo.Color color);

		/// <summary>A frame drawn inside the rectangle.</summary>
		void DrawInsetRectangle (double x, double y, double width, double height, double lineWidth, Cairo.Color color);

		void DrawLine (double x1, double y1, double x2, double y2, double lineWidth, Cairo.Color color);

		void FillEllipse (double x, double y, double width, double height, Cairo.Color color);

		void DrawEllipse (double x, double y, double width, double height, double lineWidth, Cairo.Color color);

		/// <summary>The size the text takes wrapped at the width.</summary>
		SizeD MeasureString (string text, ObjectFont font, double width);

		void DrawString (RectangleD layout, string text, Cairo.Color color, ObjectFont font, System.Drawing.StringTrimming trimming,
			HorizontalAlignment alignment, bool wrap, bool clip);

		/// <summary>Draws the source part of the picture into the target rectangle.</summary>
		void DrawImage (Pixbuf image, RectangleD target, RectangleD source, SizeMode mode);

		/// <summary>Turns what follows by quarter turns (clockwise) about the point, until <see cref="PopTransform"/>.</summary>
		void PushTransform (double centerX, double centerY, int quarterTurns);

		void PopTransform ();
	}
}

namespace Warehouse.Component.Printing
{
	/// <summary>The drawing provider on a Cairo context, with a Pango layout for the text.</summary>
	public class DrawingProviderCairo : IDrawingProvider, IDisposable
	{
		private readonly Context cr;
		private readonly Pango.Layout layout;

		public DrawingProviderCairo (Context cr, Pango.Layout layout)
		{
			this.cr = cr;
			this.layout = layout;
		}

		/// <summary>Scales the drawing on each axis.</summary>
		public double DrawingScaleX { get; set; } = 1;

		public double DrawingScaleY { get; set; } = 1;

		/// <summary>
		/// Opens a save that every caller closes with cr.Restore. The scale is set inside that
		/// save, so it never compounds across calls.
		/// </summary>
		private void Begin (Cairo.Color color)
		{
			cr.Save ();
			cr.Scale (DrawingScaleX, DrawingScaleY);
			cr.SetSourceRGBA (color.R, color.G, color.B, color.A);
		}

		public void FillRectangle (double x, double y, double width, double height, Cairo.Color color)
		{
			Begin (color);
			cr.Rectangle (x, y, width, height);
			cr.Fill ();
			cr.Restore ();
		}

		public void DrawInsetRectangle (double x, double y, double width, double height, double lineWidth, Cairo.Color color)
		{
			Begin (color);
			cr.LineWidth = lineWidth;
			cr.Rectangle (x + lineWidth / 2, y + lineWidth / 2, Math.Max (0, width - lineWidth), Math.Max (0, height - lineWidth));
			cr.Stroke ();
			cr.Restore ();
		}

		public void DrawLine (double x1, double y1, double x2, double y2, double lineWidth, Cairo.Color color)
		{
			Begin (color);
			cr.LineWidth = lineWidth;
			cr.MoveTo (x1, y1);
			cr.LineTo (x2, y2);
			cr.Stroke ();
			cr.Restore ();
		}

		/// <summary>
		/// Draws a unit circle under a scale so that it stretches to the box. Restoring before the
		/// caller fills or strokes drops that scale, so the line width stays uniform. The 0.001
		/// floor keeps the scale from being zero.
		/// </summary>
		private void Ellipse (double x, double y, double width, double height)
		{
			cr.Save ();
			cr.Translate (x + width / 2, y + height / 2);
			cr.Scale (Math.Max (width, 0.001) / 2, Math.Max (height, 0.001) / 2);
			cr.NewPath ();
			cr.Arc (0, 0, 1, 0, 2 * Math.PI);
			cr.Restore ();
		}

		public void FillEllipse (double x, double y, double width, double height, Cairo.Color color)
		{
			Begin (color);
			Ellipse (x, y, width, height);
			cr.Fill ();
			cr.Restore ();
		}

		public void DrawEllipse (double x, double y, double width, double height, double lineWidth, Cairo.Color color)
		{
			Begin (color);
			// Inset by half the line width, as in DrawInsetRectangle. A box narrower than the line
			// makes the size negative, which Ellipse raises to 0.001.
			Ellipse (x + lineWidth / 2, y + lineWidth / 2, width - lineWidth, height - lineWidth);
			cr.LineWidth = lineWidth;
			cr.Stroke ();
			cr.Restore ();
		}

		private void Prepare (string text, ObjectFont font, double width, bool wrap, HorizontalAlignment alignment)
		{
			// The string is the family, a comma, then the style words: Arial with Bold and Italic
			// gives "Arial, Bold Italic", and a null family becomes Sans. The size is in Pango
			// units, points times PangoScale.
			var description = Pango.FontDescription.FromString ((font.Name ?? "Sans") + "," + (font.Bold ? " Bold" : string.Empty) + (font.Italic ? " Italic" : string.Empty));
			description.Size = (int) Math.Round (font.Size * Pango.Scale.PangoScale);
			layout.FontDescription = description;
			// A width of -1 turns wrapping off; wrapping needs a positive width, also in Pango
			// units.
			layout.Width = wrap && width > 0 ? (int) (width * Pango.Scale.PangoScale) : -1;
			layout.Wrap = Pango.WrapMode.WordChar;
			layout.Alignment = alignment == HorizontalAlignment.Center ? Pango.Alignment.Center : alignment == HorizontalAlignment.Right ? Pango.Alignment.Right : Pango.Alignment.Left;
			// Escaping first makes <, > and & in the text show literally, so the underline tag is
			// the only markup.
			string markup = GLib.Markup.EscapeText (text);
			layout.SetMarkup (font.Underline ? "<u>" + markup + "</u>" : markup);
		}

		public SizeD MeasureString (string text, ObjectFont font, double width)
		{
			cr.Save ();
			cr.Scale (DrawingScaleX, DrawingScaleY);
			// The layout is updated to the scaled context before measuring, so the font metrics
			// match those DrawString uses. Wrapping is always on at the given width.
			Pango.CairoHelper.UpdateLayout (cr, layout);
			Prepare (text, font, width, true, HorizontalAlignment.Left);
			layout.GetPixelSize (out int w, out int h);
			cr.Restore ();
			return new SizeD (w, h);
		}

		public void DrawString (RectangleD rect, string text, Cairo.Color color, ObjectFont font, System.Drawing.StringTrimming trimming,
			HorizontalAlignment alignment, bool wrap, bool clip)
		{
			Begin (color);
			if (clip) {
				cr.Rectangle (rect.X, rect.Y, rect.Width, rect.Height);
				cr.Clip ();
			}
			Pango.CairoHelper.UpdateLayout (cr, layout);
			// The box's width also places centred and right-aligned text when it doesn't wrap.
			Prepare (text, font, rect.Width, true, alignment);
			cr.MoveTo (rect.X, rect.Y);
			Pango.CairoHelper.ShowLayout (cr, layout);
			cr.Restore ();
		}

		public void DrawImage (Pixbuf image, RectangleD target, RectangleD source, SizeMode mode)
		{
			// A null picture or an empty source part draws nothing, which also keeps the scale
			// below from dividing by zero.
			if (image == null || source.Width <= 0 || source.Height <= 0)
				return;
			cr.Save ();
			cr.Scale (DrawingScaleX, DrawingScaleY);
			cr.Translate (target.X, target.Y);
			// Target over source maps the part onto the box: a source part 50 wide drawn into a
			// target 100 wide is doubled. Offsetting the pixbuf by minus the source origin brings
			// that part to 0,0, and the rectangle then fills only it.
			cr.Scale (target.Width / source.Width, target.Height / source.Height);
			Gdk.CairoHelper.SetSourcePixbuf (cr, image, -source.X, -source.Y);
			cr.Rectangle (0, 0, source.Width, source.Height);
			cr.Fill ();
			cr.Restore ();
		}

		/// <summary>
		/// Turns about the centre by moving there, rotating and moving back; 1 gives 90 degrees and
		/// 2 gives 180. The save stays open for PopTransform, so nested pushes must pop in reverse
		/// order.
		/// </summary>
		public void PushTransform (double centerX, double centerY, int quarterTurns)
		{
			cr.Save ();
			cr.Translate (centerX, centerY);
			cr.Rotate (quarterTurns * Math.PI / 2);
			cr.Translate (-centerX, -centerY);
		}

		public void PopTransform ()
		{
			cr.Restore ();
		}

		/// <summary>The context and layout belong to the caller.</summary>
		public void Dispose ()
		{
		}
	}
}

namespace Warehouse.Component
{
	public static class CairoExtensions
	{
		/// <summary>The colour of an HTML colour (#rrggbb or #rrggbbaa); all zero when it is none.</summary>
		public static Cairo.Color FromHTMLColor (string html)
		{
			// Surrounding spaces and any leading '#' signs are dropped. Anything other than 6 or 8
			// hex digits gives transparent black.
			string hex = (html ?? string.Empty).Trim ().TrimStart ('#');
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse (hex, System.Globalization.NumberStyles.HexNumber, null, out uint value))
				return new Cairo.Color (0, 0, 0, 0);
			// Six digits get an opaque alpha byte appended: "#FF8000" becomes 0xFF8000FF, giving
			// red 1, green about 0.502, blue 0 and alpha 1.
			if (hex.Length == 6)
				value = (value << 8) | 0xFF;
			return new Cairo.Color ((value >> 24) / 255.0, ((value >> 16) & 0xFF) / 255.0, ((value >> 8) & 0xFF) / 255.0, (value & 0xFF) / 255.0);
		}
	}
}
