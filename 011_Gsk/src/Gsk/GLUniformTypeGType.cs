/*
 * Gives the GType that the native Gsk library registers for its GL uniform type enum, calling the
 * native type function each time the property is read.
 */
namespace Gsk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The registered GType of the GLUniformType enum.
	/// </summary>
	public class GLUniformTypeGType {

		public static GLib.GType GType {
			get {
				return new GLib.GType (gsk_gl_uniform_type_get_type ());
			}
		}

		/// <summary>
		/// Resolved by name from the Gsk library once, when the class is first used.
		/// </summary>
		static d_gsk_gl_uniform_type_get_type gsk_gl_uniform_type_get_type = FuncLoader.LoadFunction<d_gsk_gl_uniform_type_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_gl_uniform_type_get_type"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_gl_uniform_type_get_type();
	}
}
