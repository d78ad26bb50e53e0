using System;
using Gdk;
using Warehouse.Component.ListView;

namespace Warehouse.Presentation
{
	/// <summary>
	/// Moves the edit of a list's cells with the keys: Return (or Tab, Right at the end of the text) sets the
	/// text typed through the column's setter and goes on, Left (at the start) or Shift+Tab goes back, Up and
	/// Down change the row, Escape drops the text; the columns' own setters and steps decide what that does.
	/// </summary>
	public class GridNavigator
	{
		private readonly ListView grid;
		private readonly Func<int, int, bool> beginEdit;
		private readonly Action<int> previousRow;
		private readonly Action<int> nextRow;

		public GridNavigator (ListView grid, Func<int, int, bool> beginEdit, Action<int> previousRow, Action<int> nextRow, object options)
		{
			this.grid = grid;
			this.beginEdit = beginEdit;
			this.previousRow = previousRow;
			this.nextRow = nextRow;
		}

		/// <summary>A key in a cell that may also be chosen from a list (<paramref name="choose"/>, for a text that sets nothing).</summary>
		public bool ColumnKeyPress (CellKeyPressEventArgs args, int column, Action<string> choose, Func<int, string, bool> set,
			Action<int, Key> back, Action<int, Key> forward)
		{
			if (args.Cell.Column != column)
				return false;
			Key key = args.EventKey.Key;
			string text = Convert.ToString (grid.EditedCellValue) ?? string.Empty;
			int row = args.Cell.Row;
			if (IsConfirm (key)) {
				args.MarkAsHandled ();
				if (choose != null && text.Trim ().Length == 0)
					return true;
				if (set (row, text))
					forward (row, key);
				// A text that sets nothing and leaves the cell where it was is looked up otherwise.
				else if (choose != null && grid.EditedCell.Row == row && grid.EditedCell.Column == column)
					choose (text.Trim ());
				return true;
			}
			return Move (args, column, row, text, key, back, forward);
		}

		/// <summary>A key in a cell whose text is set through <paramref name="set"/>.</summary>
		public bool ColumnKeyPress (CellKeyPressEventArgs args, int column, Func<int, string, bool> set, Action<int, Key> back, Action<int, Key> forward) =>
			ColumnKeyPress (args, column, null, set, back, forward);

		private bool Move (CellKeyPressEventArgs args, int column, int row, string text, Key key, Action<int, Key> back, Action<int, Key> forward)
		{
			switch (key) {
			case Key.ISO_Left_Tab:
				args.MarkAsHandled ();
				back (row, key);
				return true;
			case Key.Left when args.Editor.Position == 0:
				args.MarkAsHandled ();
				back (row, key);
				return true;
			case Key.Up:
				args.MarkAsHandled ();
				previousRow (column);
				return true;
			case Key.Down:
				args.MarkAsHandled ();
				nextRow (column);
				return true;
			case Key.Escape:
				args.MarkAsHandled ();
				grid.CancelCellEdit ();
				beginEdit (row, column);
				return true;
			}
			return false;
		}

		private static bool IsConfirm (Key key)
		{
			return key == Key.Return || key == Key.KP_Enter || key == Key.Tab;
		}

		/// <summary>A double click on the cell: its value is chosen from a list (the date picker, the items...).</summary>
		public void ChooseCellValue (Func<int, string, bool> set, Action<string> choose, string text)
		{
			choose (text);
		}

		/// <summary>Edits the column before in the row, or goes on back past it when it isn't there or can't be edited.</summary>
		public void EditPrev (int row, Key key, Column previous, Action<int, Key> backFromPrevious)
		{
			if (previous != null && previous.ListCell.IsEditable && beginEdit (row, previous.Index))
				return;
			backFromPrevious (row, key);
		}

		/// <summary>Edits the column after in the row, or goes on past it when it isn't there or can't be edited.</summary>
		public void EditNext (int row, Key key, Column next, Action<int, Key> forwardFromNext)
		{
			if (next != null && next.ListCell.IsEditable && beginEdit (row, next.Index))
				return;
			forwardFromNext (row, key);
		}

		/// <summary>Back from the first column: to the last cells of the row above, when there is one.</summary>
		public void EditPrevOnFirst (int row, Key key, Column last, Action<int, Key> backFromLast, Func<bool, bool> confirm)
		{
			if (row <= 0) {
				if (grid.EditedCell.IsValid)
					beginEdit (grid.EditedCell.Row, grid.EditedCell.Column);
				return;
			}
			EditPrev (row - 1, key, last, backFromLast);
		}
	}
}
