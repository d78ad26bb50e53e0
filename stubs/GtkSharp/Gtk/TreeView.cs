// Stand-in for the binding's Gtk tree and list view (see GtkSharp.csproj): GtkTreeView with its columns, cell
// renderer, selection and paths, and GtkListStore as its model (GTK 4.8 still has them).
namespace Gtk {

	using System;
	using System.Runtime.InteropServices;

	[StructLayout (LayoutKind.Sequential)]
	public struct TreeIter {
		public int Stamp;
		public IntPtr UserData;
		public IntPtr UserData2;
		public IntPtr UserData3;
	}

	public interface ITreeModel {
		object GetValue (TreeIter iter, int column);
	}

	/// <summary>
	/// A row position: indices from the top level down.
	/// </summary>
	public class TreePath {

		internal IntPtr Handle { get; }

		public TreePath (int[] indices)
		{
			Handle = gtk_tree_path_new_from_indicesv (indices, (UIntPtr) indices.Length);
		}

		/// <summary>
		/// Takes the path, which the wrapper frees.
		/// </summary>
		internal TreePath (IntPtr owned)
		{
			Handle = owned;
		}

		public int[] Indices {
			get {
				IntPtr indices = gtk_tree_path_get_indices_with_depth (Handle, out int depth);
				int[] result = new int [depth];
				if (depth > 0)
					Marshal.Copy (indices, result, 0, depth);
				return result;
			}
		}

		~TreePath ()
		{
			gtk_tree_path_free (Handle);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_path_new_from_indicesv (int[] indices, UIntPtr length);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_path_free (IntPtr path);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_path_get_indices_with_depth (IntPtr path, out int depth);
	}

	public class ListStore : GLib.Object, ITreeModel {

		public ListStore (IntPtr raw) : base (raw) {}

		/// <summary>
		/// A list whose columns hold the given types: string, int, long, bool or double.
		/// </summary>
		public ListStore (params Type[] types)
		{
			IntPtr[] gtypes = Array.ConvertAll (types, t => (IntPtr) (t == typeof (string) ? 64 : t == typeof (int) ? 24
				: t == typeof (long) ? 40 : t == typeof (bool) ? 20 : t == typeof (double) ? 60 : throw new ArgumentException (t.ToString ())));
			Raw = gtk_list_store_newv (gtypes.Length, gtypes);
		}

		public void Clear ()
		{
			gtk_list_store_clear (Handle);
		}

		public TreeIter AppendValues (params object[] values)
		{
			gtk_list_store_append (Handle, out TreeIter iter);
			for (int i = 0; i < values.Length; i++) {
				GLib.Value v = new GLib.Value (gtk_tree_model_get_column_type (Handle, i), values [i]);
				gtk_list_store_set_value (Handle, ref iter, i, ref v);
				v.Unset ();
			}
			return iter;
		}

		public object GetValue (TreeIter iter, int column)
		{
			gtk_tree_model_get_value (Handle, ref iter, column, out GLib.Value v);
			object val = v.Val;
			v.Unset ();
			return val;
		}

		public bool GetIterFirst (out TreeIter iter)
		{
			return gtk_tree_model_get_iter_first (Handle, out iter);
		}

		public bool IterNthChild (out TreeIter iter, int n)
		{
			return gtk_tree_model_iter_nth_child (Handle, out iter, IntPtr.Zero, n);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_list_store_newv (int n_columns, IntPtr[] types);
		[DllImport (Libs.Gtk)] static extern void gtk_list_store_clear (IntPtr store);
		[DllImport (Libs.Gtk)] static extern void gtk_list_store_append (IntPtr store, out TreeIter iter);
		[DllImport (Libs.Gtk)] static extern void gtk_list_store_set_value (IntPtr store, ref TreeIter iter, int column, ref GLib.Value value);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_model_get_column_type (IntPtr model, int index);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_model_get_value (IntPtr model, ref TreeIter iter, int column, out GLib.Value value);
		[DllImport (Libs.Gtk)] static extern bool gtk_tree_model_get_iter_first (IntPtr model, out TreeIter iter);
		[DllImport (Libs.Gtk)] static extern bool gtk_tree_model_iter_nth_child (IntPtr model, out TreeIter iter, IntPtr parent, int n);
	}

