using System.Linq;
using System.Text;

namespace Warehouse.Data
{
	/// <summary>The text helpers the fiscal printers format their lines with.</summary>
	public static partial class Str
	{
		/// <summary>The text cut to at most maxLength characters; the spaces around it go when trimSpaces.</summary>
		public static string Trim (string text, int maxLength, bool trimSpaces)
		{
			text ??= string.Empty;
			if (trimSpaces)
				text = text.Trim ();
			return text.Length > maxLength ? text.Substring (0, maxLength) : text;
		}

		/// <summary>The text centred on a line of the width (cut to it when longer).</summary>
		public static string AlignCenter (string text, int width)
		{
			text = (text ?? string.Empty).Trim ();
			if (text.Length >= width)
				return text.Substring (0, width);
			return text.PadLeft ((width + text.Length) / 2).PadRight (width);
		}

		/// <summary>The text without control characters (tabs, line breaks, ...), which would break a device's frame.</summary>
		public static string FilterControlCharacters (string text)
		{
			return new string ((text ?? string.Empty).Where (c => !char.IsControl (c)).ToArray ());
		}

		/// <summary>The text padded on the left with the character, or cut to its last <paramref name="length"/> characters.</summary>
		public static string PadOrTrimLeft (string text, int length, char pad)
		{
			text ??= string.Empty;
			return text.Length > length ? text.Substring (text.Length - length) : text.PadLeft (length, pad);
		}

		/// <summary>The text broken into lines of at most the width, at spaces where it can.</summary>
		public static string Wrap (string text, int width)
		{
			StringBuilder result = new StringBuilder ();
			string line = string.Empty;
			foreach (string word in (text ?? string.Empty).Split (' ')) {
				string w = word;
				while (w.Length > width) {
					if (line.Length > 0) {
						result.Append (line).Append ('\n');
						line = string.Empty;
					}
					result.Append (w, 0, width).Append ('\n');
					w = w.Substring (width);
				}
				if (line.Length > 0 && line.Length + 1 + w.Length > width) {
					result.Append (line).Append ('\n');
					line = w;
				} else
					line = line.Length > 0 ? line + " " + w : w;
			}
			return result.Append (line).ToString ();
		}
	}
}
