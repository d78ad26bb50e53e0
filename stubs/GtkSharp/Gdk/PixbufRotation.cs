// Stand-in for the binding's Gdk.PixbufRotation (see GtkSharp.csproj): GdkPixbufRotation, in degrees.
namespace Gdk {

	public enum PixbufRotation {
		Clockwise = 270,
	}
}
