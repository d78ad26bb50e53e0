namespace Gsk {

	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A position on a path, in a GskPathPoint (64 bytes of private fields). One that a native call filled in
	/// memory from GLib.Opaque.AllocateNative is owned and freed with it.
	/// </summary>
	public class PathPoint : GLib.Opaque {

		public PathPoint(IntPtr raw) : base(raw) {}

		~PathPoint ()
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
						new GLib.AbiField ("padding", 8 * 8, 16),
					});
				return _abi_info;
			}
		}
	}
}
