/*
 * A modal dialog that edits a custom query definition in place: the user picks a data source,
 * searches its fields, and builds an ordered list of columns, each with an optional aggregate,
 * plus a list of filter fields. Every edit changes the passed definition at once, and each list
 * view is then rebuilt from it, so the definition is the single source of truth and the list
 * stores only mirror it with row indexes back into it. The shared updating flag silences selection
 * and combo handlers while stores are rebuilt. Run repeats the dialog until Cancel, or until OK
 * with at least one column.
 */
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Pango;
using ButtonsType = Warehouse.Business.MessageButtons;
using Dialog = Gtk.Dialog;
using MessageType = Warehouse.Business.ErrorSeverity;
using ResponseType = Gtk.ResponseType;
using ScrolledWindow = Gtk.ScrolledWindow;
using String = System.String;
using TreeView = Gtk.TreeView;

namespace Warehouse.Reports
{
	public class CustomQueryEditor : Dialog
	{
		/// <summary>
		/// Modified directly by every edit; the dialog keeps no copy of its own to roll back to.
		/// </summary>
		readonly CustomQueryDefinition definition;

		readonly ComboBoxText cboSource = new ComboBoxText { Name = "cboQuerySource", Hexpand = true };
		readonly Entry txtSearch = new Entry { Name = "txtQuerySearch", PlaceholderText = Translator.GetString("Search"), Hexpand = true };
		readonly TreeView listFields;
		/// <summary>
		/// Columns are caption, field name and type name; SelectedField reads the name back from
		/// column 1.
		/// </summary>
		readonly ListStore fieldsStore = new ListStore(typeof(String), typeof(String), typeof(String));
		readonly TreeView listColumns;
		/// <summary>
		/// Column 2 holds the row's index into definition.Columns, which is how a selected row maps
		/// back to the column it shows.
		/// </summary>
		readonly ListStore columnsStore = new ListStore(typeof(String), typeof(String), typeof(Int32));
		readonly TreeView listFilters;
		/// <summary>
		/// Column 1 holds the row's index into definition.Filters.
		/// </summary>
		readonly ListStore filtersStore = new ListStore(typeof(String), typeof(Int32));
		readonly ComboBoxText cboAggregate = new ComboBoxText { Name = "cboQueryAggregate" };
		readonly Label lblStatus = new Label { Xalign = 0, Hexpand = true, Wrap = true, Name = "lblQueryStatus" };

		/// <summary>
		/// Fields of the current source, reloaded only when the source changes; FillFields filters
		/// this cached list rather than querying the source again.
		/// </summary>
		List<DbField> fields = new List<DbField>();
		/// <summary>
		/// The combo entries are appended in this order, so a combo index is an index into this
		/// array: Active 2 means Count.
		/// </summary>
		static readonly CustomQueryAggregate[] aggregates = {
			CustomQueryAggregate.None, CustomQueryAggregate.Sum, CustomQueryAggregate.Count, CustomQueryAggregate.Avg,
			CustomQueryAggregate.Min, CustomQueryAggregate.Max
		};

