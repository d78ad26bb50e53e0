/*
 * Checks gradient colour-stop arrays and copies native blocks of consecutive ColorStop structs
 * into managed arrays.
 */
namespace Gsk
{
    using System;
    using System.Runtime.InteropServices;

    internal static class ColorStopArray
    {
        public static ColorStop[] Check(ColorStop[] stops)
        {
            if (stops == null)
                throw new ArgumentNullException("color_stops");
            // Empty and single-stop arrays both throw here.
            if (stops.Length < 2)
                throw new ArgumentException("a gradient needs at least two colour stops", "color_stops");
            return stops;
        }

        public static ColorStop[] Read(IntPtr raw, ulong count)
        {
            // A null pointer or zero count yields an empty array, not an error.
            if (raw == IntPtr.Zero || count == 0)
                return new ColorStop[0];
            ColorStop[] stops = new ColorStop[count];
            int size = Marshal.SizeOf<ColorStop>();
            for (ulong i = 0; i < count; i++)
                stops[i] = Marshal.PtrToStructure<ColorStop>(raw + (int)((long)i * size));
            return stops;
        }
    }
}
