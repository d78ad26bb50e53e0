/*
 * Builds a ZPL job as one string and encodes it with the given encoding at the end, returning the
 * bytes with any warnings. Render writes an opening, the label width and length in dots and a
 * fixed setup, then passes each non-null element to Element, which picks a native command or falls
 * back to a raster graphic. EmitSymbol handles barcodes, and EmitImage turns images and non-round
 * ellipses into hex bitmap data through MonoBitmap. Escape keeps element text from being read as
 * commands, and Rs maps the quarter-turn index to the rotation letter used by text and barcodes.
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
	/// Builds a ZPL print job for a label definition.
	/// </summary>
	public sealed class ZplLabelBuilder : ILabelRenderer
	{
		/// <summary>
		/// Invariant culture for the print count text.
		/// </summary>
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="def">Label definition.</param>
		/// <param name="copies">Copies.</param>
		/// <param name="multiply">Multiply.</param>
		/// <param name="dpi">Dpi.</param>
		/// <param name="enc">Enc.</param>
		/// <returns>Output data and warnings.</returns>
		public (byte[] data, IList<LabelPrintWarning> warnings) Render( LabelDefinition def, int copies, int multiply, int dpi, Encoding enc)
		{
			List<LabelPrintWarning> warnings = new List<LabelPrintWarning> ();
			// The whole job is built as text, so bitmap data has to travel as hex rather than raw
			// bytes.
			StringBuilder p = new StringBuilder ();
			p.Append (StringTable.Text137 ());
			// Label width and length are converted to dots at the given resolution.
			p.Append (StringTable.Text138 ()).Append (LabelMath.ToDots (def.Width, dpi)).Append (StringTable.Text76 ());
			p.Append (StringTable.Text139 ()).Append (LabelMath.ToDots (def.Height, dpi)).Append (StringTable.Text76 ());
			p.Append (StringTable.Text140 ());
			// A null element list leaves only the header, setup and print count; null entries are
			// skipped.
			if (def.Elements != null) {
				foreach (LabelElement e in def.Elements) {
					if (e != null)
						Element (p, e, dpi, warnings);
				}
			}
			// A multiply of zero or less is sent as 1.
			p.Append (StringTable.Text141 ()).Append ((multiply <= 0 ? 1 : multiply).ToString (Inv)).Append (StringTable.Text76 ());
			p.Append (StringTable.Text142 ());
			// Characters that enc cannot represent are handled by that encoding's own fallback.
			return (enc.GetBytes (p.ToString ()), warnings);
		}

		private static void Element (StringBuilder p, LabelElement el, int dpi, IList<LabelPrintWarning> warnings)
		{
			int x = LabelMath.ToDots (el.X, dpi);
			int y = LabelMath.ToDots (el.Y, dpi);
			int w = LabelMath.ToDots (el.Width, dpi);
			int h = LabelMath.ToDots (el.Height, dpi);
			// One rotation letter serves text, barcodes and images' neighbours alike, derived from
			// the 0 to 3 quarter-turn index.
			char rs = Rs (LabelMath.NormalizeRotation (el.Rotation));
			string t = (el.Type ?? string.Empty).ToLowerInvariant ();
			if (t == StringTable.Text80 () || t == StringTable.Text83 () || t == StringTable.Text84 ()) {
				string s = Escape (el.Text);
				// Escape keeps the text's length, so only null or empty text is skipped; text of
				// only control characters prints as spaces.
				if (s.Length == 0)
					return;
				// Font size in points converted to dots.
				int fh = LabelMath.ToDots (el.FontSize / 72.0 * 25.4, dpi);
				// Font heights below 10 dots are raised to 10.
				if (fh < 10)
					fh = 10;
				// The same value is used as both font height and width.
				p.Append (StringTable.Text143 ()).Append (x).Append (',').Append (y).Append (StringTable.Text144 ()).Append (rs).Append (',').Append (fh).Append (',').Append (fh).Append (StringTable.Text145 ()).Append (s).Append (StringTable.Text146 ());
			} else if (t == StringTable.Text74 ()) {
				EmitSymbol (p, el, x, y, h, rs, warnings);
			} else if (t == StringTable.Text81 ()) {
				// Thickness is the larger of height and stroke in dots, at least 1; a box that
				// tall with a border that thick prints as a solid bar.
				int thick = Math.Max (Math.Max (h, LabelMath.ToDots (el.StrokeWidth, dpi)), 1);
				p.Append (StringTable.Text143 ())
				.Append (x).Append (',').Append (y)
				.Append (StringTable.Text147 ())
				.Append (Math.Max (w, 1)).Append (',')
				.Append (thick).Append (',')
				.Append (thick)
				.Append (StringTable.Text146 ());
			} else if (t == StringTable.Text82 ()) {
				// A stroke of zero or less falls back to 0.3 in the element's length unit, and at
				// least one dot.
				int sr = Math.Max (LabelMath.ToDots (el.StrokeWidth > 0 ? el.StrokeWidth : 0.3, dpi), 1);
				// For w = 80 and h = 30 the border becomes 30, which covers the whole box.
				if (!string.IsNullOrEmpty (el.Fill)) {
					// A border as thick as the small side fills the box.
					sr = Math.Min (w, h);
				}
				p.Append (StringTable.Text143 ()).Append (x).Append (',').Append (y).Append (StringTable.Text147 ())
				.Append (w).Append (',').Append (h).Append (',').Append (sr).Append (StringTable.Text146 ());
			} else if (t == StringTable.Text72 ()) {
				EmitImage (p, el, x, y, w, h, dpi, warnings);
			} else if (t == StringTable.Text73 ()) {
				// A near-round ellipse is a native circle; any other is sent as an image.
				if (Math.Abs (w - h) <= 2) {
					int st = Math.Max (LabelMath.ToDots (el.StrokeWidth > 0 ? el.StrokeWidth : 0.3, dpi), 1);
					// The circle takes w as its diameter and st as its border: w = 50, h = 52
					// prints a circle of 50, while h = 60 goes to EmitImage.
					p.Append (StringTable.Text143 ()).Append (x).Append (',').Append (y).Append (StringTable.Text148 ()).Append (w).Append (',').Append (st).Append (StringTable.Text149 ());
					return;
				}
				EmitImage (p, el, x, y, w, h, dpi, warnings);
			} else {
				// Unknown types add a warning naming the type, or a fallback text when it is null.
				warnings.Add (new LabelPrintWarning (StringTable.Text95 (), el.Type ?? StringTable.Text96 ()));
			}
		}

		// Barcode at the field origin; linear codes take a height and a human-readable flag.
		private static void EmitSymbol (StringBuilder p, LabelElement el, int x, int y, int h, char rs,
			IList<LabelPrintWarning> warnings)
		{
			// Escape returns empty only for null or empty text, which emits nothing and adds no
			// warning.
			string data = Escape (el.Text);
			if (data.Length == 0)
				return;
			// Flag for printing human-readable text with linear codes.
			char bc = el.ShowText ? 'Y' : 'N';
			// The field origin is written once, before the symbology-specific part.
			p.Append (StringTable.Text143 ()).Append (x).Append (',').Append (y);
			switch (el.Symbology) {
			case Symbology.QR:
				// QR carries its data inside its own field and returns without the shared data
				// field.
				p.Append (StringTable.Text150 ()).Append (rs).Append (StringTable.Text151 ()).Append (data).Append (StringTable.Text146 ());
				return;
			case Symbology.Matrix:
				// Module size is a tenth of the height, at least 2: h = 35 gives 3, and h = 15
				// gives 1, raised to 2.
				p.Append (StringTable.Text152 ()).Append (rs).Append (',').Append (Math.Max (h / 10, 2)).Append (StringTable.Text153 ()).Append (data).Append (StringTable.Text146 ());
				return;
			case Symbology.Code128:
				// Linear and stacked codes break out of the switch so the shared data field below
				// closes their field.
				p.Append (StringTable.Text154 ()).Append (rs).Append (',').Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text155 ());
				break;
			case Symbology.Code39:
				p.Append (StringTable.Text156 ()).Append (rs).Append (StringTable.Text157 ()).Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text158 ());
				break;
			case Symbology.Code93:
				p.Append (StringTable.Text159 ()).Append (rs).Append (',').Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text158 ());
				break;
			case Symbology.Pdf417:
				p.Append (StringTable.Text160 ()).Append (rs).Append (',').Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text158 ());
				break;
			case Symbology.Pdf417Micro:
				p.Append (StringTable.Text161 ()).Append (rs).Append (',').Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text162 ());
				break;
			case Symbology.Ean13:
				p.Append (StringTable.Text163 ()).Append (rs).Append (',').Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text162 ());
				break;
			case Symbology.Upc:
				p.Append (StringTable.Text164 ()).Append (rs).Append (',').Append (BarHeight (h)).Append (',').Append (bc).Append (StringTable.Text155 ());
				break;
			default:
				// Symbologies with no mapping add a warning and end here.
				warnings.Add (new LabelPrintWarning (StringTable.Text104 (), el.Symbology.ToString ()));
				return;
			}
			// Data field for every code that broke out of the switch.
			p.Append (StringTable.Text145 ()).Append (data).Append (StringTable.Text146 ());
		}

		// Images and irregular ellipses are sent as hex-encoded monochrome graphics.
		private static void EmitImage (StringBuilder p, LabelElement el, int x, int y, int w, int h, int dpi, IList<LabelPrintWarning> warnings)
		{
			// includeBarcodes is false, so only images and ellipses can come back; null means the
			// element could not be drawn.
			MonoBitmap bm = MonoBitmap.FromElement (el, dpi, false);
			if (bm == null) {
				warnings.Add (new LabelPrintWarning (StringTable.Text95 (), (el.Type ?? StringTable.Text96 ()) + StringTable.Text110 ()));
				return;
			}
			int bx = x;
			int by = y;
			int rp = LabelMath.NormalizeRotation (el.Rotation);
			// At 90 and 270 degrees the bitmap's sides are swapped, so it is shifted to stay
			// centred: w = 100 and h = 40 give a 40 by 100 bitmap at x + 30, y - 30.
			if (rp == 1 || rp == 3) {
				bx = x + (w - bm.Width) / 2;
				by = y + (h - bm.Height) / 2;
			}
			// Byte count of the raster: a 20 by 10 bitmap has stride 3, so 30 bytes, sent as 60
			// hex digits.
			int total = bm.Stride * bm.Height;
			// The byte total is written twice, then the bytes per row; the bits are not inverted
			// here, so 1 stays black.
			p.Append (StringTable.Text143 ()).Append (bx).Append (',').Append (by).Append (StringTable.Text165 ()).Append (total).Append (',').Append (total).Append (',').Append (bm.Stride).Append (',').Append (bm.ToHex ()).Append (StringTable.Text146 ());
		}

		private static int BarHeight (int h)
		{
			// Bar heights are at least 10 dots.
			return Math.Max (h, 10);
		}

		// Rotation code for 0, 90, 180 and 270 degrees.
		private static char Rs (int rotation)
		{
			// Any index other than 1 to 3 yields N.
			switch (rotation) {
			case 1:
				return 'R';
			case 2:
				return 'I';
			case 3:
				return 'B';
			default:
				return 'N';
			}
		}

		// Replaces command prefixes and control characters with spaces.
		private static string Escape (string text)
		{
			// Null or empty input gives an empty string.
			if (string.IsNullOrEmpty (text))
				return string.Empty;
			StringBuilder sb = new StringBuilder (text.Length);
			// Each replaced character keeps its place, so the output has the input's length;
			// characters below space, such as tabs and newlines, also become spaces.
			foreach (char c in text) {
				if (c == '^' || c == '~')
					sb.Append (' ');
				else
					sb.Append (c >= ' ' ? c : ' ');
			}
			return sb.ToString ();
		}
	}
}