		public CustomQueryEditor(CustomQueryDefinition definition)
		{
			this.definition = definition;
			Title = Translator.GetString("Query designer");
			Modal = true;
			TransientFor = ComponentHelper.TopWindow;
			DefaultWidth = 900;
			DefaultHeight = 560;

			var root = new Box(Orientation.Vertical, 8) { MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };

			var sourceRow = new Box(Orientation.Horizontal, 8);
			sourceRow.Append(new Label { Text = Translator.GetString("Data source"), Xalign = 0 });
			foreach (var source in CustomQuerySource.All)
				cboSource.AppendText(source.Caption());
			// FindIndex gives -1 when no source has the saved id, and Math.Max then falls back to
			// the first source.
			cboSource.Active = Math.Max(0, CustomQuerySource.All.ToList().FindIndex(s => s.Id == definition.SourceId));
			cboSource.Changed += (o, e) => {
				// Ignores changes made while the dialog itself is setting controls.
				if (updating) return;
				var source = CustomQuerySource.All[cboSource.Active];
				// Choosing the source that is already selected keeps the current columns and
				// filters.
				if (source.Id == definition.SourceId) return;
				definition.SourceId = source.Id;
				//columns and filters belong to the previous source - start clean
				definition.Columns.Clear();
				definition.Filters.Clear();
				LoadFields();
				RefreshColumns();
				RefreshFilters();
			};
			sourceRow.Append(cboSource);
			root.Append(sourceRow);

			var split = new Box(Orientation.Horizontal, 12) { Vexpand = true };

			// ---- available fields ----
			var fieldBox = new Box(Orientation.Vertical, 4) { Hexpand = true };
			fieldBox.Append(new Label { Text = Translator.GetString("Available fields"), Xalign = 0 });
			// Every keystroke refilters the cached field list.
			txtSearch.Changed += (o, e) => FillFields();
			fieldBox.Append(txtSearch);
			listFields = MakeList(fieldsStore, "listQueryFields", Translator.GetString("Field"), 0);
			// Activating a row adds it as a column, the same as the Add column button.
			listFields.RowActivated += (o, e) => AddColumn();
			fieldBox.Append(Scroll(listFields));
			var pick = new Box(Orientation.Horizontal, 4);
			pick.Append(MakeButton(Translator.GetString("Add column"), "btnQueryAddColumn", (o, e) => AddColumn()));
			pick.Append(MakeButton(Translator.GetString("Add filter"), "btnQueryAddFilter", (o, e) => AddFilter()));
			fieldBox.Append(pick);
			split.Append(fieldBox);

			// ---- columns ----
			var columnBox = new Box(Orientation.Vertical, 4) { Hexpand = true };
			columnBox.Append(new Label { Text = Translator.GetString("Columns"), Xalign = 0 });
			listColumns = MakeList(columnsStore, "listQueryColumns", Translator.GetString("Column"), 0);
			// Shows store column 1, the aggregate caption, which is empty for plain values.
			AddColumn(listColumns, Translator.GetString("Aggregate"), 1);
			listColumns.Selection.Changed += (o, e) => SyncAggregate();
			columnBox.Append(Scroll(listColumns));
			var editColumn = new Box(Orientation.Horizontal, 4);
			foreach (var aggregate in aggregates)
				cboAggregate.AppendText(AggregateCaption(aggregate));
			cboAggregate.Active = 0;
			// Changes made by SyncAggregate are not written back, because ApplyAggregate returns
			// while updating is set.
			cboAggregate.Changed += (o, e) => ApplyAggregate();
			editColumn.Append(cboAggregate);
			editColumn.Append(MakeIconButton("go-up-symbolic", Translator.GetString("Up"), (o, e) => MoveColumn(-1)));
			editColumn.Append(MakeIconButton("go-down-symbolic", Translator.GetString("Down"), (o, e) => MoveColumn(+1)));
			editColumn.Append(MakeButton(Translator.GetString("Remove"), "btnQueryColumnRemove", (o, e) => RemoveColumn()));
			columnBox.Append(editColumn);

			columnBox.Append(new Label { Text = Translator.GetString("Filters (asked when the report runs)"), Xalign = 0, MarginTop = 6 });
			listFilters = MakeList(filtersStore, "listQueryFilters", Translator.GetString("Field"), 0);
			columnBox.Append(Scroll(listFilters));
			var filterButtons = new Box(Orientation.Horizontal, 4);
			filterButtons.Append(MakeButton(Translator.GetString("Remove"), "btnQueryFilterRemove", (o, e) => RemoveFilter()));
			columnBox.Append(filterButtons);
			split.Append(columnBox);

			root.Append(split);

			var bottom = new Box(Orientation.Horizontal, 8);
			bottom.Append(MakeButton(Translator.GetString("Test"), "btnQueryTest", (o, e) => Test()));
			bottom.Append(lblStatus);
			root.Append(bottom);

			ContentArea.Append(root);
			AddButton(Translator.GetString("Cancel"), ResponseType.Cancel);
			AddButton(Translator.GetString("OK"), ResponseType.Ok).Name = "btnQueryOK";
			DefaultResponse = ResponseType.Ok;
			root.ShowAll();

			// The first fill runs only after all the widgets exist, because these methods use
			// listColumns, listFilters and cboAggregate.
			LoadFields();
			RefreshColumns();
			RefreshFilters();
		}

		#region controls

		/// <summary>
		/// The view gets one text column bound to the given store column, set to take up the spare
		/// width.
		/// </summary>
		static TreeView MakeList(ListStore store, string name, string title, int column)
		{
			var view = new TreeView(store) { Name = name, HeadersVisible = true, Vexpand = true, Hexpand = true };
			AddColumn(view, title, column, expand: true);
			return view;
		}

		static void AddColumn(TreeView list, string title, int index, bool expand = false)
		{
			var renderer = new CellRendererText { Ellipsize = EllipsizeMode.End };
			var column = new TreeViewColumn { Title = title, Expand = expand, Resizable = true };
			column.PackStart(renderer, true);
			column.AddAttribute(renderer, "text", index);
			list.AppendColumn(column);
		}

