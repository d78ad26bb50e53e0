// Stand-in for the binding's Gtk.Entry (see GtkSharp.csproj): a GtkEntry and its GtkEditable members.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class Entry : Widget {

		/// <summary>
		/// Where the text sits in the entry, 0 (start) to 1 (end).
		/// </summary>
		public float Xalign {
			get { return GetProperty<float> ("xalign"); }
			set { SetProperty ("xalign", value); }
		}

		public Entry (IntPtr raw) : base (raw) {}

		public Entry ()
		{
			if (GetType () == typeof (Entry))
				Raw = gtk_entry_new ();
			else
				CreateNativeObject ();
		}

		public bool HasFrame {
			get { return GetProperty<bool> ("has-frame"); }
			set { SetProperty ("has-frame", value); }
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_entry_get_type ());
			}
		}

		public string Text {
			get { return GLib.Marshaller.Utf8PtrToString (gtk_editable_get_text (Handle)); }
			set { gtk_editable_set_text (Handle, value ?? string.Empty); }
		}

		/// <summary>
		/// The cursor, as a character index.
		/// </summary>
		public int Position {
			get { return gtk_editable_get_position (Handle); }
			set { gtk_editable_set_position (Handle, value); }
		}

		/// <summary>
		/// The most characters the entry takes; 0 for no limit.
		/// </summary>
		public int MaxLength {
			get { return GetProperty<int> ("max-length"); }
			set { SetProperty ("max-length", value); }
		}

		/// <summary>The width the entry asks for, in characters (-1: its default).</summary>
		public int WidthChars {
			get { return GetProperty<int> ("width-chars"); }
			set { SetProperty ("width-chars", value); }
		}

		public int MaxWidthChars {
			get { return GetProperty<int> ("max-width-chars"); }
			set { SetProperty ("max-width-chars", value); }
		}

		public bool IsEditable {
			get { return GetProperty<bool> ("editable"); }
			set { SetProperty ("editable", value); }
		}

		/// <summary>
		/// False shows every character as InvisibleChar, for passwords.
		/// </summary>
		public bool Visibility {
			get { return GetProperty<bool> ("visibility"); }
			set { SetProperty ("visibility", value); }
		}

		public char InvisibleChar {
			get { return (char) GetProperty<uint> ("invisible-char"); }
			set { SetProperty ("invisible-char", (uint) value); }
		}

		/// <summary>
		/// Where the text sits when it is shorter than the entry, 0 (left) to 1 (right).
		/// </summary>
		public float Alignment {
			get { return gtk_entry_get_alignment (Handle); }
			set { gtk_entry_set_alignment (Handle, value); }
		}

		/// <summary>What the entry takes, for on-screen keyboards.</summary>
		public InputPurpose InputPurpose {
			get { return GetProperty<InputPurpose> ("input-purpose"); }
			set { SetProperty ("input-purpose", value); }
		}

		public string PlaceholderText {
			get { return GetProperty<string> ("placeholder-text"); }
			set { SetProperty ("placeholder-text", value); }
		}

		/// <summary>
		/// Whether the focus is in the entry (GTK 4 gives it to the text widget inside).
		/// </summary>
		public new bool HasFocus {
			get { return gtk_widget_get_focus_child (Handle) != IntPtr.Zero || base.HasFocus; }
		}

		/// <summary>
		/// GTK 3's name of <see cref="HasFocus"/>.
		/// </summary>
		public bool IsFocus {
			get { return HasFocus; }
		}

		/// <summary>
		/// The list the entry proposes completions from as it is typed in.
		/// </summary>
		public EntryCompletion Completion {
			get { return GetObject (gtk_entry_get_completion (Handle)) as EntryCompletion; }
			set { gtk_entry_set_completion (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_entry_get_completion (IntPtr entry);
		[DllImport (Libs.Gtk)] static extern void gtk_entry_set_completion (IntPtr entry, IntPtr completion);

		public Gdk.IPaintable SecondaryIconPaintable {
			get { return GetObject (gtk_entry_get_icon_paintable (Handle, EntryIconPosition.Secondary)) as Gdk.IPaintable; }
			set { gtk_entry_set_icon_from_paintable (Handle, EntryIconPosition.Secondary, value == null ? IntPtr.Zero : value.Handle); }
		}

		public bool SecondaryIconActivatable {
			get { return GetProperty<bool> ("secondary-icon-activatable"); }
			set { SetProperty ("secondary-icon-activatable", value); }
		}

		public bool SecondaryIconSensitive {
			get { return GetProperty<bool> ("secondary-icon-sensitive"); }
			set { SetProperty ("secondary-icon-sensitive", value); }
		}

		public string SecondaryIconTooltipText {
			get { return GetProperty<string> ("secondary-icon-tooltip-text"); }
			set { SetProperty ("secondary-icon-tooltip-text", value); }
		}

		/// <summary>
		/// Selects the characters from start_pos up to end_pos; equal positions just place the cursor.
		/// </summary>
		public void SelectRegion (int start_pos, int end_pos)
		{
			gtk_editable_select_region (Handle, start_pos, end_pos);
		}

		/// <summary>
		/// Emits activate, as Enter in the entry does (GTK 4's widget activation does not reach an entry).
		/// </summary>
		public new bool Activate ()
		{
			GLib.Value[] instance = { new GLib.Value (GLib.GType.LookupGType (GetType ()).Val, this) };
			g_signal_emitv (instance, g_signal_lookup ("activate", gtk_entry_get_type ()), 0, IntPtr.Zero);
			instance [0].Unset ();
			return true;
		}

		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		/// <summary>
		/// Enter pressed in the entry (or Activate called).
		/// </summary>
		public event EventHandler Activated {
			add { AddSignalHandler ("activate", value); }
			remove { RemoveSignalHandler ("activate", value); }
		}

		public event IconPressHandler IconPress {
			add { AddSignalHandler ("icon-press", value); }
			remove { RemoveSignalHandler ("icon-press", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_entry_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_entry_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_editable_get_text (IntPtr editable);
		[DllImport (Libs.Gtk)] static extern void gtk_editable_set_text (IntPtr editable, [MarshalAs (UnmanagedType.LPUTF8Str)] string text);
		[DllImport (Libs.Gtk)] static extern int gtk_editable_get_position (IntPtr editable);
		[DllImport (Libs.Gtk)] static extern void gtk_editable_set_position (IntPtr editable, int position);
		[DllImport (Libs.Gtk)] static extern void gtk_editable_select_region (IntPtr editable, int start_pos, int end_pos);
		[DllImport (Libs.Gtk)] static extern float gtk_entry_get_alignment (IntPtr entry);
		[DllImport (Libs.Gtk)] static extern void gtk_entry_set_alignment (IntPtr entry, float xalign);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_entry_get_icon_paintable (IntPtr entry, EntryIconPosition icon_pos);
		[DllImport (Libs.Gtk)] static extern void gtk_entry_set_icon_from_paintable (IntPtr entry, EntryIconPosition icon_pos, IntPtr paintable);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_widget_get_focus_child (IntPtr widget);
		[DllImport (Libs.GObject)] static extern uint g_signal_lookup ([MarshalAs (UnmanagedType.LPUTF8Str)] string name, IntPtr itype);
		[DllImport (Libs.GObject)] static extern void g_signal_emitv (GLib.Value[] instance_and_params, uint signal_id, uint detail, IntPtr return_value);
	}
}
