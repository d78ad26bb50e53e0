using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Gtk;
using Warehouse.Data.Model;

namespace Warehouse.Component.ListView
{
	public partial class Cell
	{
		public Pango.Alignment Alignment { get; set; } = Pango.Alignment.Left;

		/// <summary>Whether the cell of a list whose cells take the focus (<see cref="ListView.CellsFucusable"/>) can be edited.</summary>
		public bool IsEditable { get; set; }
	}

	/// <summary>The caption cell of a column.</summary>
	public class CellTextHeader : CellText
	{
		public CellTextHeader (string caption) : base (null)
		{
			Caption = caption;
		}

		public string Caption { get; }
	}

	/// <summary>The number of the row, from 1.</summary>
	public class CellTextEnumerator : CellText
	{
		public CellTextEnumerator () : base (null)
		{
		}
	}

	/// <summary>The name of an item, edited in the entry the list offers.</summary>
	public class CellTextItem : CellText
	{
		public CellTextItem (string propertyName) : base (propertyName)
		{
		}
	}

	public partial class Column
	{
		private CellTextHeader headerCell;

		public Cell ListCell => Cell;

		public Cell HeaderCell => headerCell ??= new CellTextHeader (Caption);

		/// <summary>The position of the column in its controller.</summary>
		public int Index { get; internal set; } = -1;

		/// <summary>A mouse button pressed on a cell of the column.</summary>
		public event CellButtonPressEventHandler ButtonPressEvent;

		/// <summary>A key pressed while a cell of the column is edited.</summary>
		public event CellKeyPressEventHandler KeyPressEvent;

		internal void OnButtonPress (ListView list, CellButtonPressEventArgs args)
		{
			ButtonPressEvent?.Invoke (list, args);
		}

		internal void OnKeyPress (ListView list, CellKeyPressEventArgs args)
		{
			KeyPressEvent?.Invoke (list, args);
		}
	}

	public partial class CellPosition
	{
		public bool IsValid => Row >= 0 && Column >= 0;
	}

	public class CellButtonPressEventArgs : CellEventArgs
	{
		public CellButtonPressEventArgs (int column, int row, Gdk.EventButton eventButton) : base (column, row)
		{
			EventButton = eventButton;
		}

		public Gdk.EventButton EventButton { get; }
	}

	public class CellKeyPressEventArgs : CellEventArgs
	{
		public CellKeyPressEventArgs (int column, int row, Gdk.EventKey eventKey, Entry editor) : base (column, row)
		{
			EventKey = eventKey;
			Editor = editor;
		}

		public Gdk.EventKey EventKey { get; }

		/// <summary>The entry the cell is edited in.</summary>
		public Entry Editor { get; }

		public bool Handled { get; private set; }

		/// <summary>The key is taken: the editor doesn't see it.</summary>
		public void MarkAsHandled ()
		{
			Handled = true;
		}
	}

	public class CellEditBeginEventArgs : CellEventArgs
	{
		public CellEditBeginEventArgs (int column, int row) : base (column, row)
		{
		}

		/// <summary>Set, the cell is not edited.</summary>
		public bool Cancel { get; set; }
	}

	public delegate void CellButtonPressEventHandler (object sender, CellButtonPressEventArgs args);

	public delegate void CellKeyPressEventHandler (object sender, CellKeyPressEventArgs args);

	/// <summary>
	/// A list whose cells take the focus (<see cref="CellsFucusable"/>) shows its rows as a grid of cells, one of
	/// them edited at a time in an entry (<see cref="BeginCellEdit"/>); the keys pressed in it go to the
	/// list's <see cref="CellKeyPressEvent"/> and then to its column's KeyPressEvent, a click on a cell to its
	/// column's ButtonPressEvent. The code that edits decides what the text typed does.
	/// </summary>
	public partial class ListView
	{
		private Grid cellGrid;
		private Entry editor;
		private CellPosition editedCell = new CellPosition { Row = -1, Column = -1 };
		private int focusedColumn = -1;
		private string shownRows;
		private bool refreshQueued;
		private bool editorAttached;
		private readonly Dictionary<(int, int), Widget> cellWidgets = new Dictionary<(int, int), Widget> ();
		private int editorRow;
		private int editorColumn;

		public CellPosition EditedCell => editedCell;

		public CellPosition FocusedCell => new CellPosition { Row = FocusedRow, Column = focusedColumn };

		/// <summary>The text typed in the edited cell; null when no cell is edited.</summary>
		public object EditedCellValue => editedCell.IsValid ? editor.Text : null;

		/// <summary>Set, no cell starts an edit.</summary>
		public bool DisableEdit { get; set; }

		public event CellKeyPressEventHandler CellKeyPressEvent;

		public event EventHandler<CellEditBeginEventArgs> CellEditBegin;

