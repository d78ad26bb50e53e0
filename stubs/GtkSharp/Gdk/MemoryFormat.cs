// Stand-in for the binding's Gdk.MemoryFormat (see GtkSharp.csproj): GdkMemoryFormat.
namespace Gdk {

	public enum MemoryFormat {
		B8g8r8a8Premultiplied = 0,
	}
}
