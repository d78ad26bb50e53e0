// Stand-in for the binding's Pango.Alignment (see GtkSharp.csproj): PangoAlignment.
namespace Pango {

	public enum Alignment {
		Left = 0,
		Center = 1,
		Right = 2,
	}
}
