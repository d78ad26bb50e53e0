/*
 * Shows a native file chooser for opening a file, saving one or picking a folder, by calling GTK
 * 4, GIO, GObject and GLib C functions directly. The three public methods differ only in the
 * chooser action and the starting name. All of them go through Choose, which builds the dialog and
 * adds Cancel and OK buttons. It then presets the folder, name and filters, runs the dialog and
 * turns the chosen file into a path. Each method returns false when the user cancels or no path
 * comes back.
 */
using System;
using System.Runtime.InteropServices;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.OS
{
	/// <summary>A named set of file masks ("*.png") a file chooser offers.</summary>
	public class FileChooserFilter
	{
		public string Name { get; set; }

		/// <summary>
		/// Empty rather than null by default; Choose also treats null as empty.
		/// </summary>
		public string [] FileMasks { get; set; } = new string [0];
	}

	public partial class OSIntegration
	{
		/// <summary>
		/// Passed unchanged as the chooser's action: open, save, select folder.
		/// </summary>
		private const int ActionOpen = 0;
		private const int ActionSave = 1;
		private const int ActionSelectFolder = 2;

		/// <summary>Asks for a folder, starting at the given one; false when cancelled.</summary>
		public bool ChooseFolder (string title, string currentFolder, out string folder)
		{
			return Choose (title, ActionSelectFolder, currentFolder, null, out folder);
		}

		/// <summary>Asks for an existing file, starting in the given folder; false when cancelled.</summary>
		public bool ChooseFileForOpen (string title, string currentFolder, out string file, params FileChooserFilter [] filters)
		{
			return Choose (title, ActionOpen, currentFolder, filters, out file);
		}

		/// <summary>Asks for a file to write, starting in the given folder with the given name; false when cancelled.</summary>
		public bool ChooseFileForSave (string title, string currentFolder, string currentName, out string file, params FileChooserFilter [] filters)
		{
			return Choose (title, ActionSave, currentFolder, filters, out file, currentName);
		}

		private static bool Choose (string title, int action, string currentFolder, FileChooserFilter [] filters, out string path, string currentName = null)
		{
			path = null;
			// Zero when there is no main form or window, which gives a chooser with no parent.
			IntPtr parent = PresentationDomain.MainForm?.Window?.Handle ?? IntPtr.Zero;
			// GetObject wraps the native dialog so the managed Dialog calls below can be used on
			// it.
			Dialog dialog = (Dialog) GLib.Object.GetObject (gtk_file_chooser_dialog_new (title, parent, action, IntPtr.Zero));
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Accept);
			// A folder that doesn't exist is ignored, and the chooser opens wherever it would
			// otherwise.
			if (!string.IsNullOrEmpty (currentFolder) && System.IO.Directory.Exists (currentFolder)) {
				IntPtr folder = g_file_new_for_path (currentFolder);
				gtk_file_chooser_set_current_folder (dialog.Handle, folder, IntPtr.Zero);
				// The GFile created above is released once the chooser has been given it.
				g_object_unref (folder);
			}
			if (!string.IsNullOrEmpty (currentName))
				gtk_file_chooser_set_current_name (dialog.Handle, currentName);
			// Null filter arrays, null filters and null mask arrays are all skipped.
			foreach (FileChooserFilter filter in filters ?? new FileChooserFilter [0]) {
				if (filter == null)
					continue;
				IntPtr gtkFilter = gtk_file_filter_new ();
				gtk_file_filter_set_name (gtkFilter, filter.Name);
				foreach (string mask in filter.FileMasks ?? new string [0])
					gtk_file_filter_add_pattern (gtkFilter, mask);
				gtk_file_chooser_add_filter (dialog.Handle, gtkFilter);
			}
			try {
				if (dialog.Run () != ResponseType.Accept)
					return false;
				IntPtr file = gtk_file_chooser_get_file (dialog.Handle);
				if (file == IntPtr.Zero)
					return false;
				// g_file_get_path returns a newly allocated string that must be freed with g_free.
				// The GFile returned by the chooser is released as well.
				IntPtr raw = g_file_get_path (file);
				path = Marshal.PtrToStringUTF8 (raw);
				g_free (raw);
				g_object_unref (file);
				return !string.IsNullOrEmpty (path);
			} finally {
				// Runs on every exit, cancel included, so the dialog never outlives the call.
				dialog.Destroy ();
			}
		}

		[DllImport ("libgtk-4.so.1")] static extern IntPtr gtk_file_chooser_dialog_new ([MarshalAs (UnmanagedType.LPUTF8Str)] string title, IntPtr parent, int action, IntPtr firstButtonText);
		[DllImport ("libgtk-4.so.1")] static extern bool gtk_file_chooser_set_current_folder (IntPtr chooser, IntPtr file, IntPtr error);
		[DllImport ("libgtk-4.so.1")] static extern IntPtr gtk_file_chooser_get_file (IntPtr chooser);
		[DllImport ("libgtk-4.so.1")] static extern void gtk_file_chooser_set_current_name (IntPtr chooser, [MarshalAs (UnmanagedType.LPUTF8Str)] string name);
		[DllImport ("libgtk-4.so.1")] static extern void gtk_file_chooser_add_filter (IntPtr chooser, IntPtr filter);
		[DllImport ("libgtk-4.so.1")] static extern IntPtr gtk_file_filter_new ();
		[DllImport ("libgtk-4.so.1")] static extern void gtk_file_filter_set_name (IntPtr filter, [MarshalAs (UnmanagedType.LPUTF8Str)] string name);
		[DllImport ("libgtk-4.so.1")] static extern void gtk_file_filter_add_pattern (IntPtr filter, [MarshalAs (UnmanagedType.LPUTF8Str)] string pattern);
		[DllImport ("libgio-2.0.so.0")] static extern IntPtr g_file_new_for_path ([MarshalAs (UnmanagedType.LPUTF8Str)] string path);
		[DllImport ("libgio-2.0.so.0")] static extern IntPtr g_file_get_path (IntPtr file);
		[DllImport ("libgobject-2.0.so.0")] static extern void g_object_unref (IntPtr obj);
		[DllImport ("libglib-2.0.so.0")] static extern void g_free (IntPtr mem);
	}
}
