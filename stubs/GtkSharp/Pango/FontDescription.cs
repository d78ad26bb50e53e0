// Stand-in for the binding's Pango.FontDescription (see GtkSharp.csproj): a PangoFontDescription.
namespace Pango {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A font request (family, style, weight, size). The wrapper that owns the struct frees it.
	/// </summary>
	public class FontDescription : GLib.Opaque {

		const string Lib = "libpango-1.0.so.0";

		public FontDescription (IntPtr raw) : base (raw) {}

		/// <summary>
		/// Parses a description such as "Sans Bold 12".
		/// </summary>
		public static FontDescription FromString (string str)
		{
			return (FontDescription) GLib.Opaque.GetOpaque (pango_font_description_from_string (str), typeof (FontDescription), true);
		}

		/// <summary>
		/// The size in points times Scale.PangoScale.
		/// </summary>
		public int Size {
			get {
				return pango_font_description_get_size (Handle);
			}
			set {
				pango_font_description_set_size (Handle, value);
			}
		}

		/// <summary>
		/// The family list, such as "Sans", or null when the description names none.
		/// </summary>
		public string Family {
			get {
				return Marshal.PtrToStringUTF8 (pango_font_description_get_family (Handle));
			}
		}

		public Weight Weight {
			get {
				return pango_font_description_get_weight (Handle);
			}
		}

		public Style Style {
			get {
				return pango_font_description_get_style (Handle);
			}
		}

		protected override void Free (IntPtr raw)
		{
			pango_font_description_free (raw);
		}

		// Freeing only releases memory, which is safe on the GC thread.
		~FontDescription ()
		{
			if (Owned)
				pango_font_description_free (Handle);
		}

		[DllImport (Lib)]
		static extern IntPtr pango_font_description_from_string ([MarshalAs (UnmanagedType.LPUTF8Str)] string str);

		[DllImport (Lib)]
		static extern int pango_font_description_get_size (IntPtr desc);

		[DllImport (Lib)]
		static extern void pango_font_description_set_size (IntPtr desc, int size);

		[DllImport (Lib)]
		static extern IntPtr pango_font_description_get_family (IntPtr desc);

		[DllImport (Lib)]
		static extern Weight pango_font_description_get_weight (IntPtr desc);

		[DllImport (Lib)]
		static extern Style pango_font_description_get_style (IntPtr desc);

		[DllImport (Lib)]
		static extern void pango_font_description_free (IntPtr desc);
	}
}
