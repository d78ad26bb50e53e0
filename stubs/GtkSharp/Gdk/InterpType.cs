// Stand-in for the binding's Gdk.InterpType (see GtkSharp.csproj): GdkInterpType.
namespace Gdk {

	public enum InterpType {
		Nearest = 0,
		Bilinear = 2,
		Hyper = 3,
	}
}
