using System;
using Cairo;
using Gdk;
using App.Strings;
using Warehouse.Business.Labels;
using Warehouse.Component;
using Warehouse.Component.Barcodes;

namespace App.Labels
{
	/// <summary>
	/// One printable object rasterised to a 1-bit-per-pixel bitmap, MSB first, 1 = black.
	/// Used for images, ellipses and 2-D barcodes that the label languages send as raster graphics.
	/// </summary>
	sealed class MonoBitmap
	{
		/// <summary>
		/// Width in dots.
		/// </summary>
		public int Width {
			get;
		}

		/// <summary>
		/// Height in dots.
		/// </summary>
		public int Height {
			get;
		}

		/// <summary>
		/// Bytes per row.
		/// </summary>
		public int Stride {
			get;
		}

		/// <summary>
		/// Raw bitmap rows.
		/// </summary>
		public byte[] Bits {
			get;
		}

		///<summary>
		/// Initializes a new instance of the <see cref="MonoBitmap"/> class.
		/// </summary>
		/// <param name="width">Width in dots.</param>
		/// <param name="height">Height in dots.</param>
		public MonoBitmap(int width, int height)
		{
			// Sizes are clamped to at least one dot so the buffer is never empty.
			Width = Math.Max(1, width);
			Height = Math.Max(1, height);
			// Rows are padded to whole bytes: a width of 10 dots gives a stride of 2.
			Stride = (Width + 7) / 8;
			Bits = new byte[Stride * Height];
		}

		/// <summary>
		/// Takes the arrays as given, with no clamping or size check.
		/// </summary>
		private MonoBitmap(int width, int height, int stride, byte[] bits)
		{
			Width = width;
			Height = height;
			Stride = stride;
			Bits = bits;
		}

		// --- bit access ---

		/// <summary>
		/// Determines whether the pixel at the specified position is black.
		/// </summary>
		/// <returns><c>true</c> if the pixel is set; otherwise, <c>false</c>.</returns>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public bool GetPixel(int x, int y)
		{
			// Reads outside the bitmap report white instead of throwing.
			if (x < 0 || y < 0 || x >= Width || y >= Height)
				return false;
			return (Bits[y * Stride + (x >> 3)] & (0x80 >> (x & 7))) != 0;
		}
	
		/// <summary>
		/// Sets the pixel.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public void SetPixel(int x, int y)
		{
			// Writes outside the bitmap are ignored, so callers can draw past the edges.
			if (x < 0 || y < 0 || x >= Width || y >= Height)
				return;
			Bits[y * Stride + (x >> 3)] |= (byte)(0x80 >> (x & 7));
		}

		/// <summary>
		/// Returns the bitmap rotated clockwise.
		/// </summary>
		/// <param name="quarterTurns">Number of quarter turns.</param>
		/// <returns>The rotated bitmap, or this instance for no turn.</returns>
		public MonoBitmap Rotated(int quarterTurns)
		{
			// Any integer is reduced to 0 to 3, so -1 becomes 3.
			quarterTurns = ((quarterTurns % 4) + 4) % 4;
			if (quarterTurns == 0)
				return this;
			// A quarter or three-quarter turn swaps width and height; a half turn keeps them.
			int nw = quarterTurns == 2 ? Width : Height;
			int nh = quarterTurns == 2 ? Height : Width;
			MonoBitmap dst = new MonoBitmap(nw, nh);
			for (int y = 0; y < Height; y++) {
				for (int x = 0; x < Width; x++) {
					if (!GetPixel(x, y))
						continue;
					switch (quarterTurns) {
					case 1: // 90 CW
						// A clockwise quarter turn maps (x, y) to (Height - 1 - y, x).
						dst.SetPixel(Height - 1 - y, x);
						break;
					case 2: // 180
						dst.SetPixel(Width - 1 - x, Height - 1 - y);
						break;
					default: // 270 CW
						dst.SetPixel(y, Width - 1 - x);
						break;
					}
				}
			}
			return dst;
		}

		/// <summary>
		/// Copy of the raster.
		/// </summary>
		/// <returns>The copied bytes.</returns>
		public byte[] CloneBits()
		{
			return (byte[])Bits.Clone();
		}

		/// <summary>
		/// Complemented raster.
		/// </summary>
		/// <returns>The inverted bytes.</returns>
		public byte[] InvertedBits()
		{
			// Padding bits past the width are inverted as well and become 1.
			byte[] img = new byte[Bits.Length];
			for (int i = 0; i < Bits.Length; i++)
				img [i] = (byte)~Bits [i];
			return img;
		}