	public class CellRenderer : GLib.Object {

		public CellRenderer (IntPtr raw) : base (raw) {}

		protected CellRenderer () {}
	}

	public class CellRendererText : CellRenderer {

		public CellRendererText (IntPtr raw) : base (raw) {}

		public CellRendererText ()
		{
			Raw = gtk_cell_renderer_text_new ();
		}

		public Pango.EllipsizeMode Ellipsize {
			get { return GetProperty<Pango.EllipsizeMode> ("ellipsize"); }
			set { SetProperty ("ellipsize", value); }
		}

		public Pango.WrapMode WrapMode {
			get { return GetProperty<Pango.WrapMode> ("wrap-mode"); }
			set { SetProperty ("wrap-mode", value); }
		}

		public int WrapWidth {
			get { return GetProperty<int> ("wrap-width"); }
			set { SetProperty ("wrap-width", value); }
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_cell_renderer_text_new ();
	}

	public class TreeViewColumn : GLib.Object {

		public TreeViewColumn (IntPtr raw) : base (raw) {}

		public TreeViewColumn ()
		{
			Raw = gtk_tree_view_column_new ();
		}

		public string Title {
			get { return GetProperty<string> ("title"); }
			set { SetProperty ("title", value); }
		}

		public bool Expand {
			get { return GetProperty<bool> ("expand"); }
			set { SetProperty ("expand", value); }
		}

		public bool Resizable {
			get { return GetProperty<bool> ("resizable"); }
			set { SetProperty ("resizable", value); }
		}

		public int MinWidth {
			get { return GetProperty<int> ("min-width"); }
			set { SetProperty ("min-width", value); }
		}

		public void PackStart (CellRenderer cell, bool expand)
		{
			gtk_tree_view_column_pack_start (Handle, cell.Handle, expand);
		}

		/// <summary>
		/// The cell's property shows the model's column.
		/// </summary>
		public void AddAttribute (CellRenderer cell, string attribute, int column)
		{
			gtk_tree_view_column_add_attribute (Handle, cell.Handle, attribute, column);
		}

		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_view_column_new ();
		[DllImport (Libs.Gtk)] static extern void gtk_tree_view_column_pack_start (IntPtr column, IntPtr cell, bool expand);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_view_column_add_attribute (IntPtr column, IntPtr cell, [MarshalAs (UnmanagedType.LPUTF8Str)] string attribute, int column_index);
	}

	public class TreeSelection : GLib.Object {

		public TreeSelection (IntPtr raw) : base (raw) {}

		public event EventHandler Changed {
			add { AddSignalHandler ("changed", value); }
			remove { RemoveSignalHandler ("changed", value); }
		}

		public bool GetSelected (out TreeIter iter)
		{
			return gtk_tree_selection_get_selected (Handle, IntPtr.Zero, out iter);
		}

		public bool GetSelected (out ITreeModel model, out TreeIter iter)
		{
			bool selected = gtk_tree_selection_get_selected (Handle, out IntPtr raw, out iter);
			model = GLib.Object.GetObject (raw) as ITreeModel;
			return selected;
		}

		public void SelectPath (TreePath path)
		{
			gtk_tree_selection_select_path (Handle, path.Handle);
		}

		public void SelectIter (TreeIter iter)
		{
			gtk_tree_selection_select_iter (Handle, ref iter);
		}

		public SelectionMode Mode {
			get { return gtk_tree_selection_get_mode (Handle); }
			set { gtk_tree_selection_set_mode (Handle, value); }
		}

		public void UnselectAll ()
		{
			gtk_tree_selection_unselect_all (Handle);
		}

