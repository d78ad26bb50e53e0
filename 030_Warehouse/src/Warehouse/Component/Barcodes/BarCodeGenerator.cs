using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using ZXing;
using ZXing.Common;
using ZXing.OneD;

namespace Warehouse.Component.Barcodes
{
	/// <summary>The barcode kinds the generator makes (on ZXing.Net).</summary>
	public enum BarCodeType
	{
		Code128,
		Code39,
		Code39Extended,
		Code93,
		Ean13,
		Ean8,
		Isbn,
		/// <summary>Code 128 that starts with FNC1 (GS1 application identifiers).</summary>
		Gs1_128,
		QRCode,
		Qrcode = QRCode,
		QrCode = QRCode,
		DataMatrix
	}

	/// <summary>What the sizes of <see cref="BarCodeSettings"/> count in.</summary>
	public enum BarCodeUnit
	{
		Pixel,
		Millimetre
	}

	/// <summary>Where an image of a barcode shows its text.</summary>
	public enum TextPosition
	{
		None
	}

	public class BarCodeSettings
	{
		public BarCodeType Type { get; set; }

		public string Data { get; set; }

		public BarCodeUnit Unit { get; set; }

		public Cairo.Color BarColor { get; set; } = new Cairo.Color (0, 0, 0);

		public Cairo.Color BackColor { get; set; } = new Cairo.Color (1, 1, 1);

		public TextPosition TextPosition { get; set; }

		/// <summary>The height of an image of a linear code, in <see cref="Unit"/>s (pixels for an image).</summary>
		public double RequestedTotalHeight { get; set; }
	}