		/// <summary>Starts editing the cell: the entry shows its value, selected; false when it can't be edited.</summary>
		public bool BeginCellEdit (CellEventArgs args)
		{
			int row = args.Cell.Row, column = args.Cell.Column;
			if (DisableEdit || model == null || row < 0 || row >= model.Count || column < 0 || column >= columnController.Count)
				return false;
			if (!columnController [column].ListCell.IsEditable)
				return false;
			CellEditBeginEventArgs begin = new CellEditBeginEventArgs (column, row);
			CellEditBegin?.Invoke (this, begin);
			if (begin.Cancel)
				return false;

			EnsureCellGrid ();
			editedCell = new CellPosition { Row = row, Column = column };
			FocusedRow = row;
			focusedColumn = column;
			PlaceEditor ();
			editor.Text = CellText (row, column);
			editor.GrabFocus ();
			editor.SelectRegion (0, -1);
			// The other cells are shown again once the caller is done changing the rows.
			QueueCellsRefresh ();
			return true;
		}

		/// <summary>Puts the entry on the edited cell now (the rest of the cells are shown later).</summary>
		private void PlaceEditor ()
		{
			if (editorAttached && editorRow == editedCell.Row && editorColumn == editedCell.Column)
				return;
			if (editorAttached)
				cellGrid.Remove (editor);
			if (cellWidgets.TryGetValue ((editedCell.Row, editedCell.Column), out Widget shown) && shown.Parent == cellGrid)
				cellGrid.Remove (shown);
			cellGrid.Attach (editor, editedCell.Column, editedCell.Row + 1, 1, 1);
			editorAttached = true;
			editorRow = editedCell.Row;
			editorColumn = editedCell.Column;
		}

		/// <summary>Stops the edit; what was typed is dropped.</summary>
		public void CancelCellEdit ()
		{
			if (!editedCell.IsValid)
				return;
			editedCell = new CellPosition { Row = -1, Column = -1 };
			RefreshCells ();
		}

		public void ScrollToRow (int row)
		{
			QueueCellsRefresh ();
		}

		private void EnsureCellGrid ()
		{
			if (cellGrid != null)
				return;
			cellGrid = new Grid { ColumnSpacing = 8, RowSpacing = 4, Name = "cells", Hexpand = true };
			view.NoShowAll = true;
			view.Visible = false;
			Prepend (cellGrid);
			editor = new Entry { Name = "cellEditor" };
			editor.KeyPressEvent += OnEditorKeyPress;
		}

		private string CellText (int row, int column)
		{
			Cell cell = columnController [column].ListCell;
			if (cell is CellTextEnumerator)
				return (row + 1).ToString (CultureInfo.CurrentCulture);
			return cell.Format (ValueOf (row, cell.PropertyName));
		}

		/// <summary>Shows the rows in the grid of cells again; false when the list doesn't show its cells so.</summary>
		private bool RefreshCells ()
		{
			if (!CellsFucusable)
				return false;
			EnsureCellGrid ();
			int count = model?.Count ?? 0;
			if (editedCell.Row >= count)
				editedCell = new CellPosition { Row = -1, Column = -1 };
			// The entry stays where it is while it edits the same cell (so what is typed, the cursor and the
			// focus stay); the rest is made anew.
			bool editorStays = editorAttached && editedCell.Row == editorRow && editedCell.Column == editorColumn;
			foreach (Widget child in cellGrid.Children)
				if (child != editor || !editorStays)
					cellGrid.Remove (child);
			editorAttached = editorStays;
			cellWidgets.Clear ();
			for (int c = 0; c < columnController.Count; c++) {
				Column column = columnController [c];
				Label header = new Label { Xalign = AlignOf (column.HeaderCell), Hexpand = column.Width >= 0.2 };
				header.Markup = "<b>" + GLib.Markup.EscapeText (column.Caption ?? string.Empty) + "</b>";
				if (column.MinWidth > 0)
					header.WidthRequest = column.MinWidth;
				cellGrid.Attach (header, c, 0, 1, 1);
				for (int row = 0; row < count; row++) {
					if (editedCell.Row == row && editedCell.Column == c) {
						if (!editorAttached) {
							cellGrid.Attach (editor, c, row + 1, 1, 1);
							editorAttached = true;
							editorRow = row;
							editorColumn = c;
						}
						continue;
					}
					Label cell = CreateCellLabel (row, c);
					cellWidgets [(row, c)] = cell;
					cellGrid.Attach (cell, c, row + 1, 1, 1);
				}
			}
			if (editedCell.IsValid && !editor.HasFocus)
				editor.GrabFocus ();
			CheckRowsChanged ();
			return true;
		}

