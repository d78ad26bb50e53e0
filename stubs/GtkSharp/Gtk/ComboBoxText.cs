// Stand-in for the binding's Gtk.ComboBoxText (see GtkSharp.csproj): a GtkComboBoxText of texts with ids.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class ComboBoxText : ComboBox {

		public ComboBoxText (IntPtr raw) : base (raw) {}

		public ComboBoxText ()
		{
			if (GetType () == typeof (ComboBoxText))
				Raw = gtk_combo_box_text_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_combo_box_text_get_type ());
			}
		}

		/// <summary>
		/// Adds an entry showing text, found again by id (which may be null).
		/// </summary>
		public void Append (string id, string text)
		{
			gtk_combo_box_text_append (Handle, id, text);
		}

		public void AppendText (string text)
		{
			gtk_combo_box_text_append_text (Handle, text);
		}

		/// <summary>
		/// Puts text in the list at position (-1 or past the end: last).
		/// </summary>
		public void InsertText (int position, string text)
		{
			gtk_combo_box_text_insert_text (Handle, position, text);
		}

		public void RemoveAll ()
		{
			gtk_combo_box_text_remove_all (Handle);
		}

		public string ActiveText {
			get { return GLib.Marshaller.PtrToStringGFree (gtk_combo_box_text_get_active_text (Handle)); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string id, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_insert_text (IntPtr combo_box, int position, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append_text (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_remove_all (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_get_active_text (IntPtr combo_box);
	}
}
