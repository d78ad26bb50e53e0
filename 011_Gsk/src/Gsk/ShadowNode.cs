/*
 * Wraps a render node that draws a child node with one or more shadows. The constructor checks its
 * arguments, then passes the child handle and a marshaled array of Shadow values to the native
 * constructor. The read side goes the other way: the count comes from NShadows, and each value is
 * copied out through GetShadow, which the Shadows property uses to build a fresh managed array.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Gsk {
	public class ShadowNode : RenderNode {
		public ShadowNode(IntPtr raw) : base(raw) {}

		[ExcludeFromCodeCoverage]
		public RenderNode Child { 
			get {
				// The false argument means the returned wrapper does not take ownership of the
				// child handle.
				return GLib.Opaque.GetOpaque (gsk_shadow_node_get_child (Handle), typeof (RenderNode), false) as RenderNode;
			}
		}

		[ExcludeFromCodeCoverage]
		public ulong NShadows { 
			get {
				// The native count comes back as a UIntPtr and is widened to ulong.
				return (ulong) gsk_shadow_node_get_n_shadows (Handle);
			}
		}

		[ExcludeFromCodeCoverage]
		public Shadow GetShadow (ulong i) 
		{
			// Copies the shadow at index i into a new struct through Shadow.New, so a null pointer
			// would give Shadow.Zero.
			return Shadow.New (gsk_shadow_node_get_shadow (Handle, new UIntPtr (i)));
		}

		#region Static Methods

		[ExcludeFromCodeCoverage]
		public static new GLib.GType GType { 
			get {
				IntPtr raw_ret = gsk_shadow_node_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		#endregion
		#region Constructors
		/// <summary>
		/// Rejects a null child, a null array and an empty array before any native call is made.
		/// </summary>
		public ShadowNode(RenderNode child, Shadow[] shadows) : base(IntPtr.Zero) 
		{
			if (child == null) {
				throw new ArgumentNullException ("child");
			}
			if (shadows == null) {
				throw new ArgumentNullException ("shadows");
			}
			if (shadows.Length == 0) {
				throw new ArgumentException ("a shadow node needs at least one shadow", "shadows");
			}

			// Owned is set before Raw is assigned, so the new native node counts as already owned
			// by this wrapper.
			Owned = true;
			Raw = gsk_shadow_node_new(child.Handle, shadows, new UIntPtr ((ulong) shadows.Length));
			// Keeps the child wrapper reachable until the native call has returned, so its handle
			// cannot be released while that call is still using it.
			GC.KeepAlive (child);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Builds a new array on each read. With NShadows at 2, for example, it calls GetShadow(0)
		/// and GetShadow(1) and returns a copy of both values, so changing the array does not
		/// change the node.
		/// </summary>
		public Shadow[] Shadows { 
			get {
				ulong num = NShadows;
				var ret = new Shadow [num];

				for (ulong i = 0; i < num; i++)
					ret[i] = GetShadow (i);

				return ret;
			}
		}
		#endregion

		#region Native functions
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shadow_node_get_child (IntPtr raw);

		static d_gsk_shadow_node_get_child gsk_shadow_node_get_child = FuncLoader.LoadFunction<d_gsk_shadow_node_get_child>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shadow_node_get_child"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate UIntPtr d_gsk_shadow_node_get_n_shadows (IntPtr raw);

		static d_gsk_shadow_node_get_n_shadows gsk_shadow_node_get_n_shadows = FuncLoader.LoadFunction<d_gsk_shadow_node_get_n_shadows>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shadow_node_get_n_shadows"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shadow_node_get_shadow (IntPtr raw, UIntPtr i);

		static d_gsk_shadow_node_get_shadow gsk_shadow_node_get_shadow = FuncLoader.LoadFunction<d_gsk_shadow_node_get_shadow>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shadow_node_get_shadow"));

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shadow_node_get_type ();

		static d_gsk_shadow_node_get_type gsk_shadow_node_get_type = FuncLoader.LoadFunction<d_gsk_shadow_node_get_type>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shadow_node_get_type"));

		/// <summary>
		/// The Shadow[] parameter is marshaled as a contiguous block of sequential structs, with
		/// its length passed separately as n_shadows.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate IntPtr d_gsk_shadow_node_new (IntPtr child, Shadow[] shadows, UIntPtr n_shadows);

		static d_gsk_shadow_node_new gsk_shadow_node_new = FuncLoader.LoadFunction<d_gsk_shadow_node_new>(FuncLoader.GetProcAddress(GLibrary.Load(Library.Gsk), "gsk_shadow_node_new"));
		#endregion
	}
}
