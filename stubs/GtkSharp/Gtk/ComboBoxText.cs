// Stand-in for the binding's Gtk.ComboBoxText (see GtkSharp.csproj): a GtkComboBoxText of texts with ids.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class ComboBoxText : Widget {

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

		/// <summary>
		/// The index of the active entry, -1 for none.
		/// </summary>
		public int Active {
			get { return gtk_combo_box_get_active (Handle); }
			set { gtk_combo_box_set_active (Handle, value); }
		}

		/// <summary>
		/// The id of the active entry; setting an id no entry has leaves none active.
		/// </summary>
		public string ActiveId {
			get { return GLib.Marshaller.Utf8PtrToString (gtk_combo_box_get_active_id (Handle)); }
			set { gtk_combo_box_set_active_id (Handle, value); }
		}

		public string ActiveText {
			get { return GLib.Marshaller.PtrToStringGFree (gtk_combo_box_text_get_active_text (Handle)); }
		}

		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string id, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_insert_text (IntPtr combo_box, int position, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append_text (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_remove_all (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_get_active_text (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern int gtk_combo_box_get_active (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_set_active (IntPtr combo_box, int index);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_get_active_id (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern bool gtk_combo_box_set_active_id (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string active_id);
	}
}
