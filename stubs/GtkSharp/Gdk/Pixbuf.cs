// Stand-in for the binding's Gdk.Pixbuf (see GtkSharp.csproj): a GdkPixbuf from libgdk_pixbuf.
namespace Gdk {

	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// An image in memory. Loading failures raise GLib.GException with gdk-pixbuf's message.
	/// </summary>
	public class Pixbuf : GLib.Object {

		const string Lib = "libgdk_pixbuf-2.0.so.0";

		public Pixbuf (IntPtr raw) : base (raw) {}

		public Pixbuf (string filename)
		{
			IntPtr error;
			Raw = gdk_pixbuf_new_from_file (filename, out error);
			if (error != IntPtr.Zero)
				throw new GLib.GException (error);
		}

		public Pixbuf (string filename, int width, int height, bool preserve_aspect_ratio)
		{
			IntPtr error;
			Raw = gdk_pixbuf_new_from_file_at_scale (filename, width, height, preserve_aspect_ratio, out error);
			if (error != IntPtr.Zero)
				throw new GLib.GException (error);
		}

		/// <summary>
		/// Decodes an image file held in memory (any format gdk-pixbuf has a loader for).
		/// </summary>
		public Pixbuf (byte[] buffer) : this (buffer, -1, -1) {}

		/// <summary>
		/// Decodes an image file held in memory at width x height (-1 keeps that side as it is).
		/// </summary>
		public Pixbuf (byte[] buffer, int width, int height)
		{
			IntPtr bytes = g_bytes_new (buffer, new UIntPtr ((ulong) buffer.Length));
			IntPtr stream = g_memory_input_stream_new_from_bytes (bytes);
			g_bytes_unref (bytes);
			IntPtr error;
			Raw = gdk_pixbuf_new_from_stream_at_scale (stream, width, height, false, IntPtr.Zero, out error);
			g_object_unref (stream);
			if (error != IntPtr.Zero)
				throw new GLib.GException (error);
		}

		public Pixbuf (Stream stream) : this (ReadAll (stream)) {}

		/// <summary>
		/// Wraps a copy of raw pixel data.
		/// </summary>
		public Pixbuf (byte[] data, Colorspace colorspace, bool has_alpha, int bits_per_sample, int width, int height, int rowstride)
		{
			IntPtr bytes = g_bytes_new (data, new UIntPtr ((ulong) data.Length));
			Raw = gdk_pixbuf_new_from_bytes (bytes, colorspace, has_alpha, bits_per_sample, width, height, rowstride);
			g_bytes_unref (bytes);
		}

		static byte[] ReadAll (Stream stream)
		{
			MemoryStream buffer = new MemoryStream ();
			stream.CopyTo (buffer);
			return buffer.ToArray ();
		}

		/// <summary>
		/// The format of an image file, with its size, without decoding it; null if gdk-pixbuf can't read it.
		/// </summary>
		public static PixbufFormat GetFileInfo (string filename, out int width, out int height)
		{
			IntPtr raw = gdk_pixbuf_get_file_info (filename, out width, out height);
			return raw == IntPtr.Zero ? null : new PixbufFormat (raw);
		}

		public int Width {
			get {
				return gdk_pixbuf_get_width (Handle);
			}
		}

		public int Height {
			get {
				return gdk_pixbuf_get_height (Handle);
			}
		}

		public Pixbuf ScaleSimple (int dest_width, int dest_height, InterpType interp_type)
		{
			return GLib.Object.GetObject (gdk_pixbuf_scale_simple (Handle, dest_width, dest_height, interp_type), true) as Pixbuf;
		}

		public Pixbuf RotateSimple (PixbufRotation angle)
		{
			return GLib.Object.GetObject (gdk_pixbuf_rotate_simple (Handle, angle), true) as Pixbuf;
		}

		/// <summary>
		/// A copy turned as its EXIF orientation says, or this pixbuf itself when it has none.
		/// </summary>
		public Pixbuf ApplyEmbeddedOrientation ()
		{
			return GLib.Object.GetObject (gdk_pixbuf_apply_embedded_orientation (Handle), true) as Pixbuf;
		}

		/// <summary>
		/// The image encoded in the format ("png", "jpeg"...).
		/// </summary>
		public byte[] SaveToBuffer (string type)
		{
			if (!gdk_pixbuf_save_to_bufferv (Handle, out IntPtr buffer, out UIntPtr size, type, null, null, out IntPtr error) || buffer == IntPtr.Zero)
				throw new GLib.GException (error);
			byte[] data = new byte [(int) size];
			Marshal.Copy (buffer, data, 0, data.Length);
			GLib.Marshaller.Free (buffer);
			return data;
		}

		[DllImport (Lib)]
		static extern bool gdk_pixbuf_save_to_bufferv (IntPtr pixbuf, out IntPtr buffer, out UIntPtr buffer_size, [MarshalAs (UnmanagedType.LPUTF8Str)] string type, string[] option_keys, string[] option_values, out IntPtr error);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_new_from_file ([MarshalAs (UnmanagedType.LPUTF8Str)] string filename, out IntPtr error);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_new_from_file_at_scale ([MarshalAs (UnmanagedType.LPUTF8Str)] string filename, int width, int height, bool preserve_aspect_ratio, out IntPtr error);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_new_from_stream_at_scale (IntPtr stream, int width, int height, bool preserve_aspect_ratio, IntPtr cancellable, out IntPtr error);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_new_from_bytes (IntPtr data, Colorspace colorspace, bool has_alpha, int bits_per_sample, int width, int height, int rowstride);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_get_file_info ([MarshalAs (UnmanagedType.LPUTF8Str)] string filename, out int width, out int height);

		[DllImport (Lib)]
		static extern int gdk_pixbuf_get_width (IntPtr pixbuf);

		[DllImport (Lib)]
		static extern int gdk_pixbuf_get_height (IntPtr pixbuf);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_scale_simple (IntPtr src, int dest_width, int dest_height, InterpType interp_type);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_rotate_simple (IntPtr src, PixbufRotation angle);

		[DllImport (Lib)]
		static extern IntPtr gdk_pixbuf_apply_embedded_orientation (IntPtr src);

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_bytes_new (byte[] data, UIntPtr size);

		[DllImport ("libglib-2.0.so.0")]
		static extern void g_bytes_unref (IntPtr bytes);

		[DllImport ("libgio-2.0.so.0")]
		static extern IntPtr g_memory_input_stream_new_from_bytes (IntPtr bytes);
	}
}
