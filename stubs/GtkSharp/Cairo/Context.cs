// Stand-in for the binding's Cairo.Context (see GtkSharp.csproj): a cairo_t. Only what Gsk needs; the Cairo
// piece of the binding brings the full class.
namespace Cairo {

	using System;
	using System.Runtime.InteropServices;

	public class Context : IDisposable {

		IntPtr handle;

		/// <summary>
		/// owner: the context takes over the caller's reference; otherwise it takes one of its own.
		/// </summary>
		public Context (IntPtr handle, bool owner)
		{
			this.handle = owner ? handle : cairo_reference (handle);
		}

		public IntPtr Handle {
			get {
				return handle;
			}
		}

		public void Dispose ()
		{
			if (handle != IntPtr.Zero)
				cairo_destroy (handle);
			handle = IntPtr.Zero;
		}

		[DllImport ("libcairo.so.2")]
		static extern IntPtr cairo_reference (IntPtr cr);

		[DllImport ("libcairo.so.2")]
		static extern void cairo_destroy (IntPtr cr);
	}
}
