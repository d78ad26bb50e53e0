using System.Globalization;
using System.Text;

namespace Warehouse.Component
{
	/// <summary>
	/// A run of text with its style, written as Pango markup where a string is wanted
	/// (<c>label.Markup = new PangoStyle { Bold = true, Text = ... }</c>).
	/// </summary>
	public class PangoStyle
	{
		/// <summary>Pango's relative sizes; Normal leaves the size as it is.</summary>
		public enum TextSize
		{
			Normal,
			M,
			L,
			XM,
			// The names the touch pages use: the Pango size words, Medium and Large the two above
			Tiny,
			VerySmall,
			Smaller,
			Small,
			Medium = M,
			Large = L,
			L1 = L,
			Big = XM,
			Huge = Small + 1,
			// The names the retail sale page uses
			Subtitle = M,
			SubHeading = L,
			X4 = Huge
		}

		public string Text { get; set; }

		public bool Bold { get; set; }

		public TextSize Size { get; set; }

		/// <summary>The foreground; null keeps the widget's colour.</summary>
		public Cairo.Color? Color { get; set; }

		public bool Italic { get; set; }

		public bool Underline { get; set; }

		public bool Strikethrough { get; set; }

		/// <summary>The foreground as a colour word or #RRGGBB; set, it wins over <see cref="Color"/>.</summary>
		public string ColorText { get; set; }

		public override string ToString ()
		{
			StringBuilder markup = new StringBuilder ("<span");
			if (Bold)
				markup.Append (" weight=\"bold\"");
			if (Size != TextSize.Normal)
				markup.Append (" size=\"").Append (SizeName (Size)).Append ('"');
			if (Italic)
				markup.Append (" style=\"italic\"");
			if (Underline)
				markup.Append (" underline=\"single\"");
			if (Strikethrough)
				markup.Append (" strikethrough=\"true\"");
			if (!string.IsNullOrEmpty (ColorText))
				markup.Append (" foreground=\"").Append (GLib.Markup.EscapeText (ColorText)).Append ('"');
			else if (Color is Cairo.Color c)
				markup.Append (" foreground=\"#").Append (Channel (c.R)).Append (Channel (c.G)).Append (Channel (c.B)).Append ('"');
			return markup.Append ('>').Append (GLib.Markup.EscapeText (Text ?? string.Empty)).Append ("</span>").ToString ();
		}

		public static implicit operator string (PangoStyle style)
		{
			return style?.ToString ();
		}

		static string SizeName (TextSize size)
		{
			switch (size) {
			case TextSize.M:
				return "medium";
			case TextSize.L:
				return "large";
			case TextSize.Tiny:
				return "xx-small";
			case TextSize.VerySmall:
				return "x-small";
			case TextSize.Smaller:
				return "smaller";
			case TextSize.Small:
				return "small";
			case TextSize.Huge:
				return "xx-large";
			default:
				return "x-large";
			}
		}

		static string Channel (double value)
		{
			return ((int) System.Math.Round (System.Math.Clamp (value, 0, 1) * 255)).ToString ("X2", CultureInfo.InvariantCulture);
		}
	}
}
