// Stand-in for the binding's Pango.Layout (see GtkSharp.csproj): a PangoLayout.
namespace Pango {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A paragraph of text laid out in one font; widths are in Pango units (Scale.PangoScale per pixel).
	/// </summary>
	public class Layout : GLib.Object {

		const string Lib = "libpango-1.0.so.0";

		public Layout (IntPtr raw) : base (raw) {}

		public void SetText (string text)
		{
			pango_layout_set_text (Handle, text, -1);
		}

		/// <summary>
		/// Sets the text and its attributes from Pango markup.
		/// </summary>
		public void SetMarkup (string markup)
		{
			pango_layout_set_markup (Handle, markup, -1);
		}

		/// <summary>
		/// The layout's font; the layout keeps a copy of what is set, and a copy of it is returned.
		/// </summary>
		public FontDescription FontDescription {
			get {
				return (FontDescription) GLib.Opaque.GetOpaque (pango_font_description_copy (pango_layout_get_font_description (Handle)), typeof (FontDescription), true);
			}
			set {
				pango_layout_set_font_description (Handle, value == null ? IntPtr.Zero : value.Handle);
			}
		}

		/// <summary>
		/// The width lines wrap or ellipsize at, -1 for none.
		/// </summary>
		public int Width {
			get {
				return pango_layout_get_width (Handle);
			}
			set {
				pango_layout_set_width (Handle, value);
			}
		}

		public Alignment Alignment {
			get {
				return pango_layout_get_alignment (Handle);
			}
			set {
				pango_layout_set_alignment (Handle, value);
			}
		}

		public EllipsizeMode Ellipsize {
			get {
				return pango_layout_get_ellipsize (Handle);
			}
			set {
				pango_layout_set_ellipsize (Handle, value);
			}
		}

		public WrapMode Wrap {
			get {
				return pango_layout_get_wrap (Handle);
			}
			set {
				pango_layout_set_wrap (Handle, value);
			}
		}

		/// <summary>
		/// The size of the laid out text in device pixels.
		/// </summary>
		public void GetPixelSize (out int width, out int height)
		{
			pango_layout_get_pixel_size (Handle, out width, out height);
		}

		[DllImport (Lib)]
		static extern void pango_layout_set_text (IntPtr layout, [MarshalAs (UnmanagedType.LPUTF8Str)] string text, int length);

		[DllImport (Lib)]
		static extern void pango_layout_set_markup (IntPtr layout, [MarshalAs (UnmanagedType.LPUTF8Str)] string markup, int length);

		[DllImport (Lib)]
		static extern IntPtr pango_layout_get_font_description (IntPtr layout);

		[DllImport (Lib)]
		static extern void pango_layout_set_font_description (IntPtr layout, IntPtr desc);

		[DllImport (Lib)]
		static extern IntPtr pango_font_description_copy (IntPtr desc);

		[DllImport (Lib)]
		static extern int pango_layout_get_width (IntPtr layout);

		[DllImport (Lib)]
		static extern void pango_layout_set_width (IntPtr layout, int width);

		[DllImport (Lib)]
		static extern Alignment pango_layout_get_alignment (IntPtr layout);

		[DllImport (Lib)]
		static extern void pango_layout_set_alignment (IntPtr layout, Alignment alignment);

		[DllImport (Lib)]
		static extern EllipsizeMode pango_layout_get_ellipsize (IntPtr layout);

		[DllImport (Lib)]
		static extern void pango_layout_set_ellipsize (IntPtr layout, EllipsizeMode ellipsize);

		[DllImport (Lib)]
		static extern WrapMode pango_layout_get_wrap (IntPtr layout);

		[DllImport (Lib)]
		static extern void pango_layout_set_wrap (IntPtr layout, WrapMode wrap);

		[DllImport (Lib)]
		static extern void pango_layout_get_pixel_size (IntPtr layout, out int width, out int height);
	}
}
