using Gtk;

namespace Warehouse.Component
{
	/// <summary>Icons by name from the icon theme, drawn in a colour (symbolic icons take it).</summary>
	public static class TablerIcons
	{
		public static Image Image (string name, string colour, int size)
		{
			Image image = new Image { IconName = name + "-symbolic", PixelSize = size };
			CssProvider provider = new CssProvider ();
			provider.LoadFromData ($"image {{ color: {colour}; }}");
			image.StyleContext.AddProvider (provider, 800);
			return image;
		}
	}
}
