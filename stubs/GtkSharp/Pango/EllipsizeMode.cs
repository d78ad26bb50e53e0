// Stand-in for the binding's Pango.EllipsizeMode (see GtkSharp.csproj): PangoEllipsizeMode.
namespace Pango {

	public enum EllipsizeMode {
		None = 0,
		End = 3,
	}
}
