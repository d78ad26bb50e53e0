using System;

namespace Warehouse.Component
{
	/// <summary>The colours pages draw and theme with: the same as the touch widgets' palette (light and dark), with a link colour and a confirming one.</summary>
	public partial class AppPalette
	{
		private Cairo.Color Pick (string light, string dark) => AppStyle.FromHex (IsDark ? dark : light);

		public Cairo.Color AppBg => Pick ("#F4F1EC", "#1E2124");
		public Cairo.Color Card => Pick ("#FFFFFF", "#2A2E33");
		public Cairo.Color RailBorder => Pick ("#E3DDD3", "#3A3F45");
		public Cairo.Color Key => Pick ("#EEE9E1", "#353A40");
		public Cairo.Color Ink => Pick ("#23272B", "#ECEFF1");
		public Cairo.Color InkMuted => Pick ("#6E747A", "#9AA3AB");
		public Cairo.Color Link => Pick ("#2A72D4", "#2F7DE1");
		public Cairo.Color Pay => Pick ("#0F9A82", "#14A38B");
		public Cairo.Color Ok => Pick ("#0F9A82", "#14A38B");
		public Cairo.Color TileOn => Pick ("#0F9A82", "#14A38B");
	}

	public static partial class AppStyle
	{
		/// <summary>The colour as CSS text, #rrggbb.</summary>
		public static string Hex (Cairo.Color color)
		{
			static int Byte (double v) => (int) Math.Round (Math.Clamp (v, 0, 1) * 255);
			return $"#{Byte (color.R):X2}{Byte (color.G):X2}{Byte (color.B):X2}";
		}

		internal static Cairo.Color FromHex (string hex)
		{
			int v = Convert.ToInt32 (hex.Substring (1), 16);
			return new Cairo.Color (((v >> 16) & 0xFF) / 255.0, ((v >> 8) & 0xFF) / 255.0, (v & 0xFF) / 255.0);
		}
	}
}
