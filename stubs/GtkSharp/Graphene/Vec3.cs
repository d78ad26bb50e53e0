// Stand-in for the binding's Graphene.Vec3 (see GtkSharp.csproj): a graphene_vec3_t in native memory.
namespace Graphene {

	using System;

	public class Vec3 : GLib.Opaque {

		public Vec3 (IntPtr raw) : base (raw) {}
	}
}
