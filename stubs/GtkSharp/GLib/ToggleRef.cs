// Stand-in for the binding's GLib.ToggleRef (see GtkSharp.csproj): ties a GObject wrapper's life to the object's.
namespace GLib {

	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The one reference a wrapper holds, as a GObject toggle reference: while others hold the object too, the
	/// wrapper is kept alive here; once only this reference is left, it is kept weakly, so the collector may
	/// take it, and its finaliser queues Free on the main loop (GObjects are not released on the GC thread).
	/// </summary>
	internal class ToggleRef {

		readonly IntPtr handle;
		readonly WeakReference weak;
		Object strong;
		GCHandle gch;

		static readonly List<ToggleRef> pending = new List<ToggleRef> ();

		/// <summary>
		/// Turns the reference the wrapper has adopted into the toggle reference.
		/// </summary>
		public unsafe ToggleRef (Object target)
		{
			handle = target.Handle;
			weak = new WeakReference (target);
			strong = target;
			gch = GCHandle.Alloc (this);
			g_object_add_toggle_ref (handle, &Toggled, GCHandle.ToIntPtr (gch));
			Object.g_object_unref (handle);
		}

		public Object Target {
			get {
				return strong ?? (Object) weak.Target;
			}
		}

		public unsafe void Free ()
		{
			lock (Object.Objects) {
				if (!gch.IsAllocated)
					return;
				ToggleRef current;
				if (Object.Objects.TryGetValue (handle, out current) && current == this)
					Object.Objects.Remove (handle);
				strong = null;
				g_object_remove_toggle_ref (handle, &Toggled, GCHandle.ToIntPtr (gch));
				gch.Free ();
			}
		}

		public void QueueFree ()
		{
			lock (pending) {
				pending.Add (this);
				if (pending.Count == 1)
					Idle.Add (FreePending);
			}
		}

		static bool FreePending ()
		{
			ToggleRef[] refs;
			lock (pending) {
				refs = pending.ToArray ();
				pending.Clear ();
			}
			foreach (ToggleRef tref in refs)
				tref.Free ();
			return false;
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void Toggled (IntPtr data, IntPtr obj, int is_last_ref)
		{
			ToggleRef tref = (ToggleRef) GCHandle.FromIntPtr (data).Target;
			tref.strong = is_last_ref != 0 ? null : (Object) tref.weak.Target;
		}

		[DllImport ("libgobject-2.0.so.0")]
		static extern unsafe void g_object_add_toggle_ref (IntPtr raw, delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, void> notify, IntPtr data);

		[DllImport ("libgobject-2.0.so.0")]
		static extern unsafe void g_object_remove_toggle_ref (IntPtr raw, delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, void> notify, IntPtr data);
	}
}
