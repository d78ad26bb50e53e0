// Stand-in for the binding's GLib.DestroyNotify (see GtkSharp.csproj): GDestroyNotify.
namespace GLib {

	using System;

	public delegate void DestroyNotify (IntPtr data);
}
