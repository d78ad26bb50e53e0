// Stand-in for the binding's GLibrary (see GtkSharp.csproj): opens the native library behind a Library value.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Opens each library once, by its Debian soname; Gdk, Gsk and Gtk all live in libgtk-4.
/// </summary>
internal static class GLibrary {
	static readonly Dictionary<Library, IntPtr> handles = new Dictionary<Library, IntPtr> ();

	public static IntPtr Load (Library library)
	{
		lock (handles) {
			IntPtr handle;
			if (!handles.TryGetValue (library, out handle))
				handles [library] = handle = NativeLibrary.Load (SoName (library));
			return handle;
		}
	}

	static string SoName (Library library)
	{
		switch (library) {
		case Library.GLib: return "libglib-2.0.so.0";
		case Library.GObject: return "libgobject-2.0.so.0";
		case Library.Cairo: return "libcairo.so.2";
		case Library.Gio: return "libgio-2.0.so.0";
		case Library.Pango: return "libpango-1.0.so.0";
		case Library.PangoCairo: return "libpangocairo-1.0.so.0";
		case Library.Graphene: return "libgraphene-1.0.so.0";
		case Library.GdkPixbuf: return "libgdk_pixbuf-2.0.so.0";
		case Library.Gdk:
		case Library.Gsk:
		case Library.Gtk: return "libgtk-4.so.1";
		default: throw new DllNotFoundException (library + " is not part of this binding");
		}
	}
}