		/// <summary>
		/// Raster as hexadecimal text.
		/// </summary>
		/// <returns>Two hex digits per byte.</returns>
		public string ToHex()
		{
			char[] hexadecimal = new char[Bits.Length * 2];
			for (int i = 0; i < Bits.Length; i++) {
				// Each byte becomes two characters, high nibble first.
				hexadecimal [i * 2] = StringTable.Text71 () [Bits [i] >> 4];
				hexadecimal [i * 2 + 1] = StringTable.Text71 () [Bits [i] & 0xF];
			}
			return new string (hexadecimal);
		}

		/// <summary>
		/// Thresholds a drawn surface into a bitmap.
		/// </summary>
		/// <param name="surface">ImageSurface.</param>
		/// <param name="width">Width in dots.</param>
		/// <param name="height">Height in dots.</param>
		/// <returns>The bitmap.</returns>
		private static MonoBitmap PixbufToBitmap(ImageSurface surface, int width, int height)
		{
			// Flush makes pending drawing visible in the surface data before it is read.
			surface.Flush();
			byte[] data = surface.Data;
			int stride = surface.Stride;
			MonoBitmap bm = new MonoBitmap(width, height);
			for (int y = 0; y < height; y++) {
				// Rows are addressed with the surface stride, which can be wider than four bytes
				// per pixel.
				int row = y * stride;
				for (int x = 0; x < width; x++) {
					int offset = row + x * 4;
					// Cairo ARGB32 is stored as BGRA; mostly transparent pixels count as white.
					byte blue = data [offset];
					byte greed = data [offset + 1];
					byte red = data [offset + 2];
					byte alpha = data [offset + 3];
					// Pixels with alpha below 128 count as white whatever their colour; others use
					// Rec. 601 luminance, and only luminance below 128 turns black.
					double luminance = alpha >= 128
						? 0.299 * red + 0.587 * greed + 0.114 * blue
						: 255;
					if (luminance < 128 )
						bm.SetPixel(x, y);
				}
			}
			return bm;
		}
		
		/// <summary>
		/// Rasterises a label element.
		/// </summary>
		/// <param name="el">LabelElement.</param>
		/// <param name="dpi">DPI.</param>
		/// <param name="includeBarcodes">Whether 2-D barcodes are rasterised.</param>
		/// <returns>The rotated bitmap, or null when the element can't be drawn.</returns>
		public static MonoBitmap FromElement(LabelElement el, int dpi, bool includeBarcodes)
		{
			// Element sizes are at least one dot so the drawing surface can always be created.
			int width = Math.Max(1, LabelMath.ToDots(el.Width, dpi));
			int height = Math.Max(1, LabelMath.ToDots(el.Height, dpi));
			string type = (el.Type ?? string.Empty).ToLowerInvariant ();
			MonoBitmap bm = null;
			if (type == StringTable.Text72 ()) {
				bm = Image(el, width, height);
			} else if (type == StringTable.Text73 ()) {
				bm = Ellipse(el, width, height, dpi);
			} else if (type == StringTable.Text74 ()) {
				// Only 2-D codes are rasterised.
				if (includeBarcodes) {
					if (el.Symbology == Symbology.QR || el.Symbology == Symbology.Matrix) {
						bm = Symbol(el, width, height);
					}
				}
			}
			if (bm == null)
				return null;
			// The bitmap is drawn unrotated at the box size and rotated last, so for 90 and 270
			// degrees its sides are swapped relative to the box.
			return bm.Rotated(LabelMath.NormalizeRotation(el.Rotation));
		}

		// Native image: renders the already resolved Pixbuf into a mono bitmap.
		private static MonoBitmap Image(LabelElement el, int width, int height)
		{
			byte[] data = LabelImageResolver.Bytes(el.Image);
			if (data == null || data.Length == 0)
				return null;
			Pixbuf src = null;
			Pixbuf scaled = null;
			try {
				src = new Pixbuf(data);
				// If scaling returns null the unscaled image is used; the finally block must then
				// not dispose it twice.
				scaled = src.ScaleSimple(width, height, InterpType.Bilinear) ?? src;
				return WithSurface(width, height, cr => {
										Gdk.CairoHelper.SetSourcePixbuf(cr, scaled, 0, 0);
										cr.Paint();
					});
			} catch {
				// Corrupted image: ignore.
				return null;
			} finally {
				// The scaled copy is disposed only when it is a separate object from the source.
				if (scaled != null && !ReferenceEquals(scaled, src))
					scaled.Dispose();
				src?.Dispose();
			}
		}

