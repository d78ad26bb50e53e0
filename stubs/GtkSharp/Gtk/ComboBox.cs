// Stand-in for the binding's Gtk.ComboBox (see GtkSharp.csproj): GtkComboBox, with GTK 3 era Load, SetSelection and
// GetSelectedValue over a list of objects (their key and text read by property name); the entries need a
// GtkComboBoxText underneath (a .ui layout declares one).
namespace Gtk {

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	public class ComboBox : Widget {

		readonly List<object> keys = new List<object> ();

		public ComboBox (IntPtr raw) : base (raw) {}

		/// <summary>
		/// A combo box of texts (a GtkComboBoxText); a subclass makes its own.
		/// </summary>
		public ComboBox ()
		{
			if (GetType () == typeof (ComboBox))
				Raw = gtk_combo_box_text_new ();
		}

		/// <summary>A combo box offering the texts (GTK 3's ComboBox (string[])).</summary>
		public ComboBox (string [] entries) : this (gtk_combo_box_text_new ())
		{
			foreach (string entry in entries)
				AppendText (entry);
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_combo_box_get_type ());
			}
		}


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

		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		/// <summary>
		/// Fills the entries from the items: each shows its valueMember property and stands for its keyMember
		/// property. The first entry is made active when activateFirst.
		/// </summary>
		public void Load (IEnumerable items, string keyMember, string valueMember, bool activateFirst = false)
		{
			gtk_combo_box_text_remove_all (Handle);
			keys.Clear ();
			foreach (object item in items) {
				// A pair's members are its Key and Value whatever names the caller gives them; an item
				// without them (a text, no members named) is its own key and value.
				Type type = item.GetType ();
				bool pair = type.IsGenericType && type.GetGenericTypeDefinition () == typeof (KeyValuePair<,>);
				System.Reflection.PropertyInfo key = (pair || keyMember == null ? null : type.GetProperty (keyMember)) ?? type.GetProperty ("Key");
				System.Reflection.PropertyInfo value = (pair || valueMember == null ? null : type.GetProperty (valueMember)) ?? type.GetProperty ("Value");
				keys.Add (key != null ? key.GetValue (item) : item);
				gtk_combo_box_text_append (Handle, null, Convert.ToString (value != null ? value.GetValue (item) : item));
			}
			if (activateFirst && keys.Count > 0)
				Active = 0;
		}

		/// <summary>
		/// Fills the entries from the items and makes the one of the key active.
		/// </summary>
		public void Load (IEnumerable items, string keyMember, string valueMember, object selectedKey)
		{
			Load (items, keyMember, valueMember, false);
			SetSelection (selectedKey);
		}

		/// <summary>
		/// The index of the active entry, -1 for none.
		/// </summary>
		public int GetSelection ()
		{
			return Active;
		}

		/// <summary>
		/// Makes the entry of the key active; an item of the list given to Load stands for its own key. A combo not
		/// filled by Load (its texts appended) takes an index, as the core's ComboBoxText extension does.
		/// </summary>
		public void SetSelection (object key)
		{
			if (keys.Count == 0 && key is int position) { Active = position; return; }
			int index = keys.FindIndex (k => Equals (k, key) || (key != null && k != null && key.GetType ().GetProperty ("Key")?.GetValue (key)?.Equals (k) == true));
			if (index < 0 && key != null)
				index = keys.FindIndex (k => k != null && Convert.ToString (k) == Convert.ToString (key));
			Active = index;
		}

		/// <summary>
		/// The key of the active entry, null for none.
		/// </summary>
		public object GetSelectedValue ()
		{
			int index = Active;
			return index >= 0 && index < keys.Count ? keys [index] : null;
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_new_with_entry ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_text_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_get_child (IntPtr combo);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append_text (IntPtr combo, string text);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_get_type ();
		[DllImport (Libs.Gtk)] static extern int gtk_combo_box_get_active (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_set_active (IntPtr combo_box, int index);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_combo_box_get_active_id (IntPtr combo_box);
		[DllImport (Libs.Gtk)] static extern bool gtk_combo_box_set_active_id (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string active_id);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_append (IntPtr combo_box, [MarshalAs (UnmanagedType.LPUTF8Str)] string id, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern void gtk_combo_box_text_remove_all (IntPtr combo_box);
	}

	/// <summary>
	/// Stand-in for Gtk.EntryCompletion: the list an entry proposes from.
	/// </summary>
	public class EntryCompletion : GLib.Object {

		public EntryCompletion (IntPtr raw) : base (raw) {}

		public EntryCompletion () : base (gtk_entry_completion_new ()) {}

		/// <summary>
		/// The model proposed from; a GtkListStore is handed to GTK, whose column <see cref="TextColumn"/> is matched.
		/// </summary>
		public ITreeModel Model {
			get { return model; }
			set {
				model = value;
				gtk_entry_completion_set_model (Handle, (value as GLib.Object)?.Handle ?? IntPtr.Zero);
			}
		}

		ITreeModel model;

		public int TextColumn {
			get { return gtk_entry_completion_get_text_column (Handle); }
			set { gtk_entry_completion_set_text_column (Handle, value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_entry_completion_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_entry_completion_set_model (IntPtr completion, IntPtr model);
		[DllImport (Libs.Gtk)] static extern int gtk_entry_completion_get_text_column (IntPtr completion);
		[DllImport (Libs.Gtk)] static extern void gtk_entry_completion_set_text_column (IntPtr completion, int column);
	}

	/// <summary>The settings of a print job (a GtkPrintSettings).</summary>
	public partial class PrintSettings : GLib.Object {

		public PrintSettings (IntPtr raw) : base (raw) {}

		public PrintSettings () : base (gtk_print_settings_new ()) {}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_print_settings_new ();
	}
}

namespace GLib {

	/// <summary>
	/// Marks a handler that runs before the default handler of its signal (the event controllers call
	/// every handler in the capture phase already).
	/// </summary>
	[System.AttributeUsage (System.AttributeTargets.Method)]
	public sealed class ConnectBeforeAttribute : System.Attribute {
	}
}
