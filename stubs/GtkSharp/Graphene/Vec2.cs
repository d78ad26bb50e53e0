// Stand-in for the binding's Graphene.Vec2 (see GtkSharp.csproj): a graphene_vec2_t in native memory.
namespace Graphene {

	using System;

	public class Vec2 : GLib.Opaque {

		public Vec2 (IntPtr raw) : base (raw) {}
	}
}
