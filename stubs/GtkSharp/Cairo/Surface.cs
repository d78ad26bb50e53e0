// Stand-in for Mono.Cairo's Cairo.Surface and Cairo.ImageSurface: the members the parts call, each calling
// libcairo's cairo_surface_t.
using System;
using System.Runtime.InteropServices;

namespace Cairo {
	public class Surface : IDisposable {
		internal const string Lib = "libcairo.so.2";

		public IntPtr Handle { get; private set; }

		/// <summary>
		/// Wraps a native cairo_surface_t. With owner false the wrapper takes a reference of its own,
		/// so it always holds exactly one reference, which Dispose releases.
		/// </summary>
		public Surface (IntPtr handle, bool owner)
		{
			Handle = owner ? handle : cairo_surface_reference (handle);
		}

		~Surface ()
		{
			Dispose ();
		}

		public void Dispose ()
		{
			if (Handle != IntPtr.Zero)
				cairo_surface_destroy (Handle);
			Handle = IntPtr.Zero;
			GC.SuppressFinalize (this);
		}

		/// <summary>Finishes pending drawing so the surface memory holds it.</summary>
		public void Flush () => cairo_surface_flush (Handle);

		/// <summary>Tells Cairo that the surface memory was written directly.</summary>
		public void MarkDirty () => cairo_surface_mark_dirty (Handle);

		/// <summary>Writes the surface as a PNG file.</summary>
		public void WriteToPng (string filename)
		{
			int status = cairo_surface_write_to_png (Handle, filename);
			if (status != 0)
				throw new System.IO.IOException ("cairo_surface_write_to_png: status " + status);
		}

		[DllImport (Lib)] static extern IntPtr cairo_surface_reference (IntPtr surface);
		[DllImport (Lib)] static extern void cairo_surface_destroy (IntPtr surface);
		[DllImport (Lib)] static extern void cairo_surface_flush (IntPtr surface);
		[DllImport (Lib)] static extern void cairo_surface_mark_dirty (IntPtr surface);
		[DllImport (Lib)] static extern int cairo_surface_write_to_png (IntPtr surface, [MarshalAs (UnmanagedType.LPUTF8Str)] string filename);
	}

	public class ImageSurface : Surface {
		public ImageSurface (Format format, int width, int height)
			: base (cairo_image_surface_create (format, width, height), true)
		{
		}

		public int Width => cairo_image_surface_get_width (Handle);
		public int Height => cairo_image_surface_get_height (Handle);
		/// <summary>Bytes per row, which can exceed four bytes per pixel.</summary>
		public int Stride => cairo_image_surface_get_stride (Handle);
		/// <summary>The pixel memory itself; call Flush first to see pending drawing.</summary>
		public IntPtr DataPtr => cairo_image_surface_get_data (Handle);

		/// <summary>A copy of the pixel memory, Stride * Height bytes.</summary>
		public byte[] Data {
			get {
				byte[] data = new byte[Stride * Height];
				Marshal.Copy (DataPtr, data, 0, data.Length);
				return data;
			}
		}

		[DllImport (Lib)] static extern IntPtr cairo_image_surface_create (Format format, int width, int height);
		[DllImport (Lib)] static extern int cairo_image_surface_get_width (IntPtr surface);
		[DllImport (Lib)] static extern int cairo_image_surface_get_height (IntPtr surface);
		[DllImport (Lib)] static extern int cairo_image_surface_get_stride (IntPtr surface);
		[DllImport (Lib)] static extern IntPtr cairo_image_surface_get_data (IntPtr surface);
	}
}
