using System;
using ZXing.QrCode.Internal;

namespace Warehouse.Component.Barcodes
{
	public enum BarCodeType
	{
		QrCode
	}

	/// <summary>What a bar code is made of.</summary>
	public class BarCodeSettings
	{
		public BarCodeType Type { get; set; }

		public string Data { get; set; } = string.Empty;
	}

	/// <summary>Encodes a bar code as its modules, for the caller to draw.</summary>
	public class BarCodeGenerator
	{
		/// <summary>The QR code's quiet zone, in modules, on each side.</summary>
		public const int QrQuietZone = 4;

		private readonly BarCodeSettings settings;

		public BarCodeGenerator (BarCodeSettings settings)
		{
			this.settings = settings ?? throw new ArgumentNullException (nameof (settings));
		}

		/// <summary>The dark (true) and light modules, row by row, and the quiet zone to leave around them.</summary>
		public bool [,] MatrixModules (out int quietZone)
		{
			QRCode code = Encoder.encode (settings.Data ?? string.Empty, ErrorCorrectionLevel.M);
			ByteMatrix matrix = code.Matrix;
			bool [,] modules = new bool [matrix.Height, matrix.Width];
			for (int row = 0; row < matrix.Height; row++)
				for (int col = 0; col < matrix.Width; col++)
					modules [row, col] = matrix [col, row] == 1;
			quietZone = QrQuietZone;
			return modules;
		}
	}
}
