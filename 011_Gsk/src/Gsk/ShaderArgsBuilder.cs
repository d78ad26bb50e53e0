/*
 * Wraps a native shader argument builder: callers set uniform values by index, then turn them into
 * a GLib.Bytes block with ToArgs, or with FreeToArgs, which also gives up the handle. Every public
 * call goes through a delegate that is bound by symbol name from the Gsk library when the class is
 * first used. Ownership of the handle is tracked with the Owned flag, which Ref, Unref, FreeToArgs
 * and the finalizer all read or change. The finalizer releases the handle through the GLib main
 * loop rather than directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Gsk {
	/// <summary>
	/// Kept as a GLib.Opaque handle type, so managed code never sees the native layout.
	/// </summary>
	[Obsolete]
	public class ShaderArgsBuilder : GLib.Opaque {
		static GLib.AbiStruct _abi_info = null;

		/// <summary>
		/// Built on first access and then cached; the field list is empty because no native fields
		/// are exposed.
		/// </summary>
		public static GLib.AbiStruct abi_info {
			get {
				if (_abi_info == null)
					_abi_info = new GLib.AbiStruct(new List<GLib.AbiField>{
					});
				return _abi_info;
			}
		}

		#region Methods
		/// <summary>
		/// After the native call the wrapper clears Owned, so neither Unref nor the finalizer
		/// releases this handle again. Call nothing else on the instance afterwards.
		/// </summary>
		public GLib.Bytes FreeToArgs() 
		{
			GLib.Bytes ret = new GLib.Bytes(gsk_shader_args_builder_free_to_args(Handle));
			Owned = false;
			return ret;
		}

		/// <summary>
		/// Each setter writes one argument, chosen by idx, into the native builder. The index is
		/// passed through without any range check on this side.
		/// </summary>
		public void SetBool(int idx, bool value) 
		{
			gsk_shader_args_builder_set_bool(Handle, idx, value);
		}

		public void SetFloat(int idx, float value) 
		{
			gsk_shader_args_builder_set_float(Handle, idx, value);
		}

		public void SetInt(int idx, int value) 
		{
			gsk_shader_args_builder_set_int(Handle, idx, value);
		}

		public void SetUint(int idx, uint value) 
		{
			gsk_shader_args_builder_set_uint(Handle, idx, value);
		}

		public void SetVec2(int idx, Graphene.Vec2 value) 
		{
			// A null vector is sent as a null pointer, not as an exception.
			gsk_shader_args_builder_set_vec2(Handle, idx, (value == null) ? IntPtr.Zero : value.Handle);
		}

		public void SetVec3(int idx, Graphene.Vec3 value) 
		{
			gsk_shader_args_builder_set_vec3(Handle, idx, (value == null) ? IntPtr.Zero : value.Handle);
		}

		public void SetVec4(int idx, Graphene.Vec4 value) 
		{
			gsk_shader_args_builder_set_vec4(Handle, idx, (value == null) ? IntPtr.Zero : value.Handle);
		}

		/// <summary>
		/// Unlike FreeToArgs, this leaves the builder owned and usable, so more values can be set
		/// and converted again.
		/// </summary>
		public GLib.Bytes ToArgs() 
		{
			return new GLib.Bytes(gsk_shader_args_builder_to_args(Handle));
		}


		#region Getters / Setters
		/// <summary>
		/// Hides the base GType with the native type id of this boxed type, and queries it again on
		/// every read.
		/// </summary>
		public static new GLib.GType GType { 
			get {
				IntPtr raw_ret = gsk_shader_args_builder_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Wraps an existing native handle, leaving any reference handling to the base class.
		/// </summary>
		public ShaderArgsBuilder(IntPtr raw) : base(raw) {}

		[Obsolete]
		public ShaderArgsBuilder(GLShader shader, GLib.Bytes initial_values) 
		{
			// Both arguments may be null; each is then passed as a null pointer to the native
			// constructor.
			Raw = gsk_shader_args_builder_new((shader == null) ? IntPtr.Zero : shader.Handle, (initial_values == null) ? IntPtr.Zero : initial_values.Handle);
		}
		#endregion

		#region Reference counting
		/// <summary>
		/// Takes a reference only when the wrapper does not already own one, so calling it twice
		/// adds just one reference.
		/// </summary>
		protected override void Ref (IntPtr raw)
		{
			if (!Owned) {
				gsk_shader_args_builder_ref (raw);
				Owned = true;
			}
		}

		/// <summary>
		/// Mirrors Ref: the native reference is dropped only if this wrapper holds one, and Owned
		/// is cleared so later calls do nothing.
		/// </summary>
		protected override void Unref (IntPtr raw)
		{
			if (Owned) {
				gsk_shader_args_builder_unref (raw);
				Owned = false;
			}
		}

		/// <summary>
		/// Handles that are not owned are left alone. An owned handle is not released here on the
		/// finalizer thread; instead a 50 ms GLib timeout is queued so the unref runs from the GLib
		/// main loop.
		/// </summary>
		~ShaderArgsBuilder ()
		{
			if (!Owned)
				return;

			var info = new FinalizerInfo (Handle);
			info.timeoutHandlerId = GLib.Timeout.Add (50, new GLib.TimeoutHandler (info.Handler));
		}

		/// <summary>
		/// Holds the handle and the timeout id, so the timeout callback can release the handle
		/// after the wrapper itself has been collected.
		/// </summary>
		private class FinalizerInfo {
			IntPtr handle;
			public uint timeoutHandlerId;

			public FinalizerInfo (IntPtr handle)
			{
				this.handle = handle;
			}

			public bool Handler ()
			{
				gsk_shader_args_builder_unref (handle);
				GLib.Timeout.Remove (timeoutHandlerId);
				// Returning false tells GLib not to call this timeout again.
				return false;
			}
		}
		#endregion

		#region Native functions
		/// <summary>
		/// Each delegate is declared Cdecl to match the C ABI and bound once, in a static field, by
		/// looking up the exported symbol.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shader_args_builder_free_to_args (IntPtr raw);

		static d_gsk_shader_args_builder_free_to_args gsk_shader_args_builder_free_to_args = FuncLoader.LoadFunction<d_gsk_shader_args_builder_free_to_args>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_free_to_args"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_bool (IntPtr raw, int idx, bool value);

		static d_gsk_shader_args_builder_set_bool gsk_shader_args_builder_set_bool = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_bool>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_bool"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_float (IntPtr raw, int idx, float value);

		static d_gsk_shader_args_builder_set_float gsk_shader_args_builder_set_float = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_float>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_float"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_int (IntPtr raw, int idx, int value);

		static d_gsk_shader_args_builder_set_int gsk_shader_args_builder_set_int = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_int>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_int"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_uint (IntPtr raw, int idx, uint value);

		static d_gsk_shader_args_builder_set_uint gsk_shader_args_builder_set_uint = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_uint>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_uint"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_vec2 (IntPtr raw, int idx, IntPtr value);

		static d_gsk_shader_args_builder_set_vec2 gsk_shader_args_builder_set_vec2 = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_vec2>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_vec2"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_vec3 (IntPtr raw, int idx, IntPtr value);

		static d_gsk_shader_args_builder_set_vec3 gsk_shader_args_builder_set_vec3 = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_vec3>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_vec3"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_set_vec4 (IntPtr raw, int idx, IntPtr value);

		static d_gsk_shader_args_builder_set_vec4 gsk_shader_args_builder_set_vec4 = FuncLoader.LoadFunction<d_gsk_shader_args_builder_set_vec4>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_set_vec4"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shader_args_builder_to_args (IntPtr raw);

		static d_gsk_shader_args_builder_to_args gsk_shader_args_builder_to_args = FuncLoader.LoadFunction<d_gsk_shader_args_builder_to_args>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_to_args"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shader_args_builder_get_type ();

		static d_gsk_shader_args_builder_get_type gsk_shader_args_builder_get_type = FuncLoader.LoadFunction<d_gsk_shader_args_builder_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_get_type"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shader_args_builder_new (IntPtr shader, IntPtr initial_values);

		static d_gsk_shader_args_builder_new gsk_shader_args_builder_new = FuncLoader.LoadFunction<d_gsk_shader_args_builder_new>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_new"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shader_args_builder_ref (IntPtr raw);

		static d_gsk_shader_args_builder_ref gsk_shader_args_builder_ref = FuncLoader.LoadFunction<d_gsk_shader_args_builder_ref>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_ref"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void d_gsk_shader_args_builder_unref (IntPtr raw);

		static d_gsk_shader_args_builder_unref gsk_shader_args_builder_unref = FuncLoader.LoadFunction<d_gsk_shader_args_builder_unref>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shader_args_builder_unref"));
		#endregion
	}
}
