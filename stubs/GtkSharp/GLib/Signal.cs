// Stand-in for the binding's GLib.Signal and SignalArgs (see GtkSharp.csproj): GObject signals as C# events.
namespace GLib {

	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The arguments of a signal after its instance, read from their GValues, and the value a handler returns
	/// to the emitter.
	/// </summary>
	public class SignalArgs : EventArgs {

		public object RetVal { get; set; }

		public object[] Args { get; set; }
	}

	public delegate void NotifyHandler (object o, NotifyArgs args);

	public class NotifyArgs : SignalArgs {

		public string Property {
			get {
				return Marshaller.Utf8PtrToString (g_param_spec_get_name ((IntPtr) Args [0]));
			}
		}

		[DllImport ("libgobject-2.0.so.0")]
		static extern IntPtr g_param_spec_get_name (IntPtr pspec);
	}

	/// <summary>
	/// One signal (with its detail, as in "notify::label") of one object: the managed handlers of a C# event,
	/// connected as a single GClosure while there are any. The closure refers to this weakly, so handlers
	/// that hold their own widget do not keep it alive from native code. A handler whose second parameter
	/// is EventArgs gets EventArgs.Empty; any other gets a new instance of that SignalArgs class, whose
	/// RetVal, if set, is what the emission returns.
	/// </summary>
	internal class Signal {

		readonly Object owner;
		readonly string name;
		Delegate handler;
		Type args_type;
		ulong id;

		Signal (Object owner, string name)
		{
			this.owner = owner;
			this.name = name;
		}

		public static void Add (Object owner, string name, Delegate d)
		{
			Signal sig;
			if (!owner.Signals.TryGetValue (name, out sig))
				owner.Signals [name] = sig = new Signal (owner, name);
			if (sig.handler == null) {
				sig.args_type = d.GetType ().GetMethod ("Invoke").GetParameters () [1].ParameterType;
				sig.Connect ();
			}
			sig.handler = Delegate.Combine (sig.handler, d);
		}

		public static void Remove (Object owner, string name, Delegate d)
		{
			Signal sig;
			if (!owner.Signals.TryGetValue (name, out sig) || sig.handler == null)
				return;
			sig.handler = Delegate.Remove (sig.handler, d);
			if (sig.handler == null && sig.id != 0) {
				if (owner.Handle != IntPtr.Zero)
					g_signal_handler_disconnect (owner.Handle, sig.id);
				sig.id = 0;
			}
		}

		unsafe void Connect ()
		{
			IntPtr data = GCHandle.ToIntPtr (GCHandle.Alloc (this, GCHandleType.Weak));
			// A GClosure is a word of bit fields, then marshal, data and notifiers.
			IntPtr closure = g_closure_new_simple ((uint) (4 * IntPtr.Size), IntPtr.Zero);
			g_closure_set_meta_marshal (closure, data, &Dispatch);
			g_closure_add_finalize_notifier (closure, data, &FreeHandle);
			id = g_signal_connect_closure (owner.Handle, name, closure, false);
			if (id == 0)
				throw new ArgumentException ("No signal " + name + " on " + owner.GetType ());
		}

		object Invoke (object[] args)
		{
			try {
				if (args_type == typeof (EventArgs)) {
					handler.DynamicInvoke (owner, EventArgs.Empty);
					return null;
				}
				SignalArgs sa = (SignalArgs) Activator.CreateInstance (args_type);
				sa.Args = args;
				handler.DynamicInvoke (owner, sa);
				return sa.RetVal;
			} catch (TargetInvocationException e) {
				ExceptionManager.RaiseUnhandledException (e.InnerException, false);
				return null;
			}
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void Dispatch (IntPtr closure, IntPtr return_value, uint n_param_values, IntPtr param_values, IntPtr hint, IntPtr marshal_data)
		{
			try {
				Signal sig = GCHandle.FromIntPtr (marshal_data).Target as Signal;
				if (sig == null || sig.handler == null)
					return;
				int size = Marshal.SizeOf<Value> ();
				object[] args = new object [n_param_values - 1];
				for (int i = 1; i < n_param_values; i++)
					args [i - 1] = Marshal.PtrToStructure<Value> (param_values + i * size).Val;
				object ret = sig.Invoke (args);
				if (return_value != IntPtr.Zero && ret != null)
					Value.SetNative (return_value, ret);
			} catch (Exception e) {
				ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[UnmanagedCallersOnly (CallConvs = new[] { typeof (CallConvCdecl) })]
		static void FreeHandle (IntPtr data, IntPtr closure)
		{
			GCHandle.FromIntPtr (data).Free ();
		}

		const string Lib = "libgobject-2.0.so.0";
		[DllImport (Lib)] static extern IntPtr g_closure_new_simple (uint sizeof_closure, IntPtr data);
		[DllImport (Lib)] static extern unsafe void g_closure_set_meta_marshal (IntPtr closure, IntPtr marshal_data, delegate* unmanaged[Cdecl]<IntPtr, IntPtr, uint, IntPtr, IntPtr, IntPtr, void> meta_marshal);
		[DllImport (Lib)] static extern unsafe void g_closure_add_finalize_notifier (IntPtr closure, IntPtr notify_data, delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void> notify_func);
		[DllImport (Lib)] static extern ulong g_signal_connect_closure (IntPtr instance, [MarshalAs (UnmanagedType.LPUTF8Str)] string detailed_signal, IntPtr closure, bool after);
		[DllImport (Lib)] static extern void g_signal_handler_disconnect (IntPtr instance, ulong handler_id);
	}
}
