// Stand-in for the binding's Gdk.RGBA (see GtkSharp.csproj): a GdkRGBA colour.
namespace Gdk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Four floats from 0 to 1, laid out as GdkRGBA, so it can be embedded in other native structs.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
	public struct RGBA {

		public float Red;
		public float Green;
		public float Blue;
		public float Alpha;

		public static RGBA New (IntPtr raw)
		{
			return raw == IntPtr.Zero ? new RGBA () : Marshal.PtrToStructure<RGBA> (raw);
		}
	}
}
