namespace Warehouse.Component.ListView
{
	public partial class ListView
	{
		/// <summary>Shows <see cref="Selection"/> in the view without raising <see cref="SelectionChanged"/> (018's split dialog unselects rows while it handles a selection).</summary>
		internal void ShowSelectionQuietly ()
		{
			showingSelection = true;
			view.Selection.UnselectAll ();
			foreach (int row in Selection) {
				int index = shown.IndexOf (row);
				if (index >= 0)
					view.Selection.SelectPath (new Gtk.TreePath (new [] { index }));
			}
			FocusedRow = Selection.Count > 0 ? Selection [0] : -1;
			showingSelection = false;
		}
	}
}
