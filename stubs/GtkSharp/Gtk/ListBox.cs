// Stand-in for the binding's Gtk.ListBox and Gtk.ListBoxRow (see GtkSharp.csproj): a GtkListBox of rows.
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	public class ListBox : Widget {

		public ListBox (IntPtr raw) : base (raw) {}

		public ListBox ()
		{
			if (GetType () == typeof (ListBox))
				Raw = gtk_list_box_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_list_box_get_type ());
			}
		}

		public SelectionMode SelectionMode {
			get { return GetProperty<SelectionMode> ("selection-mode"); }
			set { SetProperty ("selection-mode", value); }
		}

		/// <summary>
		/// True activates a row on a single click, false on a double click.
		/// </summary>
		public bool ActivateOnSingleClick {
			get { return GetProperty<bool> ("activate-on-single-click"); }
			set { SetProperty ("activate-on-single-click", value); }
		}

		public ListBoxRow SelectedRow {
			get { return GetObject (gtk_list_box_get_selected_row (Handle)) as ListBoxRow; }
		}

		/// <summary>
		/// Adds child at the end; a child that is not a ListBoxRow is put in a new one.
		/// </summary>
		public void Append (Widget child)
		{
			gtk_list_box_append (Handle, child.Handle);
		}

		public override void Add (Widget widget)
		{
			Append (widget);
		}

		public override void Remove (Widget widget)
		{
			gtk_list_box_remove (Handle, widget.Handle);
		}

		public void UnselectAll ()
		{
			gtk_list_box_unselect_all (Handle);
		}

		[DllImport (Libs.Gtk)] static extern void gtk_list_box_unselect_all (IntPtr box);

		public void SelectRow (ListBoxRow row)
		{
			gtk_list_box_select_row (Handle, row == null ? IntPtr.Zero : row.Handle);
		}

		public event ListRowActivatedHandler ListRowActivated {
			add { AddSignalHandler ("row-activated", value); }
			remove { RemoveSignalHandler ("row-activated", value); }
		}

		/// <summary>The row at the index; null past the last.</summary>
		public ListBoxRow GetRowAtIndex (int index)
		{
			return GetObject (gtk_list_box_get_row_at_index (Handle, index)) as ListBoxRow;
		}

		/// <summary>The selected row changed (or none is selected any more).</summary>
		public event RowSelectedHandler RowSelected {
			add { AddSignalHandler ("row-selected", value); }
			remove { RemoveSignalHandler ("row-selected", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_box_get_row_at_index (IntPtr box, int index);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_box_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_box_new ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_box_get_selected_row (IntPtr box);
		[DllImport (Libs.Gtk)] static extern void gtk_list_box_append (IntPtr box, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_list_box_remove (IntPtr box, IntPtr child);
		[DllImport (Libs.Gtk)] static extern void gtk_list_box_select_row (IntPtr box, IntPtr row);
	}

	public class ListBoxRow : Widget {

		public ListBoxRow (IntPtr raw) : base (raw) {}

		public ListBoxRow ()
		{
			if (GetType () == typeof (ListBoxRow))
				Raw = gtk_list_box_row_new ();
			else
				CreateNativeObject ();
		}

		public static new GLib.GType GType {
			get {
				return new GLib.GType (gtk_list_box_row_get_type ());
			}
		}

		public Widget Child {
			get { return GetProperty<Widget> ("child"); }
			set { SetProperty ("child", value); }
		}

		public bool Activatable {
			get { return GetProperty<bool> ("activatable"); }
			set { SetProperty ("activatable", value); }
		}

		public bool Selectable {
			get { return GetProperty<bool> ("selectable"); }
			set { SetProperty ("selectable", value); }
		}

		public int Index {
			get { return gtk_list_box_row_get_index (Handle); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_box_row_get_type ();
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_box_row_new ();
		[DllImport (Libs.Gtk)] static extern int gtk_list_box_row_get_index (IntPtr row);
	}
}
