/*
 * Declares a contract for producing a Gdk pixbuf image from a string.
 */
using System.Buffers;
using Cairo;
using Gdk;
using Point = System.Drawing.Point;

namespace LabelPrinting
{
    public interface IImageLoader
    {
        /// <summary>
        /// Each implementation decides how the string becomes an image.
        /// </summary>
        Gdk.Pixbuf LoadPixbuf(string text);
    }
}
