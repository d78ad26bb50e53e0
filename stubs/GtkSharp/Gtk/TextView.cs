// Stand-in for the binding's Gtk text view classes (see GtkSharp.csproj): GtkTextView, GtkTextBuffer, GtkTextMark
// and the GtkTextIter struct.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A position in a text buffer, laid out as GtkTextIter (80 bytes of private fields) so native calls fill
	/// and move it in place. It is valid until the buffer changes.
	/// </summary>
	[StructLayout (LayoutKind.Sequential, Size = 80)]
	public struct TextIter {

		IntPtr dummy1;

		/// <summary>
		/// Moves back one character; false at the start of the buffer.
		/// </summary>
		public bool BackwardChar ()
		{
			return gtk_text_iter_backward_char (ref this);
		}

		[DllImport (Libs.Gtk)] static extern bool gtk_text_iter_backward_char (ref TextIter iter);
	}

	public class TextMark : GLib.Object {

		public TextMark (IntPtr raw) : base (raw) {}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_text_mark_get_type ());
			}
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_mark_get_type ();
	}

	public class TextBuffer : GLib.Object {

		public TextBuffer (IntPtr raw) : base (raw) {}

		/// <summary>
		/// The text changed.
		/// </summary>
		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_text_buffer_get_type ());
			}
		}

		public string Text {
			get {
				TextIter start, end;
				gtk_text_buffer_get_bounds (Handle, out start, out end);
				return GLib.Marshaller.PtrToStringGFree (gtk_text_buffer_get_text (Handle, ref start, ref end, false));
			}
			set { gtk_text_buffer_set_text (Handle, value ?? string.Empty, -1); }
		}

		/// <summary>
		/// The end of the text.
		/// </summary>
		public TextIter EndIter {
			get {
				TextIter end;
				gtk_text_buffer_get_end_iter (Handle, out end);
				return end;
			}
		}

		public int CharCount {
			get { return gtk_text_buffer_get_char_count (Handle); }
		}

		public int LineCount {
			get { return gtk_text_buffer_get_line_count (Handle); }
		}

		/// <summary>
		/// The mark at the cursor.
		/// </summary>
		public TextMark InsertMark {
			get { return GetObject (gtk_text_buffer_get_insert (Handle)) as TextMark; }
		}

		public TextIter GetIterAtMark (TextMark mark)
		{
			TextIter iter;
			gtk_text_buffer_get_iter_at_mark (Handle, out iter, mark.Handle);
			return iter;
		}

		/// <summary>
		/// The start of line line (from 0); a line past the end gives the end of the buffer.
		/// </summary>
		public void GetIterAtLine (out TextIter iter, int line_number)
		{
			gtk_text_buffer_get_iter_at_line (Handle, out iter, line_number);
		}

		/// <summary>
		/// Inserts text at iter, which then points just after it.
		/// </summary>
		public void Insert (ref TextIter iter, string text)
		{
			gtk_text_buffer_insert (Handle, ref iter, text, -1);
		}

		public void Delete (ref TextIter start, ref TextIter end)
		{
			gtk_text_buffer_delete (Handle, ref start, ref end);
		}

		/// <summary>
		/// A mark at where that stays at the left (true) or right of text inserted there.
		/// </summary>
		public TextMark CreateMark (string mark_name, TextIter where, bool left_gravity)
		{
			return GetObject (gtk_text_buffer_create_mark (Handle, mark_name, ref where, left_gravity)) as TextMark;
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_buffer_get_type ();
		[DllImport (Libs.Gtk)] static extern void gtk_text_buffer_get_bounds (IntPtr buffer, out TextIter start, out TextIter end);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_buffer_get_text (IntPtr buffer, ref TextIter start, ref TextIter end, bool include_hidden_chars);
		[DllImport (Libs.Gtk)] static extern void gtk_text_buffer_set_text (IntPtr buffer, [MarshalAs (UnmanagedType.LPUTF8Str)] string text, int len);
		[DllImport (Libs.Gtk)] static extern int gtk_text_buffer_get_line_count (IntPtr buffer);
		[DllImport (Libs.Gtk)] static extern void gtk_text_buffer_get_end_iter (IntPtr buffer, out TextIter iter);
		[DllImport (Libs.Gtk)] static extern int gtk_text_buffer_get_char_count (IntPtr buffer);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_buffer_get_insert (IntPtr buffer);
		[DllImport (Libs.Gtk)] static extern void gtk_text_buffer_get_iter_at_mark (IntPtr buffer, out TextIter iter, IntPtr mark);
		[DllImport (Libs.Gtk)] static extern bool gtk_text_buffer_get_iter_at_line (IntPtr buffer, out TextIter iter, int line_number);
		[DllImport (Libs.Gtk)] static extern void gtk_text_buffer_insert (IntPtr buffer, ref TextIter iter, [MarshalAs (UnmanagedType.LPUTF8Str)] string text, int len);
		[DllImport (Libs.Gtk)] static extern void gtk_text_buffer_delete (IntPtr buffer, ref TextIter start, ref TextIter end);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_buffer_create_mark (IntPtr buffer, [MarshalAs (UnmanagedType.LPUTF8Str)] string mark_name, ref TextIter where, bool left_gravity);
	}

	public class TextView : Widget {

		public TextView (IntPtr raw) : base (raw) {}

		public TextView ()
		{
			if (GetType () == typeof (TextView))
				Raw = gtk_text_view_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_text_view_get_type ());
			}
		}

		public TextBuffer Buffer {
			get { return GetObject (gtk_text_view_get_buffer (Handle)) as TextBuffer; }
		}

		public WrapMode WrapMode {
			get { return (WrapMode) GetProperty<int> ("wrap-mode"); }
			set { SetProperty ("wrap-mode", (int) value); }
		}

		public bool Editable {
			get { return GetProperty<bool> ("editable"); }
			set { SetProperty ("editable", value); }
		}

		public bool Monospace {
			get { return GetProperty<bool> ("monospace"); }
			set { SetProperty ("monospace", value); }
		}

		public bool CursorVisible {
			get { return GetProperty<bool> ("cursor-visible"); }
			set { SetProperty ("cursor-visible", value); }
		}

		/// <summary>
		/// Scrolls so that iter is in view (see <see cref="ScrollToMark"/>); true when it scrolled.
		/// </summary>
		public bool ScrollToIter (TextIter iter, double within_margin, bool use_align, double xalign, double yalign)
		{
			return gtk_text_view_scroll_to_iter (Handle, ref iter, within_margin, use_align, xalign, yalign);
		}

		/// <summary>Whether Tab inserts a tab rather than moving the focus.</summary>
		public bool AcceptsTab {
			get { return GetProperty<bool> ("accepts-tab"); }
			set { SetProperty ("accepts-tab", value); }
		}

		/// <summary>The margins around the text, in pixels.</summary>
		public int TopMargin {
			get { return GetProperty<int> ("top-margin"); }
			set { SetProperty ("top-margin", value); }
		}

		public int BottomMargin {
			get { return GetProperty<int> ("bottom-margin"); }
			set { SetProperty ("bottom-margin", value); }
		}

		public int LeftMargin {
			get { return GetProperty<int> ("left-margin"); }
			set { SetProperty ("left-margin", value); }
		}

		public int RightMargin {
			get { return GetProperty<int> ("right-margin"); }
			set { SetProperty ("right-margin", value); }
		}

		/// <summary>
		/// Scrolls so that mark is in view, within_margin (a fraction of the view) from its edge, or at
		/// (xalign, yalign) of the view with use_align.
		/// </summary>

		public void ScrollToMark (TextMark mark, double within_margin, bool use_align, double xalign, double yalign)
		{
			gtk_text_view_scroll_to_mark (Handle, mark.Handle, within_margin, use_align, xalign, yalign);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_view_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_view_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_text_view_get_buffer (IntPtr text_view);
		[DllImport (Libs.Gtk)] static extern int gtk_text_view_get_wrap_mode (IntPtr text_view);
		[DllImport (Libs.Gtk)] static extern void gtk_text_view_set_wrap_mode (IntPtr text_view, int wrap_mode);
		[DllImport (Libs.Gtk)] static extern bool gtk_text_view_scroll_to_iter (IntPtr text_view, ref TextIter iter, double within_margin, bool use_align, double xalign, double yalign);
		[DllImport (Libs.Gtk)] static extern void gtk_text_view_scroll_to_mark (IntPtr text_view, IntPtr mark, double within_margin, bool use_align, double xalign, double yalign);
	}
}
