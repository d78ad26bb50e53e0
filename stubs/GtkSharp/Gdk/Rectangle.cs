// Stand-in for the binding's Gdk.Rectangle (see GtkSharp.csproj): a GdkRectangle.
namespace Gdk {

	using System.Runtime.InteropServices;

	/// <summary>
	/// Laid out as GdkRectangle, so native calls fill it in place.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
	public struct Rectangle {

		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle (int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// The last row inside the rectangle.
		/// </summary>
		public int Bottom {
			get {
				return Y + Height - 1;
			}
		}
	}
}
