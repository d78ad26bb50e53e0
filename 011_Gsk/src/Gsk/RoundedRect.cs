namespace Gsk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A GskRoundedRect: the bounds, then the width and height of each corner's ellipse in Corner order
	/// (top left, top right, bottom right, bottom left).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RoundedRect {
		public float X;
		public float Y;
		public float Width;
		public float Height;
		public float TopLeftWidth;
		public float TopLeftHeight;
		public float TopRightWidth;
		public float TopRightHeight;
		public float BottomRightWidth;
		public float BottomRightHeight;
		public float BottomLeftWidth;
		public float BottomLeftHeight;

		public static RoundedRect New (IntPtr raw)
		{
			return raw == IntPtr.Zero ? new RoundedRect () : Marshal.PtrToStructure<RoundedRect> (raw);
		}
	}
}
