// Stand-in for the binding's Graphene.Point (see GtkSharp.csproj): a graphene_point_t in native memory.
namespace Graphene {

	using System;

	public class Point : GLib.Opaque {

		public Point (IntPtr raw) : base (raw) {}
	}
}
