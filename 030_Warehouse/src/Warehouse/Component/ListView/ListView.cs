using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Data;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>A row of a list activated (double click or Enter).</summary>
	public class RowActivatedArgs : EventArgs
	{
		public RowActivatedArgs (int row)
		{
			Row = row;
		}

		public int Row { get; }
	}
}

namespace Warehouse.Data.Model
{
	/// <summary>Rows a list shows, read by index.</summary>
	public interface IListModel
	{
		int Count { get; }

		object this [int index] { get; }

		/// <summary>The rows changed; a model that can't tell never raises it.</summary>
		event System.ComponentModel.ListChangedEventHandler ListChanged { add { } remove { } }
	}

	/// <summary>A model whose search looks in these properties of its rows.</summary>
	public interface IFilterable
	{
		List<string> FilterProperties { get; }
	}

	/// <summary>A list of objects kept in memory, shown as a list's model.</summary>
	public partial class BindingListModel : IListModel, IEnumerable
	{
		private readonly IList rows;

		public BindingListModel (IEnumerable rows)
		{
			// A list is shown as it stands now (its rows added or removed later too), anything else as read now.
			this.rows = rows as IList ?? rows.Cast<object> ().ToList ();
		}

		public int Count => rows.Count;

		public object this [int index] => rows [index];

		public IEnumerator GetEnumerator ()
		{
			return rows.GetEnumerator ();
		}
	}
}

namespace Warehouse.Component.ListView
{
	/// <summary>How a cell shows the value of its row's property.</summary>
	public partial class Cell
	{
		public Cell (string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; }

		public virtual string Format (object value)
		{
			return value switch {
				null => string.Empty,
				double d => d.ToString ("#,0.00", CultureInfo.CurrentCulture),
				_ => Convert.ToString (value, CultureInfo.CurrentCulture)
			};
		}
	}

	public class CellTextDate : Cell
	{
		public CellTextDate (string propertyName) : base (propertyName)
		{
		}

		public override string Format (object value)
		{
			return value is DateTime date ? date.ToShortDateString () : base.Format (value);
		}
	}

	public class CellTextDateTime : Cell
	{
		public CellTextDateTime (string propertyName) : base (propertyName)
		{
		}

		public override string Format (object value)
		{
			return value is DateTime date ? date.ToString ("g", CultureInfo.CurrentCulture) : base.Format (value);
		}
	}

	public class CellTextNumber : Cell
	{
		public CellTextNumber (string propertyName) : base (propertyName)
		{
		}

		/// <summary>The digits a whole number is padded to with zeros; 0 for none.</summary>
		public int FixedDigits { get; set; }

		public override string Format (object value)
		{
			return FixedDigits > 0 && value is long number ? number.ToString ("D" + FixedDigits) : base.Format (value);
		}
	}

	/// <summary>A column of a list: caption, the cell of its rows' property, relative width, footer.</summary>
	public partial class Column
	{
		private string footerText = string.Empty;

		public Column (string caption, string propertyName, double width, string name = null) : this (caption, new Cell (propertyName), width, name)
		{
		}

		public Column (string caption, Cell cell, double width, string name = null)
		{
			Caption = caption;
			Cell = cell;
			Width = width;
			Name = name ?? cell?.PropertyName;
		}

		public string Caption { get; }

		public Cell Cell { get; }

		public double Width { get; set; }

		public string Name { get; }

		public int MinWidth { get; set; }

		public string FooterText
		{
			get => footerText;
			set { footerText = value ?? string.Empty; FooterChanged?.Invoke (this, EventArgs.Empty); }
		}

		internal event EventHandler FooterChanged;
	}

	/// <summary>The columns of a list, in order.</summary>
	public class ColumnController : IEnumerable<Column>
	{
		private readonly List<Column> columns = new List<Column> ();

		public void Add (Column column)
		{
			column.Index = columns.Count;
			columns.Add (column);
		}

		public int Count => columns.Count;

		public Column this [int index] => columns [index];