	/// <summary>A drawn barcode: its size in pixels and the surface it is on.</summary>
	public class BarCodeImage
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public Cairo.ImageSurface Surface { get; set; }
	}

	/// <summary>Encodes a barcode's data into its modules (the bars of a linear code, the dots of a 2-D code).</summary>
	public class BarCodeGenerator
	{
		private const char Fnc1 = '\u00f1';
		private readonly BarCodeSettings settings;

		public BarCodeGenerator (BarCodeSettings settings)
		{
			this.settings = settings;
		}

		public static bool IsMatrix (BarCodeType type)
		{
			return type == BarCodeType.QRCode || type == BarCodeType.DataMatrix;
		}

		/// <summary>The text shown under a linear code: the data, with the check digit an EAN code adds.</summary>
		public static string HumanReadable (BarCodeType type, string data)
		{
			data = data ?? string.Empty;
			bool ean = type == BarCodeType.Ean13 || type == BarCodeType.Isbn || type == BarCodeType.Ean8;
			int length = type == BarCodeType.Ean8 ? 7 : 12;
			if (ean && data.Length == length && data.All (char.IsDigit))
				return data + CheckDigit (data);
			return data;
		}

		private static int CheckDigit (string digits)
		{
			int sum = 0;
			for (int i = 0; i < digits.Length; i++)
				sum += (digits [digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
			return (10 - sum % 10) % 10;
		}

		/// <summary>The data can be encoded; otherwise <paramref name="problem"/> says why.</summary>
		public bool Validate (out string problem)
		{
			problem = null;
			if (string.IsNullOrEmpty (settings.Data)) {
				problem = Translator.GetString ("The barcode has no data.");
				return false;
			}
			try {
				if (IsMatrix (settings.Type))
					MatrixModules (out _);
				else
					LinearModules (out _, out _);
				return true;
			} catch (Exception ex) when (ex is ArgumentException || ex is WriterException || ex is System.FormatException) {
				problem = ex.Message;
				return false;
			}
		}

		/// <summary>The modules of a linear code (true is a bar), the guard bars that reach lower (EAN; null for others) and the quiet zone each side, in modules.</summary>
		public bool [] LinearModules (out bool [] guard, out int quiet)
		{
			string data = settings.Data ?? string.Empty;
			bool [] modules;
			guard = null;
			quiet = 10;
			switch (settings.Type) {
			case BarCodeType.Code39:
			case BarCodeType.Code39Extended:
				modules = new Code39Writer ().encode (data);
				break;
			case BarCodeType.Code93:
				modules = new Code93Writer ().encode (data);
				break;
			case BarCodeType.Ean13:
			case BarCodeType.Isbn:
				modules = new EAN13Writer ().encode (data);
				guard = Guards (modules.Length, 45);
				quiet = 9;
				break;
			case BarCodeType.Ean8:
				modules = new EAN8Writer ().encode (data);
				guard = Guards (modules.Length, 31);
				quiet = 7;
				break;
			case BarCodeType.Gs1_128:
				modules = new Code128Writer ().encode (Fnc1 + data);
				break;
			case BarCodeType.Code128:
				modules = new Code128Writer ().encode (data);
				break;
			default:
				throw new ArgumentException (Translator.GetString ("This barcode is not a linear code."));
			}
			return modules;
		}

		/// <summary>The start, centre and end guards of an EAN code of the length.</summary>
		private static bool [] Guards (int length, int centre)
		{
			bool [] guard = new bool [length];
			foreach (int i in new [] { 0, 1, 2, centre, centre + 1, centre + 2, centre + 3, centre + 4, length - 3, length - 2, length - 1 })
				guard [i] = true;
			return guard;
		}

		/// <summary>The dots of a 2-D code, [row, column] (true is dark), and the quiet zone around it, in modules.</summary>
		public bool [,] MatrixModules (out int quiet)
		{
			BarcodeFormat format;
			if (settings.Type == BarCodeType.QRCode) {
				format = BarcodeFormat.QR_CODE;
				quiet = 4;
			} else if (settings.Type == BarCodeType.DataMatrix) {
				format = BarcodeFormat.DATA_MATRIX;
				quiet = 1;
			} else
				throw new ArgumentException (Translator.GetString ("This barcode is not a 2-D code."));
			var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 0 }, { EncodeHintType.CHARACTER_SET, "UTF-8" } };
			BitMatrix matrix = new MultiFormatWriter ().encode (settings.Data ?? string.Empty, format, 0, 0, hints);
			bool [,] dots = new bool [matrix.Height, matrix.Width];
			for (int row = 0; row < matrix.Height; row++)
				for (int col = 0; col < matrix.Width; col++)
					dots [row, col] = matrix [col, row];
			return dots;
		}

		/// <summary>
		/// Draws the code, quiet zone included, <paramref name="moduleSize"/> pixels a module (1 when null);
		/// a linear code is <see cref="BarCodeSettings.RequestedTotalHeight"/> pixels tall (50 when unset).
		/// </summary>
		public BarCodeImage GenerateImage (int? moduleSize)
		{
			int size = Math.Max (1, moduleSize ?? 1);
			bool [,] dots;
			int quiet;
			if (IsMatrix (settings.Type))
				dots = MatrixModules (out quiet);
			else {
				bool [] bars = LinearModules (out _, out quiet);
				dots = new bool [1, bars.Length];
				for (int i = 0; i < bars.Length; i++)
					dots [0, i] = bars [i];
			}
			int rows = dots.GetLength (0), cols = dots.GetLength (1);
			int width = (cols + quiet * 2) * size;
			int height = IsMatrix (settings.Type) ? (rows + quiet * 2) * size :
				(int) Math.Round (settings.RequestedTotalHeight > 0 ? settings.RequestedTotalHeight : 50);
			var surface = new Cairo.ImageSurface (Cairo.Format.ARGB32, width, height);
			using (var cr = new Cairo.Context (surface)) {
				cr.Color = settings.BackColor;
				cr.Paint ();
				cr.Color = settings.BarColor;
				for (int row = 0; row < rows; row++)
					for (int col = 0; col < cols; col++)
						if (dots [row, col])
							cr.Rectangle ((col + quiet) * size, rows == 1 ? 0 : (row + quiet) * size, size, rows == 1 ? height : size);
				cr.Fill ();
			}
			surface.Flush ();
			return new BarCodeImage { Width = width, Height = height, Surface = surface };
		}
	}
}
