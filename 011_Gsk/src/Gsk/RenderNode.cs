namespace Gsk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The base of the render nodes: a reference-counted, immutable native node. A wrapper made from a pointer
	/// takes a reference of its own.
	/// </summary>
	public class RenderNode : GLib.Opaque {

		public RenderNode(IntPtr raw) : base(raw) {}

		/// <summary>
		/// The handle with a new reference that goes to the caller.
		/// </summary>
		public IntPtr OwnedCopy {
			get {
				return gsk_render_node_ref (Handle);
			}
		}

		protected override void Ref (IntPtr raw)
		{
			if (!Owned) {
				gsk_render_node_ref (raw);
				Owned = true;
			}
		}

		protected override void Unref (IntPtr raw)
		{
			if (Owned) {
				gsk_render_node_unref (raw);
				Owned = false;
			}
		}

		/// <summary>
		/// A node may hold textures, so it is released on the main loop rather than on the GC thread.
		/// </summary>
		~RenderNode ()
		{
			if (!Owned)
				return;

			IntPtr handle = Handle;
			GLib.Timeout.Add (50, () => {
				gsk_render_node_unref (handle);
				return false;
			});
		}

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_render_node_ref (IntPtr raw);

		static d_gsk_render_node_ref gsk_render_node_ref = FuncLoader.LoadFunction<d_gsk_render_node_ref>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_render_node_ref"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_render_node_unref (IntPtr raw);

		static d_gsk_render_node_unref gsk_render_node_unref = FuncLoader.LoadFunction<d_gsk_render_node_unref>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_render_node_unref"));
	}
}
