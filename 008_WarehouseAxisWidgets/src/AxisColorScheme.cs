using Cairo;

namespace Warehouse.AxisWidgets
{
	/// <summary>
	/// Shades of one base colour for the older themes: darker and brighter steps, and two light
	/// greys that stay readable on the dark steps.
	/// </summary>
	public class AxisColorScheme
	{
		static readonly Color black = new Color (0, 0, 0);
		static readonly Color white = new Color (1, 1, 1);

		public AxisColorScheme (Color baseColor)
		{
			PrettyDark = AxisWebPalette.Mix (baseColor, black, 0.25);
			Dark = AxisWebPalette.Mix (baseColor, black, 0.5);
			PrettyBright = AxisWebPalette.Mix (baseColor, white, 0.25);
			Bright = AxisWebPalette.Mix (baseColor, white, 0.5);
			double luma = 0.3 * baseColor.R + 0.59 * baseColor.G + 0.11 * baseColor.B;
			PrettyGray = AxisWebPalette.Mix (new Color (luma, luma, luma), white, 0.75);
			LightGray = AxisWebPalette.Mix (new Color (luma, luma, luma), white, 0.9);
		}

		public Color Dark { get; }
		public Color PrettyDark { get; }
		public Color Bright { get; }
		public Color PrettyBright { get; }
		public Color PrettyGray { get; }
		public Color LightGray { get; }

		public static Gdk.Color GetGdkColor (Color color)
		{
			return AxisWebPalette.ToGdk (color);
		}

		public static Color SetAlphaChannel (Color color, double alpha)
		{
			return new Color (color.R, color.G, color.B, alpha);
		}
	}
}
