using System;
using System.IO;
using System.Text;
using Gdk;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Presentation;
using ZXing;
using ZXing.Common;

namespace App.Gym
{
	/// <summary>
	/// The pictures of the training screens: photos from their bytes, the pictogram of a machine
	/// type (an icon of <see cref="Icons"/>), QR codes of the machines' public pages, SVG drawings.
	/// </summary>
	public static class ExerciseImages
	{
		/// <summary>The picture scaled to fit a square of the size; null when there is none or it can't be read.</summary>
		public static Pixbuf PixbufFromBytes (byte [] bytes, int size)
		{
			if (bytes == null || bytes.Length == 0)
				return null;
			try {
				using Pixbuf full = new Pixbuf (bytes);
				double scale = Math.Min ((double) size / full.Width, (double) size / full.Height);
				return full.ScaleSimple (Math.Max (1, (int) (full.Width * scale)), Math.Max (1, (int) (full.Height * scale)), InterpType.Bilinear);
			} catch (Exception ex) {
				ErrorHandling.LogException (ex, ErrorSeverity.Warning);
				return null;
			}
		}

		public static Texture TextureFromBytes (byte [] bytes, int size)
		{
			using Pixbuf pixbuf = PixbufFromBytes (bytes, size);
			return pixbuf == null ? null : new Texture (pixbuf);
		}

		public static Texture TextureFromSvg (string svg, int width, int height)
		{
			try {
				using Pixbuf pixbuf = new Pixbuf (Encoding.UTF8.GetBytes (svg), width, height);
				return new Texture (pixbuf);
			} catch (Exception ex) {
				ErrorHandling.LogException (ex, ErrorSeverity.Warning);
				return null;
			}
		}

		/// <summary>A square picture of the size; blank for no texture.</summary>
		public static Widget CreatePictureWidget (Texture texture, int size)
		{
			Gtk.Image image = new Gtk.Image { PixelSize = size, Halign = Align.Center, Valign = Align.Center };
			if (texture != null)
				image.Paintable = texture;
			return image;
		}

		/// <summary>The icon of a machine type: cardio machines run, the others lift.</summary>
		private static string PictogramKey (string typeKey)
		{
			return GymEquipment.TypeOf (typeKey)?.Category == "Cardio" ? Icons.Run : Icons.Barbell;
		}

		public static Texture GetPictogramTexture (string typeKey, int size)
		{
			return Icons.LoadTexture (PictogramKey (typeKey), Styles.Ink, size);
		}

		/// <summary>The exercise's stock picture: the pictogram of its machine type.</summary>
		public static Texture GetExerciseTexture (GymExerciseItem item, int size)
		{
			return GetPictogramTexture (item?.EquipmentTypeKey, size);
		}

		/// <summary>
		/// The exercise's picture for print: its photo, else the photo of a machine of its type, else
		/// its pictogram.
		/// </summary>
		public static Pixbuf LoadExercisePixbuf (GymExerciseItem item, Func<long, byte []> exercisePhoto, Func<string, byte []> machinePhoto, int size)
		{
			if (item == null)
				return null;
			return (item.HasPhoto ? PixbufFromBytes (exercisePhoto (item.Id), size) : null)
				?? PixbufFromBytes (machinePhoto (item.EquipmentTypeKey), size)
				?? new Pixbuf (Encoding.UTF8.GetBytes (Icons.BuildSvgUri (PictogramKey (item.EquipmentTypeKey), Styles.Ink)), size, size);
		}

		/// <summary>The bytes of a picture the user picks from a file; null when none is picked.</summary>
		public static byte [] PickPhotoBytes ()
		{
			if (!PresentationDomain.OSIntegration.ChooseFileForOpen (Translator.GetString ("Choose a photo"), null, out string file) || !File.Exists (file))
				return null;
			return File.ReadAllBytes (file);
		}

		/// <summary>The QR code's modules, one a cell, with a quiet zone of two.</summary>
		private static BitMatrix Qr (string text)
		{
			return new MultiFormatWriter ().encode (text, BarcodeFormat.QR_CODE, 0, 0, new System.Collections.Generic.Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = 2 });
		}

		/// <summary>The QR code of the text as a square of the size; null for no text.</summary>
		public static Texture GetQrTexture (string text, int size)
		{
			if (string.IsNullOrEmpty (text))
				return null;
			BitMatrix matrix = Qr (text);
			StringBuilder svg = new StringBuilder ();
			svg.Append ($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{size}\" height=\"{size}\" viewBox=\"0 0 {matrix.Width} {matrix.Height}\" shape-rendering=\"crispEdges\"><rect width=\"100%\" height=\"100%\" fill=\"#fff\"/><path fill=\"#000\" d=\"");
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					if (matrix [x, y])
						svg.Append ($"M{x} {y}h1v1h-1z");
			svg.Append ("\"/></svg>");
			return TextureFromSvg (svg.ToString (), size, size);
		}

		/// <summary>Draws the QR code of the text as a square of the size at x, y; nothing for no text.</summary>
		public static void DrawQr (Cairo.Context cr, string text, double x, double y, double size)
		{
			if (string.IsNullOrEmpty (text))
				return;
			BitMatrix matrix = Qr (text);
			double cell = size / matrix.Width;
			cr.SetSourceRGB (0, 0, 0);
			for (int row = 0; row < matrix.Height; row++)
				for (int col = 0; col < matrix.Width; col++)
					if (matrix [col, row])
						cr.Rectangle (x + col * cell, y + row * cell, cell, cell);
			cr.Fill ();
		}

		/// <summary>Writes the QR code of the text as a PNG file of the size.</summary>
		public static void SaveQrPng (string text, int size, string file)
		{
			if (string.IsNullOrEmpty (text))
				throw new ArgumentException (Translator.GetString ("There is no link to encode."));
			BitMatrix matrix = Qr (text);
			int cell = Math.Max (1, size / matrix.Width);
			using Cairo.ImageSurface surface = new Cairo.ImageSurface (Cairo.Format.Argb32, matrix.Width * cell, matrix.Height * cell);
			using (Cairo.Context cr = new Cairo.Context (surface)) {
				cr.SetSourceRGB (1, 1, 1);
				cr.Paint ();
				cr.SetSourceRGB (0, 0, 0);
				for (int y = 0; y < matrix.Height; y++)
					for (int x = 0; x < matrix.Width; x++)
						if (matrix [x, y])
							cr.Rectangle (x * cell, y * cell, cell, cell);
				cr.Fill ();
			}
			surface.WriteToPng (file);
		}
	}
}
