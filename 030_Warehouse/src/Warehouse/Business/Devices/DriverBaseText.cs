namespace Warehouse.Business.Devices
{
	public abstract partial class DriverBase
	{
		public enum TextAlign
		{
			Left,
			Center,
			Right
		}

		/// <summary>The text cut to the width, or padded to it on the side the alignment leaves open.</summary>
		public static string GetAlignedString (string text, int width, TextAlign align = TextAlign.Left)
		{
			text ??= string.Empty;
			if (width <= 0)
				return text;
			if (text.Length >= width)
				return text.Substring (0, width);
			switch (align) {
			case TextAlign.Right:
				return text.PadLeft (width);
			case TextAlign.Center:
				return text.PadLeft ((width + text.Length) / 2).PadRight (width);
			default:
				return text.PadRight (width);
			}
		}
	}
}