		/// <summary>
		/// HeightRequest keeps each list at least 150 pixels tall even when it is empty.
		/// </summary>
		static ScrolledWindow Scroll(Widget child) => new ScrolledWindow {
			Child = child, HscrollbarPolicy = PolicyType.Automatic, VscrollbarPolicy = PolicyType.Automatic,
			Vexpand = true, Hexpand = true, HeightRequest = 150
		};

		static Button MakeButton(string text, string name, EventHandler onClick)
		{
			var button = new Button { Label = text, Name = name };
			button.Clicked += onClick;
			return button;
		}

		static Button MakeIconButton(string icon, string tooltip, EventHandler onClick)
		{
			var button = new Button { Child = new Image { IconName = icon, PixelSize = 16 }, TooltipText = tooltip, Name = icon };
			button.Clicked += onClick;
			return button;
		}
		#endregion

		#region data

		/// <summary>
		/// None shows as "Value" in the combo, but RefreshColumns shows an empty cell for it.
		/// </summary>
		static string AggregateCaption(CustomQueryAggregate aggregate)
		{
			switch (aggregate)
			{
				case CustomQueryAggregate.Sum: return Translator.GetString("Sum");
				case CustomQueryAggregate.Count: return Translator.GetString("Count");
				case CustomQueryAggregate.Avg: return Translator.GetString("Average");
				case CustomQueryAggregate.Min: return Translator.GetString("Minimum");
				case CustomQueryAggregate.Max: return Translator.GetString("Maximum");
				default: return Translator.GetString("Value");
			}
		}

		void LoadFields()
		{
			// With no source, the field list becomes empty instead of failing.
			fields = (definition.Source?.Fields() ?? Enumerable.Empty<DbField>()).ToList();
			FillFields();
		}

		void FillFields()
		{
			var search = txtSearch.Text?.Trim() ?? string.Empty;
			fieldsStore.Clear();
			foreach (var field in fields)
			{
				var caption = CustomQuerySource.FieldCaption(field);
				var name = field.StrongField.ToString();
				// A field is kept when the search matches its caption (culture-aware, ignoring
				// case) or its field name (ordinal, ignoring case). So "hour" still finds
				// CustomQueryOperationHour when the caption is in another language.
				if (search.Length > 0
						&& caption.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) < 0
						&& name.IndexOf(search, StringComparison.OrdinalIgnoreCase) < 0)
					continue;
				fieldsStore.AppendValues(caption, name, ReportProvider.GetDataFieldType(field).ToString());
			}
		}

		DbField SelectedField
		{
			get
			{
				// Returns null when nothing is selected or when the stored name no longer parses.
				if (!listFields.Selection.GetSelected(out TreeIter iter))
					return null;
				return CustomQueryDefinition.ParseField((string)fieldsStore.GetValue(iter, 1));
			}
		}

		int SelectedColumn
		{
			get
			{
				// Returns -1 while the store is being rebuilt, so handlers fired during Clear
				// never read rows that are out of date. The index is also checked against the
				// current column count.
				if (updating || !listColumns.Selection.GetSelected(out TreeIter iter))
					return -1;
				var index = (int)columnsStore.GetValue(iter, 2);
				return index < 0 || index >= definition.Columns.Count ? -1 : index;
			}
		}

		bool updating;

		/// <summary>
		/// Rebuilds the column rows from the definition and selects row select if it exists. It
		/// also clears the status, because any earlier test result no longer matches the query.
		/// </summary>
		void RefreshColumns(int select = -1)
		{
			updating = true;
			columnsStore.Clear();
			for (var i = 0; i < definition.Columns.Count; i++)
			{
				var column = definition.Columns[i];
				var field = column.DbField;
				// A column whose stored name no longer parses is shown by that raw name.
				var caption = field != null ? CustomQuerySource.FieldCaption(field) : column.Field;
				columnsStore.AppendValues(caption, column.Aggregate == CustomQueryAggregate.None ? string.Empty : AggregateCaption(column.Aggregate), i);
			}
			// Cleared before selecting, so SelectedColumn in SyncAggregate can see the new
			// selection.
			updating = false;
			if (select >= 0 && select < definition.Columns.Count)
			{
				listColumns.SetCursor(new TreePath(new[] { select }), null, false);
				listColumns.Selection.SelectPath(new TreePath(new[] { select }));
			}
			SyncAggregate();
			lblStatus.Text = string.Empty;
		}

