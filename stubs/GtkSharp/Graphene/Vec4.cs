// Stand-in for the binding's Graphene.Vec4 (see GtkSharp.csproj): a graphene_vec4_t in native memory.
namespace Graphene {

	using System;

	public class Vec4 : GLib.Opaque {

		public Vec4 (IntPtr raw) : base (raw) {}
	}
}