		private Label CreateCellLabel (int row, int column)
		{
			string text = CellText (row, column);
			Label label = new Label { Xalign = AlignOf (columnController [column].ListCell), Hexpand = columnController [column].Width >= 0.2, HeightRequest = 28 };
			PangoStyle style = null;
			if (CellStyleProvider != null) {
				CellStyleQueryEventArgs query = new CellStyleQueryEventArgs (column, row);
				CellStyleProvider (this, query);
				style = query.Style;
			}
			if (style != null) {
				style.Text = text;
				label.Markup = style;
			} else
				label.Text = text;
			label.ButtonPressEvent += (o, e) => {
				Gdk.EventButton button = e.Event as Gdk.EventButton ?? new Gdk.EventButton (1, 1, 0, 0);
				FocusedRow = row;
				focusedColumn = column;
				columnController [column].OnButtonPress (this, new CellButtonPressEventArgs (column, row, button));
				QueueCellsRefresh ();
			};
			return label;
		}

		private static float AlignOf (Cell cell)
		{
			return cell.Alignment == Pango.Alignment.Center ? 0.5f : cell.Alignment == Pango.Alignment.Right ? 1f : 0f;
		}

		private void OnEditorKeyPress (object sender, KeyPressEventArgs e)
		{
			if (!editedCell.IsValid)
				return;
			CellKeyPressEventArgs args = new CellKeyPressEventArgs (editedCell.Column, editedCell.Row, e.Event, editor);
			CellKeyPressEvent?.Invoke (this, args);
			if (!args.Handled && args.Cell.Column < columnController.Count)
				columnController [args.Cell.Column].OnKeyPress (this, args);
			if (args.Handled)
				e.RetVal = true;
			QueueCellsRefresh ();
		}

		/// <summary>The cells are shown again once the code that handles the key or click is done.</summary>
		private void QueueCellsRefresh ()
		{
			if (refreshQueued || !CellsFucusable)
				return;
			refreshQueued = true;
			GLib.Idle.Add (() => {
				refreshQueued = false;
				RefreshCells ();
				return false;
			});
		}

		/// <summary>The model hears when the values of its rows differ from the ones shown last.</summary>
		private void CheckRowsChanged ()
		{
			StringBuilder rows = new StringBuilder ();
			for (int row = 0; model != null && row < model.Count; row++) {
				object item = model [row];
				if (item == null)
					continue;
				foreach (PropertyInfo property in SimpleProperties (item.GetType ())) {
					object value;
					try {
						value = property.GetValue (item);
					} catch (Exception) {
						continue;
					}
					rows.Append (value).Append ('\u001f');
				}
				rows.Append ('\u001e');
			}
			string now = rows.ToString ();
			bool changed = shownRows != null && shownRows != now;
			shownRows = now;
			if (changed && model is BindingListModel bound)
				bound.OnListChanged ();
		}

		private static readonly Dictionary<Type, PropertyInfo []> simpleProperties = new Dictionary<Type, PropertyInfo []> ();

		private static PropertyInfo [] SimpleProperties (Type type)
		{
			if (!simpleProperties.TryGetValue (type, out PropertyInfo [] properties))
				simpleProperties [type] = properties = type.GetProperties (BindingFlags.Public | BindingFlags.Instance)
					.Where (p => p.CanRead && p.GetIndexParameters ().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum ||
						p.PropertyType == typeof (string) || p.PropertyType == typeof (DateTime) || p.PropertyType == typeof (DateTime?)))
					.ToArray ();
			return properties;
		}
	}
}

namespace Warehouse.Data.Model
{
	public partial class BindingListModel
	{
		/// <summary>The rows were added, removed or changed (as the list showing them finds).</summary>
		public event System.ComponentModel.ListChangedEventHandler ListChanged;

		internal void OnListChanged ()
		{
			ListChanged?.Invoke (this, new System.ComponentModel.ListChangedEventArgs (System.ComponentModel.ListChangedType.Reset, -1));
		}
	}
}

namespace Warehouse.Component.ListView
{
	public partial class ListView
	{
		private Gtk.SizeAllocatedHandler sizeAllocated;

		/// <summary>The list got its size on the screen (once it is mapped).</summary>
		public event Gtk.SizeAllocatedHandler SizeAllocated
		{
			add {
				if (sizeAllocated == null && !mapWatched) {
					mapWatched = true;
					AddSignalHandler ("map", (EventHandler) OnMapped);
				}
				sizeAllocated += value;
			}
			remove => sizeAllocated -= value;
		}

		private bool mapWatched;

		private void OnMapped (object sender, EventArgs e)
		{
			GLib.Idle.Add (() => {
				sizeAllocated?.Invoke (this, new Gtk.SizeAllocatedArgs ());
				return false;
			});
		}
	}
}

namespace Warehouse.Component.ListView
{
	public partial class CellText
	{
		/// <summary>What completes the text typed in the cell (the retail page's items by name), when anything does.</summary>
		public object AutoComplete { get; set; }
	}
}
