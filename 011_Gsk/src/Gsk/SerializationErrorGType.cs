/*
 * Wraps the native gsk_serialization_error_get_type function, so that managed code can get the
 * GType that Gsk registers for the SerializationError enum.
 */
namespace Gsk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The registered GType of the SerializationError enum.
	/// </summary>
	public class SerializationErrorGType {

		public static GLib.GType GType {
			get {
				// Each read calls the native function again and wraps the pointer it returns in a
				// GLib.GType.
				return new GLib.GType (gsk_serialization_error_get_type ());
			}
		}

		/// <summary>
		/// The native function is looked up once, when the class is first used, through its
		/// exported name in the Gsk library.
		/// </summary>
		static d_gsk_serialization_error_get_type gsk_serialization_error_get_type = FuncLoader.LoadFunction<d_gsk_serialization_error_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_serialization_error_get_type"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_serialization_error_get_type();
	}
}
