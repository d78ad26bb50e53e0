// Stand-in for the binding's GLib.Opaque (see GtkSharp.csproj): the base of every wrapped native struct.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Wraps a pointer to a native struct. Owned says whether this wrapper holds the struct: a reference for
	/// reference-counted types (their Ref/Unref overrides take and drop it and keep Owned in step), the memory
	/// itself for freed ones (their Free override releases it when the handle is replaced).
	/// </summary>
	public class Opaque : IDisposable {

		IntPtr _obj;
		bool owned;

		/// <summary>
		/// Wraps o as type (through its IntPtr constructor). owned says that the caller hands its reference
		/// or memory over; otherwise the wrapper takes a reference of its own if the type counts references.
		/// </summary>
		public static Opaque GetOpaque (IntPtr o, Type type, bool owned)
		{
			if (o == IntPtr.Zero)
				return null;

			Opaque opaque = (Opaque) Activator.CreateInstance (type, new object[] { o });
			if (owned) {
				// The constructor took a reference of its own; the caller's is kept instead.
				if (opaque.owned)
					opaque.Unref (o);
				opaque.owned = true;
			}
			return opaque;
		}

		/// <summary>
		/// Zeroed native memory for a struct a native call fills in; a wrapper that owns it frees it with g_free.
		/// </summary>
		public static IntPtr AllocateNative (Type type, ulong size)
		{
			return g_malloc0 (new UIntPtr (size));
		}

		public Opaque ()
		{
			owned = true;
		}

		public Opaque (IntPtr raw)
		{
			owned = false;
			Raw = raw;
		}

		protected IntPtr Raw {
			get {
				return _obj;
			}
			set {
				if (_obj == value)
					return;

				if (_obj != IntPtr.Zero) {
					Unref (_obj);
					if (owned)
						Free (_obj);
				}
				_obj = value;
				if (_obj != IntPtr.Zero)
					Ref (_obj);
			}
		}

		public void Dispose ()
		{
			Raw = IntPtr.Zero;
			GC.SuppressFinalize (this);
		}

		// They take the pointer so that a type can still have a public Ref () or Free () of its own.
		protected virtual void Ref (IntPtr raw) {}
		protected virtual void Unref (IntPtr raw) {}
		protected virtual void Free (IntPtr raw) {}

		public IntPtr Handle {
			get {
				return _obj;
			}
		}

		public bool Owned {
			get {
				return owned;
			}
			set {
				owned = value;
			}
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_malloc0 (UIntPtr n_bytes);
	}
}
