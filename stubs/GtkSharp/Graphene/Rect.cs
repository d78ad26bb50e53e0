// Stand-in for the binding's Graphene.Rect (see GtkSharp.csproj): a graphene_rect_t.
namespace Graphene {

	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A rectangle (origin point, then size) in native memory; one that a native call filled in memory from
	/// GLib.Opaque.AllocateNative is owned and freed with it.
	/// </summary>
	public class Rect : GLib.Opaque {

		public Rect (IntPtr raw) : base (raw) {}

		~Rect ()
		{
			Raw = IntPtr.Zero;
		}

		protected override void Free (IntPtr raw)
		{
			GLib.Marshaller.Free (raw);
		}

		static GLib.AbiStruct _abi_info = null;
		public static GLib.AbiStruct abi_info {
			get {
				if (_abi_info == null)
					_abi_info = new GLib.AbiStruct (new List<GLib.AbiField> {
						new GLib.AbiField ("origin", 8, 4),
						new GLib.AbiField ("size", 8, 4),
					});
				return _abi_info;
			}
		}
	}
}
