// Stand-in for the binding's Gdk.MemoryTexture (see GtkSharp.csproj): a GdkMemoryTexture.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	public class MemoryTexture : Texture {

		public MemoryTexture (IntPtr raw) : base (raw) {}

		/// <summary>
		/// A texture over pixel rows stride bytes apart in bytes, which it keeps a reference to.
		/// </summary>
		public MemoryTexture (int width, int height, MemoryFormat format, GLib.Bytes bytes, ulong stride)
			: base (gdk_memory_texture_new (width, height, format, bytes.Handle, new UIntPtr (stride))) {}

		[DllImport ("libgtk-4.so.1")]
		static extern IntPtr gdk_memory_texture_new (int width, int height, MemoryFormat format, IntPtr bytes, UIntPtr stride);
	}
}
