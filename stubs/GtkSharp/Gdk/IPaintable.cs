// Stand-in for the binding's Gdk.IPaintable (see GtkSharp.csproj): the GdkPaintable interface.
namespace Gdk {

	using System;

	/// <summary>
	/// A wrapped object that implements GdkPaintable (such as a Texture); Handle is the native object.
	/// </summary>
	public interface IPaintable {

		IntPtr Handle { get; }
	}
}
