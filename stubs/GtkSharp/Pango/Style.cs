// Stand-in for the binding's Pango.Style (see GtkSharp.csproj): PangoStyle.
namespace Pango {

	public enum Style {
		Normal = 0,
		Oblique = 1,
		Italic = 2,
	}
}
