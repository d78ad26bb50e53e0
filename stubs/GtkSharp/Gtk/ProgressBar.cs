/*
 * Wraps the GTK 4 calls for a progress bar, a spinner and a file chooser dialog, and adds static
 * helpers that set a chooser's folder and read its chosen file through GIO file objects, freeing
 * each native object they take.
 */
using System;
using System.Runtime.InteropServices;

namespace Gtk {

	/// <summary>
	/// Shows how far a task has got (gtk_progress_bar).
	/// </summary>
	public class ProgressBar : Widget {

		public ProgressBar (IntPtr raw) : base (raw) {}

		public ProgressBar ()
		{
			if (GetType () == typeof (ProgressBar))
				Raw = gtk_progress_bar_new ();
			else
				CreateNativeObject ();
		}

		/// <summary>The part done, from 0 to 1.</summary>
		public double Fraction {
			get { return gtk_progress_bar_get_fraction (Handle); }
			set { gtk_progress_bar_set_fraction (Handle, value); }
		}

		public string Text {
			get { return GetProperty<string> ("text"); }
			set { gtk_progress_bar_set_text (Handle, value); }
		}

		public bool ShowText {
			get { return GetProperty<bool> ("show-text"); }
			set { gtk_progress_bar_set_show_text (Handle, value); }
		}

		public void Pulse ()
		{
			gtk_progress_bar_pulse (Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_progress_bar_new ();
		[DllImport (Libs.Gtk)] static extern double gtk_progress_bar_get_fraction (IntPtr bar);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_set_fraction (IntPtr bar, double fraction);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_set_text (IntPtr bar, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_set_show_text (IntPtr bar, bool show);
		[DllImport (Libs.Gtk)] static extern void gtk_progress_bar_pulse (IntPtr bar);
	}

}

namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// An animation that shows something is going on (gtk_spinner).
	/// </summary>
	public class Spinner : Widget {

		public Spinner (IntPtr raw) : base (raw) {}

		public Spinner ()
		{
			if (GetType () == typeof (Spinner))
				Raw = gtk_spinner_new ();
			else
				CreateNativeObject ();
		}

		public bool Spinning {
			get { return GetProperty<bool> ("spinning"); }
			set { gtk_spinner_set_spinning (Handle, value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_spinner_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_spinner_set_spinning (IntPtr spinner, bool spinning);
	}

	/// <summary>
	/// Has no CreateFolder value, unlike the binding's FileChooserAction. The three members keep
	/// the numbering 0 to 2, and the constructor passes that number on as an int.
	/// </summary>
	public enum FileChooserAction {
		Open,
		Save,
		SelectFolder
	}

	/// <summary>
	/// A dialog asking for a file or folder (gtk_file_chooser_dialog), with the buttons given as
	/// text and response pairs.
	/// </summary>
	public class FileChooserDialog : Dialog {

		public FileChooserDialog (IntPtr raw) : base (raw) {}

		public FileChooserDialog (string title, Window parent, FileChooserAction action, params object [] buttons)
			: base (gtk_file_chooser_dialog_new (title, parent?.Handle ?? IntPtr.Zero, (int) action, IntPtr.Zero))
		{
			for (int i = 0; i + 1 < buttons.Length; i += 2)
				AddButton ((string) buttons [i], (ResponseType) buttons [i + 1]);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_file_chooser_dialog_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string title, IntPtr parent, int action, IntPtr first_button_text);
	}

	/// <summary>GTK 3's file chooser calls on GTK 4's GFile-based chooser.</summary>
	public static class FileChooserCompat {

		public static void SetCurrentFolder (Widget chooser, string folder)
		{
			if (string.IsNullOrEmpty (folder) || !System.IO.Directory.Exists (folder))
				return;
			IntPtr file = g_file_new_for_path (folder);
			gtk_file_chooser_set_current_folder (chooser.Handle, file, IntPtr.Zero);
			g_object_unref (file);
		}

		/// <summary>The path of the file or folder chosen; null when none.</summary>
		public static string GetFilename (Widget chooser)
		{
			IntPtr file = gtk_file_chooser_get_file (chooser.Handle);
			if (file == IntPtr.Zero)
				return null;
			IntPtr raw = g_file_get_path (file);
			string path = Marshal.PtrToStringUTF8 (raw);
			g_free (raw);
			g_object_unref (file);
			return path;
		}

		[DllImport (Libs.Gtk)] static extern bool gtk_file_chooser_set_current_folder (IntPtr chooser, IntPtr file, IntPtr error);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_file_chooser_get_file (IntPtr chooser);
		[DllImport ("libgio-2.0.so.0")] static extern IntPtr g_file_new_for_path ([MarshalAs (UnmanagedType.LPUTF8Str)] string path);
		[DllImport ("libgio-2.0.so.0")] static extern IntPtr g_file_get_path (IntPtr file);
		[DllImport ("libgobject-2.0.so.0")] static extern void g_object_unref (IntPtr obj);
		[DllImport ("libglib-2.0.so.0")] static extern void g_free (IntPtr mem);
	}
}
