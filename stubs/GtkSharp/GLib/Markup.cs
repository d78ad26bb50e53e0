// Stand-in for the binding's GLib.Markup (see GtkSharp.csproj): text made safe for Pango markup.
namespace GLib {

	using System;
	using System.Runtime.InteropServices;

	public static class Markup {

		/// <summary>
		/// text with &lt;, &gt;, &amp; and quotes escaped, through g_markup_escape_text.
		/// </summary>
		public static string EscapeText (string text)
		{
			return Marshaller.PtrToStringGFree (g_markup_escape_text (text ?? string.Empty, -1));
		}

		[DllImport ("libglib-2.0.so.0")]
		static extern IntPtr g_markup_escape_text ([MarshalAs (UnmanagedType.LPUTF8Str)] string text, IntPtr length);
	}
}
