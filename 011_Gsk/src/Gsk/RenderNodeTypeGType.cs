/*
 * Wraps the native gsk_render_node_type_get_type function, so that managed code can get the GType
 * that Gsk registers for the RenderNodeType enum.
 */
namespace Gsk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The registered GType of the RenderNodeType enum.
	/// </summary>
	public class RenderNodeTypeGType {

		public static GLib.GType GType {
			get {
				// Each read calls the native function again and wraps the pointer it returns in a
				// GLib.GType.
				return new GLib.GType (gsk_render_node_type_get_type ());
			}
		}

		/// <summary>
		/// The native function is looked up once, when the class is first used, through its
		/// exported name.
		/// </summary>
		static d_gsk_render_node_type_get_type gsk_render_node_type_get_type = FuncLoader.LoadFunction<d_gsk_render_node_type_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_render_node_type_get_type"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_render_node_type_get_type();
	}
}
