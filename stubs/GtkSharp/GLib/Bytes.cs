// Stand-in for the binding's GLib.Bytes (see GtkSharp.csproj): a reference-counted GBytes.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public class Bytes : Opaque {

		public Bytes (IntPtr raw) : base (raw) {}

		/// <summary>
		/// A GBytes holding a copy of data.
		/// </summary>
		public Bytes (byte[] data) : base (g_bytes_new (data, (UIntPtr) data.Length))
		{
			// Wrapping took a reference of its own, so the one g_bytes_new returned is dropped.
			g_bytes_unref (Handle);
		}

		protected override void Ref (IntPtr raw)
		{
			if (!Owned) {
				g_bytes_ref (raw);
				Owned = true;
			}
		}

		protected override void Unref (IntPtr raw)
		{
			if (Owned) {
				g_bytes_unref (raw);
				Owned = false;
			}
		}

		// Releasing a GBytes only frees memory, which is safe on the GC thread.
		~Bytes ()
		{
			if (Owned)
				g_bytes_unref (Handle);
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_bytes_new (byte[] data, UIntPtr size);

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_bytes_ref (IntPtr raw);

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_bytes_unref (IntPtr raw);
	}
}
