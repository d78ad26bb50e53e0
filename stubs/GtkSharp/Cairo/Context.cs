// Stand-in for Mono.Cairo's Cairo.Context: the members the parts call, each calling libcairo's cairo_t.
using System;
using System.Runtime.InteropServices;

namespace Cairo {
	public class Context : IDisposable {
		const string Lib = "libcairo.so.2";

		public IntPtr Handle { get; private set; }

		/// <summary>
		/// Wraps a native cairo_t. With owner false the wrapper takes a reference of its own, so it
		/// always holds exactly one reference, which Dispose releases.
		/// </summary>
		public Context (IntPtr handle, bool owner)
		{
			Handle = owner ? handle : cairo_reference (handle);
		}

		public Context (Surface surface) : this (cairo_create (surface.Handle), true)
		{
		}

		~Context ()
		{
			Dispose ();
		}

		public void Dispose ()
		{
			if (Handle != IntPtr.Zero)
				cairo_destroy (Handle);
			Handle = IntPtr.Zero;
			GC.SuppressFinalize (this);
		}

		/// <summary>A new wrapper holding its own reference to the context's target surface.</summary>
		public Surface GetTarget ()
		{
			// Always a plain Surface in this stub, whereas Mono.Cairo's GetTarget returns the
			// subclass matching the surface type, such as ImageSurface.
			return new Surface (cairo_get_target (Handle), false);
		}

		public void Save () => cairo_save (Handle);
		public void Restore () => cairo_restore (Handle);

		/// <summary>
		/// Operator and LineWidth can only be set in this stub; Mono.Cairo's can also be read.
		/// </summary>
		public Operator Operator { set => cairo_set_operator (Handle, value); }
		public double LineWidth { set => cairo_set_line_width (Handle, value); }

		public Color Color { set => SetSourceRGBA (value.R, value.G, value.B, value.A); }
		public Pattern Pattern { set => cairo_set_source (Handle, value.Handle); }

		public void SetSourceRGB (double r, double g, double b) => cairo_set_source_rgb (Handle, r, g, b);
		public void SetSourceRGBA (double r, double g, double b, double a) => cairo_set_source_rgba (Handle, r, g, b, a);
		public void SetSourceSurface (Surface source, double x, double y) => cairo_set_source_surface (Handle, source.Handle, x, y);

		public void Translate (double tx, double ty) => cairo_translate (Handle, tx, ty);
		public void Scale (double sx, double sy) => cairo_scale (Handle, sx, sy);
		public void Rotate (double angle) => cairo_rotate (Handle, angle);

		public void NewPath () => cairo_new_path (Handle);
		public void NewSubPath () => cairo_new_sub_path (Handle);
		public void ClosePath () => cairo_close_path (Handle);
		public void MoveTo (double x, double y) => cairo_move_to (Handle, x, y);
		public void LineTo (double x, double y) => cairo_line_to (Handle, x, y);
		public void Arc (double xc, double yc, double radius, double angle1, double angle2) => cairo_arc (Handle, xc, yc, radius, angle1, angle2);
		public void Rectangle (double x, double y, double width, double height) => cairo_rectangle (Handle, x, y, width, height);

		public void Paint () => cairo_paint (Handle);
		public void Fill () => cairo_fill (Handle);
		public void FillPreserve () => cairo_fill_preserve (Handle);
		public void Stroke () => cairo_stroke (Handle);
		public void StrokePreserve () => cairo_stroke_preserve (Handle);
		public void Clip () => cairo_clip (Handle);

		public void SelectFontFace (string family, FontSlant slant, FontWeight weight) => cairo_select_font_face (Handle, family, slant, weight);
		public void SetFontSize (double size) => cairo_set_font_size (Handle, size);
		public void ShowText (string text) => cairo_show_text (Handle, text);

		[DllImport (Lib)] static extern IntPtr cairo_create (IntPtr target);
		[DllImport (Lib)] static extern IntPtr cairo_reference (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_destroy (IntPtr cr);
		[DllImport (Lib)] static extern IntPtr cairo_get_target (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_save (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_restore (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_set_operator (IntPtr cr, Operator op);
		[DllImport (Lib)] static extern void cairo_set_line_width (IntPtr cr, double width);
		[DllImport (Lib)] static extern void cairo_set_source (IntPtr cr, IntPtr pattern);
		[DllImport (Lib)] static extern void cairo_set_source_rgb (IntPtr cr, double r, double g, double b);
		[DllImport (Lib)] static extern void cairo_set_source_rgba (IntPtr cr, double r, double g, double b, double a);
		[DllImport (Lib)] static extern void cairo_set_source_surface (IntPtr cr, IntPtr surface, double x, double y);
		[DllImport (Lib)] static extern void cairo_translate (IntPtr cr, double tx, double ty);
		[DllImport (Lib)] static extern void cairo_scale (IntPtr cr, double sx, double sy);
		[DllImport (Lib)] static extern void cairo_rotate (IntPtr cr, double angle);
		[DllImport (Lib)] static extern void cairo_new_path (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_new_sub_path (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_close_path (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_move_to (IntPtr cr, double x, double y);
		[DllImport (Lib)] static extern void cairo_line_to (IntPtr cr, double x, double y);
		[DllImport (Lib)] static extern void cairo_arc (IntPtr cr, double xc, double yc, double radius, double angle1, double angle2);
		[DllImport (Lib)] static extern void cairo_rectangle (IntPtr cr, double x, double y, double width, double height);
		[DllImport (Lib)] static extern void cairo_paint (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_fill (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_fill_preserve (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_stroke (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_stroke_preserve (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_clip (IntPtr cr);
		[DllImport (Lib)] static extern void cairo_select_font_face (IntPtr cr, [MarshalAs (UnmanagedType.LPUTF8Str)] string family, FontSlant slant, FontWeight weight);
		[DllImport (Lib)] static extern void cairo_set_font_size (IntPtr cr, double size);
		[DllImport (Lib)] static extern void cairo_show_text (IntPtr cr, [MarshalAs (UnmanagedType.LPUTF8Str)] string utf8);
	}
}
