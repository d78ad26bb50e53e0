// Stand-in for the binding's Gtk.Image and Gtk.Picture (see GtkSharp.csproj): GtkImage (an icon-sized image) and
// GtkPicture (an image at its own size, fitted to the space given).
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Image : Widget {

		public Image (IntPtr raw) : base (raw) {}

		public Image ()
		{
			if (GetType () == typeof (Image))
				Raw = gtk_image_new ();
			else
				CreateNativeObject ();
		}

		public Image (Gdk.Pixbuf pixbuf) : this ()
		{
			Pixbuf = pixbuf;
		}

		/// <summary>
		/// The image in the file filename; a missing or unreadable file shows a broken-image icon.
		/// </summary>
		public Image (string filename) : this ()
		{
			gtk_image_set_from_file (Handle, filename);
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_image_get_type ());
			}
		}

		Gdk.Pixbuf pixbuf;

		/// <summary>
		/// The pixbuf shown at its own size, as GTK 3 showed it (GTK 4 shows it at the icon size); GTK 4 keeps none,
		/// so it is the one last set.
		/// </summary>
		public Gdk.Pixbuf Pixbuf {
			get { return pixbuf; }
			set {
				pixbuf = value;
				gtk_image_set_from_pixbuf (Handle, value == null ? IntPtr.Zero : value.Handle);
				if (value != null)
					PixelSize = Math.Max (value.Width, value.Height);
			}
		}

		public Gdk.IPaintable Paintable {
			get { return GetObject (gtk_image_get_paintable (Handle)) as Gdk.IPaintable; }
			set { gtk_image_set_from_paintable (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		/// <summary>The icon of the theme shown.</summary>
		public string IconName {
			get { return GetProperty<string> ("icon-name"); }
			set { SetProperty ("icon-name", value); }
		}

		public int PixelSize {
			get { return GetProperty<int> ("pixel-size"); }
			set { SetProperty ("pixel-size", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_image_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_image_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_image_set_from_file (IntPtr image, [MarshalAs (UnmanagedType.LPUTF8Str)] string filename);
		[DllImport (Libs.Gtk)] static extern void gtk_image_set_from_pixbuf (IntPtr image, IntPtr pixbuf);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_image_get_paintable (IntPtr image);
		[DllImport (Libs.Gtk)] static extern void gtk_image_set_from_paintable (IntPtr image, IntPtr paintable);
	}

	public class Picture : Widget {

		public Picture (IntPtr raw) : base (raw) {}

		public Picture ()
		{
			if (GetType () == typeof (Picture))
				Raw = gtk_picture_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_picture_get_type ());
			}
		}

		public Gdk.IPaintable Paintable {
			get { return GetObject (gtk_picture_get_paintable (Handle)) as Gdk.IPaintable; }
			set { gtk_picture_set_paintable (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		/// <summary>GTK 4's picture has no pixel size (an image's): the square it asks for, the picture fitted in it.</summary>
		public int PixelSize {
			get { return WidthRequest; }
			set { SetSizeRequest (value, value); }
		}

		/// <summary>
		/// Shows a pixbuf (GTK makes a texture of it).
		/// </summary>
		public Gdk.Pixbuf Pixbuf {
			set { gtk_picture_set_pixbuf (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		public ContentFit ContentFit {
			get { return GetProperty<ContentFit> ("content-fit"); }
			set { SetProperty ("content-fit", value); }
		}

		/// <summary>
		/// Whether the picture may be drawn smaller than its own size.
		/// </summary>
		public bool CanShrink {
			get { return GetProperty<bool> ("can-shrink"); }
			set { SetProperty ("can-shrink", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_picture_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_picture_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_picture_get_paintable (IntPtr self);
		[DllImport (Libs.Gtk)] static extern void gtk_picture_set_paintable (IntPtr self, IntPtr paintable);
		[DllImport (Libs.Gtk)] static extern void gtk_picture_set_pixbuf (IntPtr self, IntPtr pixbuf);
	}
}
