// Stand-in for the binding's Pango.Weight (see GtkSharp.csproj): PangoWeight, the CSS font weights.
namespace Pango {

	public enum Weight {
		Thin = 100,
		Ultralight = 200,
		Light = 300,
		Semilight = 350,
		Book = 380,
		Normal = 400,
		Medium = 500,
		Semibold = 600,
		Bold = 700,
		Ultrabold = 800,
		Heavy = 900,
		Ultraheavy = 1000,
	}
}
