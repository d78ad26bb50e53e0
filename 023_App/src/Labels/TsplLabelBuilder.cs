/*
 * Turns a label definition into one TSPL job as a byte array, returned with any warnings raised on
 * the way. Render writes the label size, the copy count and two fixed setup commands into a
 * CommandBuffer, then hands each non-null element to Element. Element converts positions and sizes
 * to printer dots and appends one command per element, or adds a warning. Barcodes go through
 * EmitSymbol, while images and ellipses go through EmitImage, which rasterises them with
 * MonoBitmap and puts raw bitmap bytes between the text commands. The print count closes the job.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using App.Strings;
using Warehouse.Business.Labels;

namespace App.Labels
{
	/// <summary>
	/// Builds a TSPL print job for a label definition.
	/// </summary>
	public sealed class TsplLabelBuilder : ILabelRenderer
	{
		/// <summary>
		/// Culture for the label size, copies and print count, so their text does not depend on the
		/// machine's locale.
		/// </summary>
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="def">Label definition.</param>
		/// <param name="copies">Logical copies.</param>
		/// <param name="multiply">Physical multiply.</param>
		/// <param name="dpi">Printer DPI.</param>
		/// <param name="enc">Text encoding.</param>
		/// <returns>Return output data and warning data.</returns>
		public (byte[] data, IList<LabelPrintWarning> warnings) Render(
			LabelDefinition def, int copies, int multiply, int dpi, Encoding enc)
		{
			List<LabelPrintWarning> warnings = new List<LabelPrintWarning> ();
			// The buffer accepts both text, encoded with enc, and raw bytes, so bitmap data can
			// sit between commands in one job.
			CommandBuffer body = new CommandBuffer (enc);
			// Label size in mm.
			body.AppendText (StringTable.Text112 ()
				+ Mm (def.Width) + StringTable.Text113 () + Mm (def.Height)
				+ StringTable.Text114 ());
			// copies is written as given, with no lower bound.
			body.AppendText (StringTable.Text115 () + copies.ToString (Inv) + StringTable.Text116 ());
			body.AppendText (StringTable.Text117 ());
			body.AppendText (StringTable.Text118 ());
			// A null element list leaves only the header and the print command, and null entries
			// are skipped.
			if (def.Elements != null) {
				foreach (LabelElement e in def.Elements) {
					if (e != null)
						Element (body, e, dpi, warnings);
				}
			}
			// A multiply of zero or less is sent as 1, so the job prints at least once.
			body.AppendText (StringTable.Text119 () + (multiply <= 0 ? 1 : multiply).ToString (Inv) + StringTable.Text120 ());
			return (body.ToBytes (), warnings);
		}

		private static void Element (CommandBuffer body, LabelElement el, int dpi, IList<LabelPrintWarning> warnings)
		{
			int x = LabelMath.ToDots (el.X, dpi);
			int y = LabelMath.ToDots (el.Y, dpi);
			int w = LabelMath.ToDots (el.Width, dpi);
			int h = LabelMath.ToDots (el.Height, dpi);
			// The quarter-turn index is scaled to degrees, so 1 becomes 90 and 3 becomes 270.
			int rp = LabelMath.NormalizeRotation (el.Rotation) * 90;
			string t = (el.Type ?? string.Empty).ToLowerInvariant ();
			// These three element types are all printed as plain text.
			if (t == StringTable.Text80 () || t == StringTable.Text83 () || t == StringTable.Text84 ()) {
				string txt = LabelMath.SanitizeText (el.Text);
				if (txt.Length == 0)
					return;
				// Font size becomes one integer scale for both axes: 30 gives 2.5, which
				// Math.Round takes to 2; sizes of 6 or less round to 0 and are raised to 1.
				int sy = Math.Max (1, (int)Math.Round (el.FontSize / 12.0));
				body.AppendText (StringTable.Text121 () + x.ToString () + StringTable.Text122 () + y.ToString () + StringTable.Text123 () + rp.ToString () + StringTable.Text122 () + sy.ToString () + StringTable.Text122 () + sy.ToString () + StringTable.Text124 () + txt + StringTable.Text125 ());
			} else if (t == StringTable.Text81 ()) {
				// A line is a filled bar; its thickness is the small side.
				int thick = Math.Max (LabelMath.ToDots (el.StrokeWidth, dpi), Math.Max (h, 1));
				// The line goes out as a solid bar from (x, y), at least one dot wide and thick
				// dots tall.
				body.AppendText (StringTable.Text126 () + x.ToString () + StringTable.Text122 () + y.ToString ()
					+ StringTable.Text122 () + Math.Max (w, 1).ToString () + StringTable.Text122 () + thick.ToString () + StringTable.Text76 ());
			} else if (t == StringTable.Text82 ()) {
				// A stroke width of zero or less falls back to 0.3 in the element's length unit,
				// and the result is at least one dot.
				int thick = Math.Max (LabelMath.ToDots (el.StrokeWidth > 0 ? el.StrokeWidth : 0.3, dpi), 1);
				if (!string.IsNullOrEmpty (el.Fill)) {
					// A filled rectangle uses the same solid bar command as a line, covering the
					// whole w by h box, so no outline is drawn.
					body.AppendText (StringTable.Text126 () + x.ToString () + StringTable.Text122 () + y.ToString () + StringTable.Text122 () + w.ToString () + StringTable.Text122 () + h.ToString () + StringTable.Text76 ());
					return;
				}
				// An outline box is given by two opposite corners, (x, y) and (x + w, y + h), plus
				// the stroke thickness.
				body.AppendText (StringTable.Text94 () + x.ToString () + StringTable.Text122 () + y.ToString () + StringTable.Text122 () + (x + w).ToString () + StringTable.Text122 () + (y + h).ToString () + StringTable.Text122 () + thick.ToString () + StringTable.Text76 ());
			} else if (t == StringTable.Text72 () || t == StringTable.Text73 ()) {
				// Images and ellipses are sent as raster bitmaps.
				EmitImage (body, el, x, y, w, h, dpi, warnings);
			} else if (t == StringTable.Text74 ()) {
				EmitSymbol (body, el, x, y, h, rp, warnings);
			} else {
				// Unknown types add a warning naming the type, or a fallback text when it is null;
				// nothing is printed for them.
				warnings.Add (new LabelPrintWarning (StringTable.Text95 (), el.Type ?? StringTable.Text96 ()));
			}
		}

		private static void EmitSymbol (CommandBuffer body, LabelElement el, int x, int y, int h, int rp, IList<LabelPrintWarning> warnings)
		{
			// Null or empty text after sanitising emits nothing and adds no warning.
			string data = LabelMath.SanitizeText (el.Text);
			if (data.Length == 0)
				return;
			// Flag for printing human-readable text with the linear codes.
			int human = el.ShowText ? 1 : 0;
			Symbology symbology = el.Symbology;
			// QR and Data Matrix have their own commands and return here; every other symbology
			// falls through to the shared barcode command.
			switch (symbology) {
			case Symbology.QR:
				body.AppendText (StringTable.Text127 () + x.ToString () + StringTable.Text122 () + y.ToString () + StringTable.Text128 () + rp.ToString () + StringTable.Text124 () + data + StringTable.Text125 ());
				return;
			case Symbology.Matrix:
				// The Data Matrix box uses the element height for both sides.
				body.AppendText (StringTable.Text129 () + x.ToString () + StringTable.Text122 () + y.ToString () + StringTable.Text122 () + h.ToString () + StringTable.Text122 () + h.ToString () + StringTable.Text124 () + data + StringTable.Text125 ());
				return;
			}
			string sym;
			switch (el.Symbology) {
			case Symbology.Code128: sym = StringTable.Text97 ();
				break;
			case Symbology.Code39: sym = StringTable.Text98 ();
				break;
			case Symbology.Code93: sym = StringTable.Text99 ();
				break;
			case Symbology.Pdf417: sym = StringTable.Text100 ();
				break;
			case Symbology.Pdf417Micro: sym = StringTable.Text101 ();
				break;
			case Symbology.Ean13: sym = StringTable.Text102 ();
				break;
			case Symbology.Upc: sym = StringTable.Text130 ();
				break;
			default:
				// Symbologies with no mapped name add a warning and emit nothing.
				warnings.Add (new LabelPrintWarning (StringTable.Text104 (), el.Symbology.ToString ()));
				return;
			}
			// Linear and stacked codes are at least 10 dots tall.
			body.AppendText (StringTable.Text131 () + x.ToString () + StringTable.Text122 () + y.ToString () + StringTable.Text124 () + sym + StringTable.Text132 () + Math.Max (h, 10).ToString () + StringTable.Text122 () + human.ToString () + StringTable.Text122 () + rp.ToString () + StringTable.Text133 () + data + StringTable.Text125 ());
		}

		private static void EmitImage (CommandBuffer body, LabelElement el, int x, int y, int w, int h, int dpi, IList<LabelPrintWarning> warnings)
		{
			// includeBarcodes is false, so only images and ellipses can come back; null means the
			// element could not be drawn.
			MonoBitmap m = MonoBitmap.FromElement (el, dpi, false);
			if (m == null) {
				warnings.Add (new LabelPrintWarning (StringTable.Text95 (), (el.Type ?? StringTable.Text96 ()) + StringTable.Text110 ()));
				return;
			}
			// A bitmap turned by 90/270 degrees is centred in the element box.
			int xx = x;
			int yy = y;
			int rt = LabelMath.NormalizeRotation (el.Rotation);
			// At 90 and 270 degrees the bitmap's sides are swapped, so it is shifted to stay
			// centred: with w = 100 and h = 40 the bitmap is 40 by 100, giving xx = x + 30 and yy
			// = y - 30.
			if (rt == 1 || rt == 3) {
				xx = x + (w - m.Width) / 2;
				yy = y + (h - m.Height) / 2;
			}
			// The width sent is the row length in bytes, not in dots.
			body.AppendText (StringTable.Text134 () + xx.ToString () + StringTable.Text122 () + yy.ToString () + StringTable.Text122 () + m.Stride.ToString () + StringTable.Text122 () + m.Height.ToString () + StringTable.Text135 ());
			// MonoBitmap stores 1 for black, so the complement is sent and black dots go out as 0
			// bits.
			body.AppendBytes (m.InvertedBits ());
			body.AppendText (StringTable.Text76 ());
		}

		/// <summary>
		/// Formats a size with the table's format string and invariant culture.
		/// </summary>
		private static string Mm (double v)
		{
			return v.ToString (StringTable.Text136 (), Inv);
		}
	}
}