		void AddColumn()
		{
			var field = SelectedField;
			if (field == null)
				return;
			definition.Columns.Add(new CustomQueryColumn(field));
			// Selects the new column, which is always last.
			RefreshColumns(definition.Columns.Count - 1);
		}

		void RemoveColumn()
		{
			var index = SelectedColumn;
			if (index < 0)
				return;
			definition.Columns.RemoveAt(index);
			// Selects the row that takes the removed one's place, or the new last row. Removing
			// index 2 of 3 selects 1, and removing the only column selects nothing (-1).
			RefreshColumns(Math.Min(index, definition.Columns.Count - 1));
		}

		void MoveColumn(int delta)
		{
			var index = SelectedColumn;
			var target = index + delta;
			// A move past either end is ignored: index 0 with delta -1 gives target -1.
			if (index < 0 || target < 0 || target >= definition.Columns.Count)
				return;
			var column = definition.Columns[index];
			definition.Columns.RemoveAt(index);
			definition.Columns.Insert(target, column);
			RefreshColumns(target);
		}

		void SyncAggregate()
		{
			var index = SelectedColumn;
			updating = true;
			cboAggregate.Sensitive = index >= 0;
			// With no column selected, the combo is disabled and reset to the first entry (None).
			cboAggregate.Active = index >= 0 ? Array.IndexOf(aggregates, definition.Columns[index].Aggregate) : 0;
			updating = false;
		}

		void ApplyAggregate()
		{
			if (updating)
				return;
			var index = SelectedColumn;
			// Active is -1 when the combo has nothing selected, which would be outside the
			// aggregates array.
			if (index < 0 || cboAggregate.Active < 0)
				return;
			definition.Columns[index].Aggregate = aggregates[cboAggregate.Active];
			RefreshColumns(index);
		}

		void RefreshFilters()
		{
			filtersStore.Clear();
			for (var i = 0; i < definition.Filters.Count; i++)
			{
				var field = CustomQueryDefinition.ParseField(definition.Filters[i]);
				// A filter whose name no longer parses is shown by its raw stored name.
				filtersStore.AppendValues(field != null ? CustomQuerySource.FieldCaption(field) : definition.Filters[i], i);
			}
		}

		void AddFilter()
		{
			var field = SelectedField;
			if (field == null)
				return;
			var name = field.StrongField.ToString();
			// The same field is never added as a filter twice.
			if (definition.Filters.Contains(name))
				return;
			definition.Filters.Add(name);
			RefreshFilters();
		}

		void RemoveFilter()
		{
			if (!listFilters.Selection.GetSelected(out TreeIter iter))
				return;
			var index = (int)filtersStore.GetValue(iter, 1);
			// A stale row index is skipped, but the list is rebuilt either way.
			if (index >= 0 && index < definition.Filters.Count)
				definition.Filters.RemoveAt(index);
			RefreshFilters();
		}

		void Test()
		{
			try
			{
				// Runs the report with the definition as it stands now, so nothing needs to be
				// saved first.
				var result = new CustomQueryReport(definition).ExecuteReport(false);
				// Only the row count is needed, so the lazy result is counted and then disposed.
				var rows = ((LazyListModel<LazyTableDataRow>)result.Result).Count;
				((LazyListModel<LazyTableDataRow>)result.Result).Dispose();
				lblStatus.Text = String.Format(Translator.GetString("{0} rows with the default filters."), rows);
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, MessageType.Error);
				// The inner exception's message is preferred, since it usually holds the database
				// error text.
				lblStatus.Text = (ex.InnerException ?? ex).Message;
			}
		}
		#endregion

		/// <summary>Cancel closes at once, OK needs at least a column to query.</summary>
		public ResponseType Run()
		{
			// Registered as a modal dialog for the whole loop; the finally block always
			// unregisters it and hides the dialog.
			DialogBase.PushModalDialog(this, "CustomQuery");
			try
			{
				while (true)
				{
					var response = (ResponseType)WidgetCompat.Run(this);
					if (response != ResponseType.Ok)
						return response;
					// OK with no columns shows a warning and runs the dialog again instead of
					// closing it.
					if (definition.Columns.Count > 0)
						return ResponseType.Ok;
					MessageError.ShowDialog(Translator.GetString("Add at least one column."), MessageType.Warning, messageButtons: ButtonsType.OK);
				}
			}
			finally
			{
				DialogBase.PopModalDialog(this, "CustomQuery");
				Hide();
			}
		}
	}
}
