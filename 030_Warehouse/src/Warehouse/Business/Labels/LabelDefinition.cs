using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Warehouse.Business.Labels
{
	/// <summary>A label's layout: its size in millimetres and its elements, kept as JSON (<see cref="Serialise"/>).</summary>
	public class LabelDefinition
	{
		public double Width { get; set; }

		public double Height { get; set; }

		/// <summary>The label's background colour (HTML form), none when empty.</summary>
		public string Background { get; set; }

		/// <summary>The colour (HTML form) of a frame drawn around the label, none when empty.</summary>
		public string Border { get; set; }

		public List<LabelElement> Elements { get; set; } = new List<LabelElement> ();

		/// <summary>The definition kept in the text, or null when the text holds none.</summary>
		public static LabelDefinition Parse (string text)
		{
			if (string.IsNullOrWhiteSpace (text))
				return null;
			try {
				return JsonConvert.DeserializeObject<LabelDefinition> (text);
			} catch (JsonException) {
				return null;
			}
		}

		public static string Serialise (LabelDefinition definition)
		{
			return JsonConvert.SerializeObject (definition);
		}
	}

	/// <summary>One element of a label; its place and size in millimetres, its type a name such as text, field, barcode, line or rectangle.</summary>
	public class LabelElement
	{
		public string Type { get; set; }

		public string Text { get; set; }

		public double X { get; set; }

		public double Y { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }

		/// <summary>Degrees, clockwise.</summary>
		public double Rotation { get; set; }

		/// <summary>Points.</summary>
		public double FontSize { get; set; } = 10;

		public string FontFamily { get; set; }

		public bool Bold { get; set; }

		public bool Italic { get; set; }

		public bool Underline { get; set; }

		public string Align { get; set; }

		public string VAlign { get; set; }

		public string Colour { get; set; }

		public double Multiplier { get; set; } = 1;

		public Symbology Symbology { get; set; }

		/// <summary>A barcode shows its data as text under the bars.</summary>
		public bool ShowText { get; set; }

		/// <summary>Where the picture comes from (see <see cref="LabelImageResolver"/>).</summary>
		public string Image { get; set; }

		public string Stroke { get; set; }

		/// <summary>Millimetres.</summary>
		public double StrokeWidth { get; set; }

		public string Fill { get; set; }

		/// <summary>The field of the row whose empty value leaves the element out; none when empty.</summary>
		public string HideIfEmpty { get; set; }

		public LabelElement Copy ()
		{
			return (LabelElement) MemberwiseClone ();
		}
	}

	/// <summary>Something of a label that was not printed as it stands: a code (an unknown element, an unsupported symbology...) and what it was about.</summary>
	public class LabelPrintWarning
	{
		public LabelPrintWarning (string code, string detail)
		{
			Code = code;
			Detail = detail;
		}

		public string Code { get; }

		public string Detail { get; }

		public override string ToString ()
		{
			return Code + ": " + Detail;
		}
	}

	/// <summary>The barcode kinds of a label element; the spellings the label files use for one kind are one value.</summary>
	public enum Symbology
	{
		Code128,
		Code39,
		Code39Extended,
		Code93,
		EAN13,
		Ean13 = EAN13,
		EAN8,
		Ean8 = EAN8,
		UPCA,
		Upc = UPCA,
		UPCE,
		Isbn,
		Gs1_128,
		Pdf417,
		Pdf417Micro,
		/// <summary>QR code (model 2, the common one).</summary>
		QR,
		Qr = QR,
		QrCode = QR,
		QrM2 = QR,
		QrM1,
		Matrix,
		DataMatrix = Matrix
	}

	/// <summary>The bytes of a label element's picture: a file path, or <c>embedded:/...</c> for a resource a part registers.</summary>
	public static class LabelImageResolver
	{
		public const string EmbeddedPrefix = "embedded:";

		/// <summary>The readers of embedded pictures (a part's symbol library registers one); each gives null for a name it lacks.</summary>
		public static readonly List<Func<string, byte []>> EmbeddedReaders = new List<Func<string, byte []>> ();

		public static byte [] Bytes (string image)
		{
			if (string.IsNullOrWhiteSpace (image))
				return null;
			if (image.StartsWith (EmbeddedPrefix, StringComparison.OrdinalIgnoreCase)) {
				string name = image.Substring (EmbeddedPrefix.Length);
				foreach (Func<string, byte []> reader in EmbeddedReaders) {
					byte [] data = reader (name);
					if (data != null)
						return data;
				}
				return null;
			}
			return File.Exists (image) ? File.ReadAllBytes (image) : null;
		}
	}
}
