using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// How a chooser answered: its callers compare it with a <see cref="ResponseType"/> and with the
	/// response's number alike.
	/// </summary>
	public readonly struct DialogResponse : IEquatable<DialogResponse>
	{
		private readonly ResponseType response;

		public DialogResponse (ResponseType response)
		{
			this.response = response;
		}

		public static implicit operator ResponseType (DialogResponse value) => value.response;

		public static implicit operator int (DialogResponse value) => (int) value.response;

		public static implicit operator DialogResponse (ResponseType value) => new DialogResponse (value);

		public static readonly DialogResponse Ok = new DialogResponse (ResponseType.Ok);

		public static bool operator == (DialogResponse left, DialogResponse right) => left.response == right.response;

		public static bool operator != (DialogResponse left, DialogResponse right) => left.response != right.response;

		public static bool operator == (DialogResponse left, ResponseType right) => left.response == right;

		public static bool operator != (DialogResponse left, ResponseType right) => left.response != right;

		public static bool operator == (DialogResponse left, int right) => (int) left.response == right;

		public static bool operator != (DialogResponse left, int right) => (int) left.response != right;

		public bool Equals (DialogResponse other) => response == other.response;

		public override bool Equals (object obj) => obj is DialogResponse other && Equals (other);

		public override int GetHashCode () => (int) response;

		public override string ToString () => response.ToString ();
	}

	/// <summary>The group type of the lists whose entities have no groups.</summary>
	public class EmptyGroup
	{
	}

	/// <summary>
	/// A list of entities with a find box, New, Edit and Delete, and OK and Cancel. A double click
	/// picks the row in pick mode and opens its editor otherwise; <see cref="SelectedItems"/> are the
	/// rows selected (several with Ctrl or Shift). Deleted entities stay in their table, marked.
	/// </summary>
	public abstract class ChooseEdit<T, TGroup> : DialogBase where T : class
	{
		private static readonly PropertyInfo idProperty = typeof (T).GetProperty ("Id");
		private readonly List<(string caption, Func<T, string> text)> columns = new List<(string, Func<T, string>)> ();

		protected Dialog dlgChooseEdit;
		protected Grid tblFilter;
		protected Entry txtFilter;
		/// <summary>The list: in the columns <see cref="AddColumn"/> gave, or in those a dialog gives it (its ColumnController).</summary>
		protected Warehouse.Component.ListView.ListView grid;
		protected Box hboButtons;
		protected Box hboExtraButtons;
		protected Button btnNew;
		protected Button btnEdit;
		protected Button btnDelete;
		protected Button btnOK;
		protected Button btnCancel;
		protected EntityList<T> entities = new List<T> ();
		/// <summary>The panel beside the list the Groups toggle shows (the details of the selected row).</summary>
		protected Box algGridGroups;
		protected ToggleButton btnGroups;
		/// <summary>The id of the row selected when the list is filled.</summary>
		protected long? selectedId;
		protected bool pickMode;
		protected string filter;

		public override Dialog DialogControl => dlgChooseEdit;

		/// <summary>The selected entities, in the list's order.</summary>
		public T [] SelectedItems => grid.Model == null ? new T [0]
			: grid.Selection.Where (i => i < grid.Model.Count).Select (i => grid.Model [i] as T).Where (e => e != null).ToArray ();

		/// <summary>The texts naming the selected entities; null when the list has none to give.</summary>
		public virtual string [] SelectedEntitiesText => SelectedItems.Select (GetName).ToArray ();

		/// <summary>The list is in columns of the dialog's own (set on the grid), filled by the dialog or when it runs.</summary>
		private bool OwnColumns => columns.Count == 0;

		public event ResponseHandler Response
		{
			add => dlgChooseEdit.Response += value;
			remove => dlgChooseEdit.Response -= value;
		}

		/// <summary>Shows the list, reloaded, without waiting for an answer (see <see cref="Response"/>).</summary>
		public void Show ()
		{
			ReinitializeGrid ();
			PushModalDialog (dlgChooseEdit, GetType ().Name);
			dlgChooseEdit.Present ();
		}

		public void Hide ()
		{
			PopModalDialog (dlgChooseEdit);
			dlgChooseEdit.Hide ();
		}

		public new DialogResponse Run ()
		{
			if (OwnColumns && grid.Model == null)
				ReinitializeGrid ();
			return new DialogResponse (base.Run ());
		}

		/// <summary>Closes the list as if cancelled.</summary>
		public void Dismiss ()
		{
			dlgChooseEdit.Respond (ResponseType.Cancel);
		}

		/// <summary>Adds a button after Delete, with the image (when given) before the label.</summary>
		public Button AppendExtraButton (string label, Image image, EventHandler clicked)
		{
			Box content = new Box (Orientation.Horizontal, 4);
			if (image != null)
				content.Append (image);
			content.Append (new Label (label));
			Button button = new Button { Child = content };
			button.Clicked += clicked;
			hboExtraButtons.Append (button);
			return button;
		}

		protected override void InitializeForm ()
		{
			dlgChooseEdit = new Dialog { DefaultWidth = 640, DefaultHeight = 460 };
			Box vbox = new Box (Orientation.Vertical, 6) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12, Vexpand = true };

			tblFilter = new Grid { ColumnSpacing = 6 };
			txtFilter = new Entry { Name = "txtFilter", Hexpand = true, Text = filter ?? string.Empty };
			txtFilter.Changed += (o, e) => ReinitializeGrid ();
			tblFilter.Attach (new Label (Translator.GetString ("Find:")), 0, 0, 1, 1);
			tblFilter.Attach (txtFilter, 1, 0, 1, 1);
			vbox.Append (tblFilter);

			grid = new Warehouse.Component.ListView.ListView { Name = "grid", AllowMultipleSelect = true, Vexpand = true };
			InitializeGrid ();
			if (!OwnColumns) {
				Warehouse.Component.ListView.ColumnController controller = new Warehouse.Component.ListView.ColumnController ();
				for (int i = 0; i < columns.Count; i++)
					controller.Add (new Warehouse.Component.ListView.Column (columns [i].caption, new Warehouse.Component.ListView.CellFunc<T> (columns [i].text), i == 1 ? 1 : 0.1));
				grid.ColumnController = controller;
			}
			grid.SelectionChanged += (o, e) => btnEdit.Sensitive = btnDelete.Sensitive = grid.Selection.Count > 0;
			grid.RowActivated += (o, e) => {
				if (pickMode)
					dlgChooseEdit.Respond (ResponseType.Ok);
				else
					btnEdit_Clicked (o, e);
			};
			Box hboGrid = new Box (Orientation.Horizontal, 6) { Vexpand = true };
			hboGrid.Append (new ScrolledWindow { Child = grid, Vexpand = true, Hexpand = true, HscrollbarPolicy = PolicyType.Automatic });
			hboGrid.Append (algGridGroups = new Box (Orientation.Vertical, 0) { Visible = false });
			vbox.Append (hboGrid);

			hboButtons = new Box (Orientation.Horizontal, 6);
			btnNew = AddButton ("btnNew", (o, e) => btnNew_Clicked (o, e));
			btnEdit = AddButton ("btnEdit", (o, e) => btnEdit_Clicked (o, e));
			btnDelete = AddButton ("btnDelete", (o, e) => btnDelete_Clicked (o, e));
			hboButtons.Append (hboExtraButtons = new Box (Orientation.Horizontal, 6));
			btnGroups = new ToggleButton { Name = "btnGroups", Label = Translator.GetString ("Details"), Visible = false };
			btnGroups.Toggled += (o, e) => btnGroups_Toggled (o, e);
			hboButtons.Append (btnGroups);
			hboButtons.Append (new Label (string.Empty) { Hexpand = true });
			btnCancel = AddButton ("btnCancel", (o, e) => dlgChooseEdit.Respond (ResponseType.Cancel));
			btnOK = AddButton ("btnOK", (o, e) => dlgChooseEdit.Respond (ResponseType.Ok));
			vbox.Append (hboButtons);
			dlgChooseEdit.ContentArea.Append (vbox);

			if (!OwnColumns)
				ReinitializeGrid ();
			InitializeFormStrings ();
			base.InitializeForm ();
		}

		private Button AddButton (string name, EventHandler clicked)
		{
			Button button = new Button { Name = name };
			button.Clicked += clicked;
			hboButtons.Append (button);
			return button;
		}

		protected override void InitializeFormStrings ()
		{
			btnNew.Label = Translator.GetString ("New");
			btnEdit.Label = Translator.GetString ("Edit");
			btnDelete.Label = Translator.GetString ("Delete");
			btnCancel.Label = Translator.GetString ("Cancel");
			btnOK.Label = Translator.GetString ("OK");
		}

		/// <summary>Adds the columns with <see cref="AddColumn"/>, or gives the grid a ColumnController of its own.</summary>
		protected virtual void InitializeGrid ()
		{
		}

		/// <summary>The Groups (details) toggle shows or hides the panel beside the list.</summary>
		protected virtual void btnGroups_Toggled (object sender, EventArgs e)
		{
			algGridGroups.Visible = btnGroups.Active;
		}

		protected void AddColumn (string caption, Func<T, string> text)
		{
			columns.Add ((caption, text));
		}

		/// <summary>Loads <see cref="entities"/>.</summary>
		protected abstract void GetAllEntities ();

		/// <summary>Shows the editor of the entity (a new one when null); the entity saved, or null.</summary>
		protected virtual T EditEntity (T entity)
		{
			return null;
		}

		/// <summary>Deletes the entity; false when it stays.</summary>
		protected virtual bool DeleteEntity (T entity)
		{
			return false;
		}

		/// <summary>Reloads the entities and shows those the find text matches, the selected one selected.</summary>
		protected virtual void ReinitializeGrid ()
		{
			long? keep = selectedId ?? SelectedItems.Select (GetId).Cast<long?> ().FirstOrDefault ();
			GetAllEntities ();
			selectedId = null;
			if (OwnColumns) {
				grid.EnableAutoFilter = true;
				grid.SetAutoFilter (txtFilter.Text.Trim (), false);
				grid.Model = entities;
				return;
			}
			string find = txtFilter.Text.Trim ();
			List<T> shown = entities.Where (e => find.Length == 0 ||
				columns.Any (c => (c.text (e) ?? string.Empty).Contains (find, StringComparison.CurrentCultureIgnoreCase))).ToList ();
			grid.Model = new Warehouse.Data.Model.BindingListModel (shown);
			int index = keep == null ? -1 : shown.FindIndex (e => GetId (e) == keep);
			if (index >= 0)
				grid.Selection.Select (index);
			else
				grid.Selection.Clear ();
			btnEdit.Sensitive = btnDelete.Sensitive = grid.Selection.Count > 0;
		}

		protected static long GetId (T entity)
		{
			return Convert.ToInt64 (idProperty.GetValue (entity));
		}

		protected virtual void btnNew_Clicked (object sender, EventArgs e)
		{
			T saved = EditEntity (null);
			if (saved == null)
				return;
			selectedId = GetId (saved);
			ReinitializeGrid ();
		}

		protected virtual void btnEdit_Clicked (object sender, EventArgs e)
		{
			T entity = SelectedItems.FirstOrDefault ();
			if (entity == null)
				return;
			T saved = EditEntity (entity);
			if (saved == null)
				return;
			selectedId = GetId (saved);
			ReinitializeGrid ();
		}

		protected virtual void btnDelete_Clicked (object sender, EventArgs e)
		{
			T [] selected = SelectedItems;
			if (selected.Length == 0)
				return;
			if (selected.Length == 1 ? !AskDeleteSingleEntity (selected [0]) : !AskDeleteMultipleEntities (selected.Length))
				return;
			foreach (T entity in selected)
				DeleteEntity (entity);
			ReinitializeGrid ();
		}

		/// <summary>The text naming the entity in the question before it is deleted.</summary>
		protected virtual string GetName (T entity)
		{
			return entity?.ToString () ?? string.Empty;
		}

		protected virtual bool AskDeleteSingleEntity (T entity)
		{
			return Ask (string.Format (Translator.GetString ("Do you want to delete \"{0}\"?"), GetName (entity)));
		}

		protected virtual bool AskDeleteMultipleEntities (int entitiesCount)
		{
			return Ask (string.Format (Translator.GetString ("Do you want to delete the {0} selected entries?"), entitiesCount));
		}

		private static bool Ask (string question)
		{
			return Message.ShowDialog (Translator.GetString ("Delete"), null, question, "Warning.png",
				MessageButtons.YesNo) == ResponseType.Yes;
		}
	}
}
