using System;
using System.Runtime.InteropServices;
using Gdk;

namespace Warehouse.Component
{
	public static class SurfaceExtensions
	{
		/// <summary>
		/// A new image of the surface's <paramref name="width"/> x <paramref name="height"/> pixels scaled by the
		/// zooms: nearest neighbour (sharp module edges) for <see cref="InterpType.Nearest"/>, else Cairo's smooth scaling.
		/// </summary>
		public static Cairo.Surface ScaleSmooth (this Cairo.Surface source, int width, int height, double zoomX, double zoomY, InterpType interp)
		{
			int newWidth = Math.Max (1, (int) Math.Round (width * zoomX));
			int newHeight = Math.Max (1, (int) Math.Round (height * zoomY));
			var scaled = new Cairo.ImageSurface (Cairo.Format.ARGB32, newWidth, newHeight);
			if (interp == InterpType.Nearest && source is Cairo.ImageSurface image) {
				image.Flush ();
				byte [] from = image.Data;
				int fromStride = image.Stride, toStride = scaled.Stride;
				byte [] to = new byte [toStride * newHeight];
				for (int y = 0; y < newHeight; y++) {
					int sy = Math.Min (height - 1, (int) (y / zoomY));
					for (int x = 0; x < newWidth; x++) {
						int sx = Math.Min (width - 1, (int) (x / zoomX));
						Array.Copy (from, sy * fromStride + sx * 4, to, y * toStride + x * 4, 4);
					}
				}
				Marshal.Copy (to, 0, scaled.DataPtr, to.Length);
				scaled.MarkDirty ();
				return scaled;
			}
			using (var cr = new Cairo.Context (scaled)) {
				cr.Scale (zoomX, zoomY);
				cr.SetSourceSurface (source, 0, 0);
				cr.Paint ();
			}
			scaled.Flush ();
			return scaled;
		}
	}
}
