// Stand-in for the binding's Gtk.Label (see GtkSharp.csproj): a GtkLabel.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Label : Widget {

		public Label (IntPtr raw) : base (raw) {}

		public Label () : this ((string) null) {}

		public Label (string str)
		{
			if (GetType () == typeof (Label))
				Raw = gtk_label_new (str);
			else
				CreateNativeObject (new[] { "label" }, new object[] { str });
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_label_get_type ());
			}
		}

		/// <summary>
		/// The text shown, without markup; setting it turns markup off.
		/// </summary>
		public string Text {
			get { return GLib.Marshaller.Utf8PtrToString (gtk_label_get_text (Handle)); }
			set { gtk_label_set_text (Handle, value ?? string.Empty); }
		}

		public void SetText (string str)
		{
			Text = str;
		}

		/// <summary>
		/// The text as set, markup included when UseMarkup is on.
		/// </summary>
		public string LabelProp {
			get { return GLib.Marshaller.Utf8PtrToString (gtk_label_get_label (Handle)); }
			set { gtk_label_set_label (Handle, value ?? string.Empty); }
		}

		/// <summary>
		/// Pango markup: setting it parses the text and turns UseMarkup on.
		/// </summary>
		public string Markup {
			get { return LabelProp; }
			set { gtk_label_set_markup (Handle, value ?? string.Empty); }
		}

		public bool UseMarkup {
			get { return GetProperty<bool> ("use-markup"); }
			set { SetProperty ("use-markup", value); }
		}

		public float Xalign {
			get { return GetProperty<float> ("xalign"); }
			set { SetProperty ("xalign", value); }
		}

		public float Yalign {
			get { return GetProperty<float> ("yalign"); }
			set { SetProperty ("yalign", value); }
		}

		public bool Wrap {
			get { return GetProperty<bool> ("wrap"); }
			set { SetProperty ("wrap", value); }
		}

		public int WidthChars {
			get { return GetProperty<int> ("width-chars"); }
			set { SetProperty ("width-chars", value); }
		}

		public Pango.WrapMode LineWrapMode {
			get { return GetProperty<Pango.WrapMode> ("wrap-mode"); }
			set { SetProperty ("wrap-mode", value); }
		}

		public Pango.EllipsizeMode Ellipsize {
			get { return GetProperty<Pango.EllipsizeMode> ("ellipsize"); }
			set { SetProperty ("ellipsize", value); }
		}

		public Justification Justify {
			get { return GetProperty<Justification> ("justify"); }
			set { SetProperty ("justify", value); }
		}

		public bool Selectable {
			get { return GetProperty<bool> ("selectable"); }
			set { SetProperty ("selectable", value); }
		}

		/// <summary>The most lines an ellipsized, wrapped label shows; -1 for no limit.</summary>
		public int Lines {
			get { return GetProperty<int> ("lines"); }
			set { SetProperty ("lines", value); }
		}

		public int MaxWidthChars {
			get { return GetProperty<int> ("max-width-chars"); }
			set { SetProperty ("max-width-chars", value); }
		}

		/// <summary>The same as <see cref="LineWrapMode"/>, under GTK 4's name.</summary>
		public Pango.WrapMode WrapMode {
			get { return LineWrapMode; }
			set { LineWrapMode = value; }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_label_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_label_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string str);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_label_get_text (IntPtr label);
		[DllImport (Libs.Gtk)] static extern void gtk_label_set_text (IntPtr label, [MarshalAs (UnmanagedType.LPUTF8Str)] string str);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_label_get_label (IntPtr label);
		[DllImport (Libs.Gtk)] static extern void gtk_label_set_label (IntPtr label, [MarshalAs (UnmanagedType.LPUTF8Str)] string str);
		[DllImport (Libs.Gtk)] static extern void gtk_label_set_markup (IntPtr label, [MarshalAs (UnmanagedType.LPUTF8Str)] string str);
	}
}
