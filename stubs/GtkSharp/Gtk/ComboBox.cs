// Stand-in for the binding's Gtk.ComboBox (see GtkSharp.csproj): a combo box with an entry, its list of texts.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class ComboBox : Widget {

		public ComboBox (IntPtr raw) : base (raw) {}

		/// <summary>A combo box whose entry takes any text, its list offering texts.</summary>
		public static ComboBox NewWithEntry ()
		{
			return new ComboBox (gtk_combo_box_text_new_with_entry ());
		}

		/// <summary>The entry of a combo box made with one.</summary>
		public Entry Entry {
			get { return GetObject (gtk_combo_box_get_child (Handle)) as Entry; }
		}

		public void AppendText (string text)
		{
			gtk_combo_box_text_append_text (Handle, text);
		}

		public void RemoveAll ()
		{
			gtk_combo_box_text_remove_all (Handle);
		}

		public int Active {
			get { return gtk_combo_box_get_active (Handle); }
			set { gtk_combo_box_set_active (Handle, value); }
		}

		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_new_with_entry ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_get_child (IntPtr combo);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append_text (IntPtr combo, string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_remove_all (IntPtr combo);
		[DllImport (Libs.Gtk)] static extern int gtk_combo_box_get_active (IntPtr combo);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_set_active (IntPtr combo, int index);
	}

	/// <summary>The settings of a print job (a GtkPrintSettings).</summary>
	public partial class PrintSettings : GLib.Object {

		public PrintSettings (IntPtr raw) : base (raw) {}

		public PrintSettings () : base (gtk_print_settings_new ()) {}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_settings_new ();
	}
}