		public IEnumerator<Column> GetEnumerator ()
		{
			return columns.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	public partial class CellPosition
	{
		public int Row { get; set; }

		public int Column { get; set; }
	}

	public class CellEventArgs : EventArgs
	{
		public CellEventArgs (int column, int row)
		{
			Cell = new CellPosition { Row = row, Column = column };
		}

		public CellPosition Cell { get; }
	}

	public class CellStyleQueryEventArgs : CellEventArgs
	{
		public CellStyleQueryEventArgs (int column, int row) : base (column, row)
		{
		}

		public PangoStyle Style { get; set; }
	}

	/// <summary>The selected rows of a list, by index.</summary>
	public class ListSelection : IEnumerable<int>
	{
		private readonly ListView owner;
		private readonly List<int> rows = new List<int> ();

		internal ListSelection (ListView owner)
		{
			this.owner = owner;
		}

		public int Count => rows.Count;

		public int this [int index] => rows [index];

		/// <summary>The list's <see cref="ListView.SelectionChanged"/>.</summary>
		public event EventHandler Changed
		{
			add => owner.SelectionChanged += value;
			remove => owner.SelectionChanged -= value;
		}

		public void Clear ()
		{
			rows.Clear ();
			owner.ShowSelection ();
		}

		public void Select (int row)
		{
			rows.Clear ();
			rows.Add (row);
			owner.ShowSelection ();
		}

		/// <summary>Takes the row out of the selection without telling <see cref="Changed"/>.</summary>
		public void QuietUnselect (int row)
		{
			if (rows.Remove (row))
				owner.ShowSelectionQuietly ();
		}

		internal void Set (IEnumerable<int> selected)
		{
			rows.Clear ();
			rows.AddRange (selected);
		}

		public IEnumerator<int> GetEnumerator ()
		{
			return rows.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	/// <summary>
	/// A list of rows (the <see cref="Model"/>) in columns (<see cref="ColumnController"/>), each cell
	/// the value of its row's property, with a footer line under the columns and a text filter
	/// (<see cref="AutoFilterValue"/>) on the model's filter properties.
	/// </summary>
	public partial class ListView : Box
	{
		private readonly TreeView view;
		private readonly Box footer = new Box (Orientation.Horizontal, 12) { MarginStart = 4 };
		private IListModel model;
		private ListStore store;
		private ColumnController columnController = new ColumnController ();
		private List<int> shown = new List<int> ();
		private bool showingSelection;
		private string autoFilter = string.Empty;

		public ListView () : base (Orientation.Vertical, 2)
		{
			view = new TreeView (new ListStore (typeof (string))) { HeadersVisible = true, Hexpand = true, Vexpand = true };
			Selection = new ListSelection (this);
			view.Selection.Changed += (o, e) => {
				if (showingSelection)
					return;
				Selection.Set (view.Selection.GetSelectedRows ().Select (p => shown [p.Indices [0]]));
				if (Selection.Count > 0) {
					FocusedRow = Selection [0];
					CellFocusIn?.Invoke (this, new CellEventArgs (0, FocusedRow));
				}
				SelectionChanged?.Invoke (this, EventArgs.Empty);
			};
			view.RowActivated += (o, e) => ActivateRow ();
			Append (view);
			Append (footer);
		}

		public ListSelection Selection { get; }

		public int FocusedRow { get; private set; } = -1;

		public bool AllowSelect { get; set; } = true;

		public bool AllowMultipleSelect
		{
			get => view.Selection.Mode == SelectionMode.Multiple;
			set => view.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
		}

		public bool CellsFucusable { get; set; }

		/// <summary>The focus moves between cells only when the code moves it.</summary>
		public bool ManualFucusChange { get; set; }

		public bool RulesHint { get; set; }

		public bool SortColumnsHint { get; set; }

		public bool FooterVisible { get => footer.Visible; set => footer.Visible = value; }

		public bool EnableAutoFilter { get; set; }

		public Func<object, object, bool> CellStyleProviderFilter { get; set; }

		public EventHandler<CellStyleQueryEventArgs> CellStyleProvider { get; set; }

		public event EventHandler<RowActivatedArgs> RowActivated;

		public event EventHandler<CellEventArgs> CellFocusIn;

		public event EventHandler SelectionChanged;

		public event EventHandler AutoFilterChanged;

		public event EventHandler AutoFilterApplied;

		public ColumnController ColumnController
		{
			get => columnController;
			set { columnController = value ?? new ColumnController (); Refresh (); }
		}

		public IListModel Model
		{
			get => model;
			set { model = value; Refresh (); }
		}

		/// <summary>The text the rows are filtered by, in the model's filter properties.</summary>
		public string AutoFilterValue
		{
			get => autoFilter;
			set => SetAutoFilter (value, true);
		}

		public void SetAutoFilter (string value, bool notify)
		{
			autoFilter = value ?? string.Empty;
			if (notify)
				AutoFilterChanged?.Invoke (this, EventArgs.Empty);
			if (!EnableAutoFilter && autoFilter.Length > 0)
				return;
			Refresh ();
			AutoFilterApplied?.Invoke (this, EventArgs.Empty);
		}

		public void FocusRow (int row)
		{
			FocusedRow = row;
		}

		public void DefocusCell ()
		{
			FocusedRow = -1;
		}

		/// <summary>Activates the focused row.</summary>
		public void ActivateRow ()
		{
			if (FocusedRow >= 0)
				RowActivated?.Invoke (this, new RowActivatedArgs (FocusedRow));
		}

		private object ValueOf (int row, string property)
		{
			object item = model [row];
			// A cell of no property shows the row itself (as its cell formats it).
			if (property == null)
				return item;
			return item?.GetType ().GetProperty (property)?.GetValue (item);
		}

		private void Refresh ()
		{
			// A list of cells shows its rows once the code that changed them is done (as a widget draws).
			if (CellsFucusable) {
				QueueCellsRefresh ();
				return;
			}
			int columns = Math.Max (1, columnController.Count);
			while (view.Columns > 0)
				view.RemoveColumn (0);
			store = new ListStore (Enumerable.Repeat (typeof (string), columns).ToArray ());
			for (int i = 0; i < columnController.Count; i++) {
				CellRendererText cell = new CellRendererText ();
				TreeViewColumn column = new TreeViewColumn { Title = columnController [i].Caption, Resizable = true, Expand = columnController [i].Width >= 0.2 };
				if (columnController [i].MinWidth > 0)
					column.MinWidth = columnController [i].MinWidth;
				column.PackStart (cell, true);
				column.AddAttribute (cell, "text", i);
				view.AppendColumn (column);
			}
			shown = new List<int> ();
			List<string> filterProperties = (model as IFilterable)?.FilterProperties;
			for (int row = 0; model != null && row < model.Count; row++) {
				if (autoFilter.Length > 0 && filterProperties != null && !filterProperties.Any (p =>
					Convert.ToString (ValueOf (row, p), CultureInfo.CurrentCulture)?.Contains (autoFilter, StringComparison.CurrentCultureIgnoreCase) == true))
					continue;
				shown.Add (row);
				store.AppendValues (columnController.Select (c => (object) c.Cell.Format (ValueOf (row, c.Cell.PropertyName))).DefaultIfEmpty (string.Empty).ToArray ());
			}
			view.Model = store;
			RefreshFooter ();
		}

		/// <summary>Shows the values of the rows again (their owner changed them in place), keeping the selection, and redraws.</summary>
		public new void QueueDraw ()
		{
			for (int i = 0; store != null && i < shown.Count; i++)
				if (store.IterNthChild (out TreeIter iter, i))
					for (int c = 0; c < columnController.Count; c++)
						store.SetValue (iter, c, columnController [c].Cell.Format (ValueOf (shown [i], columnController [c].Cell.PropertyName)));
			base.QueueDraw ();
		}

		private void RefreshFooter ()
		{
			while (footer.Children.FirstOrDefault () is Widget child)
				footer.Remove (child);
			foreach (Column column in columnController.Where (c => c.FooterText.Length > 0))
				footer.Append (new Label (column.Caption + ": " + column.FooterText));
			foreach (Column column in columnController) {
				column.FooterChanged -= OnFooterChanged;
				column.FooterChanged += OnFooterChanged;
			}
		}

		private void OnFooterChanged (object sender, EventArgs e)
		{
			RefreshFooter ();
		}

		internal void ShowSelection ()
		{
			showingSelection = true;
			view.Selection.UnselectAll ();
			foreach (int row in Selection) {
				int index = shown.IndexOf (row);
				if (index >= 0)
					view.Selection.SelectPath (new TreePath (new [] { index }));
			}
			FocusedRow = Selection.Count > 0 ? Selection [0] : -1;
			showingSelection = false;
			SelectionChanged?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>The rows shown as a table of texts, with the captions as column names when asked.</summary>
		public DataTable ToDataTable (bool withCaptions)
		{
			DataTable table = new DataTable (Name);
			for (int i = 0; i < columnController.Count; i++)
				table.Columns.Add (withCaptions ? columnController [i].Caption : columnController [i].Name ?? ("Column" + i));
			foreach (int row in shown)
				table.Rows.Add (columnController.Select (c => (object) c.Cell.Format (ValueOf (row, c.Cell.PropertyName))).ToArray ());
			return table;
		}
	}
}