		/// <summary>
		/// The paths of the selected rows, in order.
		/// </summary>
		public TreePath[] GetSelectedRows ()
		{
			IntPtr list = gtk_tree_selection_get_selected_rows (Handle, IntPtr.Zero);
			var paths = new System.Collections.Generic.List<TreePath> ();
			// A GList: data, then next.
			for (IntPtr node = list; node != IntPtr.Zero; node = Marshal.ReadIntPtr (node, IntPtr.Size))
				paths.Add (new TreePath (Marshal.ReadIntPtr (node)));
			g_list_free (list);
			return paths.ToArray ();
		}

		[DllImport (Libs.Gtk)] static extern bool gtk_tree_selection_get_selected (IntPtr selection, IntPtr model, out TreeIter iter);
		[DllImport (Libs.Gtk)] static extern bool gtk_tree_selection_get_selected (IntPtr selection, out IntPtr model, out TreeIter iter);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_selection_select_path (IntPtr selection, IntPtr path);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_selection_select_iter (IntPtr selection, ref TreeIter iter);
		[DllImport (Libs.Gtk)] static extern SelectionMode gtk_tree_selection_get_mode (IntPtr selection);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_selection_set_mode (IntPtr selection, SelectionMode type);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_selection_unselect_all (IntPtr selection);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_selection_get_selected_rows (IntPtr selection, IntPtr model);
		[DllImport ("libglib-2.0.so.0")] static extern void g_list_free (IntPtr list);
	}

	public class TreeView : Widget {

		TreeSelection selection;

		public TreeView (IntPtr raw) : base (raw) {}

		public TreeView (ListStore model)
		{
			Raw = gtk_tree_view_new_with_model (model.Handle);
		}

		public bool HeadersVisible {
			get { return GetProperty<bool> ("headers-visible"); }
			set { SetProperty ("headers-visible", value); }
		}

		public TreeSelection Selection {
			// The view owns the selection: the wrapper takes a reference of its own.
			get { return selection ??= new TreeSelection (g_object_ref (gtk_tree_view_get_selection (Handle))); }
		}

		/// <summary>
		/// A row is double-clicked or Enter is pressed on it.
		/// </summary>
		public event EventHandler RowActivated {
			add { AddSignalHandler ("row-activated", value); }
			remove { RemoveSignalHandler ("row-activated", value); }
		}

		public int AppendColumn (TreeViewColumn column)
		{
			return gtk_tree_view_append_column (Handle, column.Handle);
		}

		public void SetCursor (TreePath path, TreeViewColumn focus_column, bool start_editing)
		{
			gtk_tree_view_set_cursor (Handle, path.Handle, focus_column == null ? IntPtr.Zero : focus_column.Handle, start_editing);
		}

		/// <summary>
		/// The rows the view shows (set only).
		/// </summary>
		public ListStore Model {
			set { gtk_tree_view_set_model (Handle, value == null ? IntPtr.Zero : value.Handle); }
		}

		public int Columns {
			get { return (int) gtk_tree_view_get_n_columns (Handle); }
		}

		public void RemoveColumn (int index)
		{
			gtk_tree_view_remove_column (Handle, gtk_tree_view_get_column (Handle, index));
		}

		[DllImport (Libs.Gtk)] static extern void gtk_tree_view_set_model (IntPtr tree_view, IntPtr model);
		[DllImport (Libs.Gtk)] static extern uint gtk_tree_view_get_n_columns (IntPtr tree_view);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_view_get_column (IntPtr tree_view, int n);
		[DllImport (Libs.Gtk)] static extern int gtk_tree_view_remove_column (IntPtr tree_view, IntPtr column);
		[DllImport (Libs.GObject)] static extern IntPtr g_object_ref (IntPtr obj);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_view_new_with_model (IntPtr model);
		[DllImport (Libs.Gtk)] static extern IntPtr gtk_tree_view_get_selection (IntPtr tree_view);
		[DllImport (Libs.Gtk)] static extern int gtk_tree_view_append_column (IntPtr tree_view, IntPtr column);
		[DllImport (Libs.Gtk)] static extern void gtk_tree_view_set_cursor (IntPtr tree_view, IntPtr path, IntPtr focus_column, bool start_editing);
	}
}
