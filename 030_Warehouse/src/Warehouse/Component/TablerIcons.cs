using Gtk;

namespace Warehouse.Component
{
	/// <summary>Icons by name from the icon theme, drawn in a colour (symbolic icons take it); an icon the theme
	/// lacks leaves the place empty rather than showing a broken image.</summary>
	public static class TablerIcons
	{
		public static Image Image (string name, string colour, int size)
		{
			Image image = new Image { PixelSize = size };
			if (IconTheme.GetForDisplay (Gdk.Display.Default).HasIcon (name + "-symbolic"))
				image.IconName = name + "-symbolic";
			CssProvider provider = new CssProvider ();
			provider.LoadFromData ($"image {{ color: {colour}; }}");
			image.StyleContext.AddProvider (provider, 800);
			return image;
		}
	}
}
