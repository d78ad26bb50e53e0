using System;
using System.Globalization;
using Cairo;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// The colours of the AxisWeb theme: page, cards and fields, the ticket ladder (ticket body,
	/// header band, keys and fields on it), the top bar (chrome), tiles, item cards and the action
	/// colours. <see cref="Light"/> is the classic palette, <see cref="Dark"/> the default one.
	/// </summary>
	public sealed class AxisWebPalette
	{
		// The light palette's colours as CSS text, for style sheets that swap their own colours
		// for the palette's.
		public const string Red = "#D13438";
		public const string Black = "#23272B";
		public const string Gray = "#6E747A";
		public const string GrayDark = "#4A4F55";
		public const string GrayLight = "#EEE9E1";
		public const string GrayBorder = "#E3DDD3";
		public const string Background = "#F4F1EC";
		public const string White = "#FFFFFF";
		public const string Success = "#0F9A82";

		public static readonly AxisWebPalette Light = new AxisWebPalette {
			IsDark = false,
			AppBg = C (Background), Card = C (White), RailBorder = C (GrayBorder), Field = C ("#FAF8F4"), Key = C (GrayLight),
			Ink = C (Black), InkMuted = C (Gray), Danger = C (Red),
			Pay = C (Success), Send = C ("#2A72D4"), Refund = C ("#D27A22"), Accent = C ("#F07DB8"), AccentHover = C ("#F497C6"),
			Chrome = C ("#E9E3D9"), ChromeButton = C ("#DCD4C7"), SearchBg = C (White), SearchInk = C (Black),
			Ticket = C ("#EFE8DC"), TicketBand = C ("#E4DACA"), TicketKey = C ("#D8CCB9"), TicketField = C ("#FBF8F2"),
			TicketInk = C ("#2B2620"), TicketVat = C ("#A0661A"),
			Tile = C (GrayLight), TileOn = C (Success), TileInk = C (Black), TileOnInk = C (White), TileGlyph = C ("#E0D9CD"), TileOnGlyph = C ("#0B7A67"),
			ItemCard = C (White), ItemCardBorder = C (GrayBorder), ItemCardHover = C ("#F7F3EC"), ItemInk = C (Black), ItemCode = C (Gray)
		};

		public static readonly AxisWebPalette Dark = new AxisWebPalette {
			IsDark = true,
			AppBg = C ("#1E2124"), Card = C ("#2A2E33"), RailBorder = C ("#3A3F45"), Field = C ("#23272B"), Key = C ("#353A40"),
			Ink = C ("#ECEFF1"), InkMuted = C ("#9AA3AB"), Danger = C ("#E5484D"),
			Pay = C ("#14A38B"), Send = C ("#2F7DE1"), Refund = C ("#D9822B"), Accent = C ("#C2187A"), AccentHover = C ("#D63A90"),
			Chrome = C ("#16181B"), ChromeButton = C ("#2C3136"), SearchBg = C ("#2C3136"), SearchInk = C ("#ECEFF1"),
			Ticket = C ("#25292E"), TicketBand = C ("#1B1E22"), TicketKey = C ("#33383E"), TicketField = C ("#2E3338"),
			TicketInk = C ("#F5F1EA"), TicketVat = C ("#E6B450"),
			Tile = C ("#31363C"), TileOn = C ("#14A38B"), TileInk = C ("#ECEFF1"), TileOnInk = C (White), TileGlyph = C ("#3D434A"), TileOnGlyph = C ("#0F7F6C"),
			ItemCard = C ("#2F343A"), ItemCardBorder = C ("#3D434A"), ItemCardHover = C ("#383E45"), ItemInk = C ("#ECEFF1"), ItemCode = C ("#9AA3AB")
		};

		public bool IsDark { get; init; }
		public Color AppBg { get; init; }
		public Color Card { get; init; }
		public Color RailBorder { get; init; }
		public Color Field { get; init; }
		public Color Key { get; init; }
		public Color Ink { get; init; }
		public Color InkMuted { get; init; }
		public Color Danger { get; init; }
		public Color Pay { get; init; }
		public Color Send { get; init; }
		public Color Refund { get; init; }
		public Color Accent { get; init; }
		public Color AccentHover { get; init; }
		public Color Chrome { get; init; }
		public Color ChromeButton { get; init; }
		public Color SearchBg { get; init; }
		public Color SearchInk { get; init; }
		public Color Ticket { get; init; }
		public Color TicketBand { get; init; }
		public Color TicketKey { get; init; }
		public Color TicketField { get; init; }
		public Color TicketInk { get; init; }
		public Color TicketVat { get; init; }
		public Color Tile { get; init; }
		public Color TileOn { get; init; }
		public Color TileInk { get; init; }
		public Color TileOnInk { get; init; }
		public Color TileGlyph { get; init; }
		public Color TileOnGlyph { get; init; }
		public Color ItemCard { get; init; }
		public Color ItemCardBorder { get; init; }
		public Color ItemCardHover { get; init; }
		public Color ItemInk { get; init; }
		public Color ItemCode { get; init; }

		/// <summary>A colour from CSS hex text, "#RRGGBB" or "#RRGGBBAA".</summary>
		public static Color C (string hex)
		{
			string h = hex.TrimStart ('#');
			double Channel (int i) => int.Parse (h.Substring (i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255d;
			return new Color (Channel (0), Channel (2), Channel (4), h.Length >= 8 ? Channel (6) : 1);
		}

		/// <summary><paramref name="a"/> moved the fraction <paramref name="t"/> of the way to <paramref name="b"/>.</summary>
		public static Color Mix (Color a, Color b, double t)
		{
			return new Color (a.R + (b.R - a.R) * t, a.G + (b.G - a.G) * t, a.B + (b.B - a.B) * t, a.A + (b.A - a.A) * t);
		}

		/// <summary>The colour with 16-bit channels; the alpha is dropped.</summary>
		public static Gdk.Color ToGdk (Color c)
		{
			return new Gdk.Color { Red = Channel16 (c.R), Green = Channel16 (c.G), Blue = Channel16 (c.B) };
		}

		static ushort Channel16 (double value)
		{
			return (ushort) Math.Round (Math.Clamp (value, 0, 1) * 65535);
		}
	}
}