		// Ellipse drawn with its stroke inside the box; filled when a fill is set.
		private static MonoBitmap Ellipse(LabelElement el, int width, int height, int dpi)
		{
			// Without a stroke width the outline defaults to 0.3 mm, and never less than one dot.
			int stroke = Math.Max(LabelMath.ToDots(el.StrokeWidth > 0 ? el.StrokeWidth : 0.3, dpi), 1);
			bool fill = !string.IsNullOrEmpty(el.Fill);
			bool line = el.StrokeWidth > 0 && !string.IsNullOrEmpty(el.Stroke);
			// An ellipse with neither fill nor visible stroke still gets an outline so it is not
			// invisible.
			if (!fill && !line)  line = true;
			return WithSurface(width, height, cr => {
				double cx = width / 2.0;
				double cy = height / 2.0;
				// Radii are reduced by half the stroke so the outline stays inside the box; a 0.5
				// minimum keeps the scale non-zero.
				double rx = Math.Max(width / 2.0 - stroke / 2.0, 0.5);
				double ry = Math.Max(height / 2.0 - stroke / 2.0, 0.5);
				cr.Save();
				cr.Translate(cx, cy);
				cr.Scale(rx, ry);
				cr.Arc(0, 0, 1, 0, 2 * Math.PI);
				// The transform is restored before stroking so the line width is not scaled
				// unevenly by the radii.
				cr.Restore();
				cr.Color = new Cairo.Color(0, 0, 0);
				if (fill)
					cr.FillPreserve();
				cr.LineWidth = stroke;
				if (line || !fill)
					cr.Stroke();
				else
					cr.NewPath();
			});
		}

		// 2-D barcode drawn by the barcode generator.
		private static MonoBitmap Symbol(LabelElement el, int width, int height)
		{
			BarCodeType? bc;
			if (el.Symbology == Symbology.QR)
				bc = BarCodeType.QRCode;
			else if (el.Symbology == Symbology.Matrix)
				bc = BarCodeType.DataMatrix;
			else
				bc = null;
			if (bc == null)
				return null;
			BarCodeGenerator gen = new BarCodeGenerator(new BarCodeSettings {
				Type = bc.Value,
					Data = el.Text ?? string.Empty,
					Unit = BarCodeUnit.Pixel,
					BarColor = new Cairo.Color(0, 0, 0),
					BackColor = new Cairo.Color(1, 1, 1),
					TextPosition = TextPosition.None,
					RequestedTotalHeight = Math.Max(height, 10),
					});
			// Data the generator rejects yields null instead of throwing.
			if (!gen.Validate (out _))
				return null;
			BarCodeImage captured = null;
			try {
				captured = gen.GenerateImage(null);
				return WithSurface(width, height, cr => {
													// The code is stretched to fill the box on each axis
													// with nearest-neighbour scaling to keep module
													// edges sharp.
													double zoomX = (double)width / Math.Max(captured.Width, 1);
													double zoomY = (double)height / Math.Max(captured.Height, 1);
													using (Cairo.Surface scaled = captured.Surface.ScaleSmooth (captured.Width, captured.Height, zoomX, zoomY, InterpType.Nearest)) {
														cr.SetSourceSurface(scaled, 0, 0);
														cr.Paint();
													}
					});
			} catch {
				return null;
			} finally {
				// The generated surface is released whether or not rasterising succeeded.
				captured?.Surface?.Dispose();
			}
		}

		// Backbone: rasterizes to a 1-bit bitmap. 'draw' paints onto a white background.
		private static MonoBitmap WithSurface(int width, int height, Action<Cairo.Context> draw)
		{
			using (ImageSurface src = new ImageSurface(Cairo.Format.ARGB32, width, height)) {
				using (Cairo.Context cr = new Cairo.Context(src)) {
					// The white background is painted first so undrawn areas threshold to white.
					cr.Color = new Cairo.Color(1, 1, 1);
					cr.Paint();
					draw(cr);
					src.Flush();
					return PixbufToBitmap(src, width, height);
				}
			}
		}
	}
}
