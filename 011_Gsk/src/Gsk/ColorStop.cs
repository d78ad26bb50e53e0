namespace Gsk {

	using System.Runtime.InteropServices;

	/// <summary>
	/// A GskColorStop: where along a gradient (0 to 1) the colour is reached.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ColorStop {
		public float Offset;
		public Gdk.RGBA Color;
	}
}
