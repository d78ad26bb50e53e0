// Stand-in for the binding's Gdk.Colorspace (see GtkSharp.csproj): GdkColorspace.
namespace Gdk {

	public enum Colorspace {
		Rgb = 0,
	}
}
