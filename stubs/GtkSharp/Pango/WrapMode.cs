// Stand-in for the binding's Pango.WrapMode (see GtkSharp.csproj): PangoWrapMode.
namespace Pango {

	public enum WrapMode {
		Word = 0,
		WordChar = 2,
	}
}
