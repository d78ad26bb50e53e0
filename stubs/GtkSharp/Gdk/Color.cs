// Stand-in for the binding's Gdk.Color (see GtkSharp.csproj): the GTK 3 GdkColor, which GTK 4 dropped.
namespace Gdk {

	/// <summary>
	/// Three 16-bit channels, as GdkColor had.
	/// </summary>
	public struct Color {

		public ushort Red;
		public ushort Green;
		public ushort Blue;

		/// <summary>
		/// From 8-bit channels: each byte fills both halves of its channel, so 255 gives 65535.
		/// </summary>
		public Color (byte r, byte g, byte b)
		{
			Red = (ushort) (r * 257);
			Green = (ushort) (g * 257);
			Blue = (ushort) (b * 257);
		}
	}
}
