namespace Gsk {

	using System;

	/// <summary>
	/// The base of the renderers; its class and instance structs are private, so their layouts are GObject's.
	/// </summary>
	public class Renderer : GLib.Object {

		public Renderer(IntPtr raw) : base(raw) {}

		protected Renderer() {}

		static GLib.AbiStruct _class_abi = null;
		public static new GLib.AbiStruct class_abi {
			get {
				if (_class_abi == null)
					_class_abi = new GLib.AbiStruct (GLib.Object.class_abi.Fields);
				return _class_abi;
			}
		}

		static GLib.AbiStruct _abi_info = null;
		public static new GLib.AbiStruct abi_info {
			get {
				if (_abi_info == null)
					_abi_info = new GLib.AbiStruct (GLib.Object.abi_info.Fields);
				return _abi_info;
			}
		}
	}
}
