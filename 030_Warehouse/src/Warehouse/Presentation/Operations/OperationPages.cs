using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Presentation
{
	/// <summary>The page that edits documents of one type ("/Warehouse/Presentation/OperationEditor").</summary>
	public interface IOperationEditor
	{
		OperationType SupportedType { get; }

		/// <summary>The page of the document of that number (a long), or of a new one.</summary>
		WbpOperationBase GetEditorPage (object parameter);
	}

	/// <summary>How a chooser of documents is used: which documents it lists and what picking one does.</summary>
	public enum DocumentChoiceType
	{
		Direct,
		Preview,
		NonPerformed,
		Performed,
		PostedAndNotPosted,
		Storno,
		// The list of documents to pick one (or several) from
		List,
		ListMultiselect,
		/// <summary>A document is picked to work on (018's reservations chooser).</summary>
		Choose
	}

	/// <summary>
	/// The page of a document: partner, location, date and note, its lines (item, quantity, price),
	/// Save and Close. Save writes the document with its lines and raises <see cref="OperationSaved"/>.
	/// </summary>
	public class WbpOperationBase : WbpBase
	{
		public const string OperationEditorPath = "/Warehouse/Presentation/OperationEditor";

		protected Operation operation;
		protected bool readOnly;
		protected readonly Entry txtPartner = new Entry { Name = "txtPartner", Hexpand = true, IsEditable = false };
		protected readonly Entry txtLocation = new Entry { Name = "txtLocation", Hexpand = true, IsEditable = false };
		protected readonly Entry txtDate = new Entry { Name = "txtDate" };
		protected readonly Entry txtNote = new Entry { Name = "txtNote", Hexpand = true };
		protected readonly Entry txtQuantity = new Entry { Name = "txtQuantity", Text = "1"};
		protected readonly ListStore store = new ListStore (typeof (string), typeof (string), typeof (string), typeof (string), typeof (string));
		protected readonly TreeView grid;
		protected readonly Label lblTotal = new Label { Xalign = 1, Hexpand = true };
		protected readonly Button btnSave = new Button { Name = "btnSave" };
		protected readonly Box additionalButtons = new Box (Orientation.Horizontal, 4);
		private readonly string title;

		public event EventHandler<OperationSavedEventArgs> OperationSaved;

		protected WbpOperationBase (OperationType type, string title, long? id = null)
		{
			this.title = title;
			operation = id.HasValue && id.Value > 0 ? DocumentOperation.GetById (type, id.Value) : null;
			if (id.HasValue && id.Value > 0 && operation == null)
				throw new OperationNotFoundException (type, id.Value);
			operation ??= CreateOperation (type);

			Grid header = new Grid { ColumnSpacing = 6, RowSpacing = 4, MarginTop = 6, MarginStart = 6, MarginEnd = 6 };
			AddRow (header, 0, Translator.GetString ("Partner"), txtPartner, ChooserButton ("btnPartner", ChoosePartner));
			AddRow (header, 1, Translator.GetString ("Location"), txtLocation, ChooserButton ("btnLocation", ChooseLocation));
			AddRow (header, 2, Translator.GetString ("Date"), txtDate, null);
			AddRow (header, 3, Translator.GetString ("Note"), txtNote, null);
			Append (header);

			grid = new TreeView (store) { Name = "grdDetails", HeadersVisible = true, Vexpand = true, Hexpand = true };
			string [] captions = { "Code", "Item", "Quantity", "Price", "Amount" };
			for (int i = 0; i < captions.Length; i++) {
				CellRendererText cell = new CellRendererText ();
				TreeViewColumn column = new TreeViewColumn { Title = Translator.GetString (captions [i]), Resizable = true, Expand = i == 1 };
				column.PackStart (cell, true);
				column.AddAttribute (cell, "text", i);
				grid.AppendColumn (column);
			}
			Add (new ScrolledWindow { Child = grid, Vexpand = true, Hexpand = true });

			Box lines = new Box (Orientation.Horizontal, 6) { MarginStart = 6, MarginEnd = 6 };
			lines.Append (new Label (Translator.GetString ("Quantity")));
			lines.Append (txtQuantity);
			lines.Append (ActionButton ("btnAddItem", Translator.GetString ("Add item..."), (o, e) => AddItem ()));
			lines.Append (ActionButton ("btnRemoveLine", Translator.GetString ("Remove line"), (o, e) => RemoveLine ()));
			lines.Append (lblTotal);
			Append (lines);

			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginBottom = 6, MarginEnd = 6 };
			buttons.Append (additionalButtons);
			btnSave.Label = Translator.GetString ("Save");
			btnSave.Clicked += (o, e) => Save ();
			buttons.Append (btnSave);
			buttons.Append (ActionButton ("btnClose", Translator.GetString ("Close"), (o, e) => Close ()));
			Append (buttons);
			ShowOperation ();
		}

		public override string PageTitle => operation.Id > 0 ? $"{title} {operation.FormattedOperationNumber}" : title;

		public Operation Operation => operation;

		/// <summary>Adds a button other parts bring to the row before Save.</summary>
		public void AppendAdditionalButton (Widget button)
		{
			additionalButtons.Append (button);
		}

		/// <summary>A new document of the type: its own class when one is registered, else a <see cref="DocumentOperation"/>.</summary>
		protected virtual Operation CreateOperation (OperationType type)
		{
			Type known = AddinManager.FindTypes (typeof (Operation)).FirstOrDefault (t => !t.IsAbstract && !t.ContainsGenericParameters &&
				t != typeof (DocumentOperation) && t.GetConstructor (Type.EmptyTypes) != null && ((Operation) Activator.CreateInstance (t)).OperationType == type);
			Operation created = known != null ? (Operation) Activator.CreateInstance (known) : new DocumentOperation (type);
			created.LocationId = Location.GetAll ().FirstOrDefault ()?.Id ?? 0;
			return created;
		}

		/// <summary>Shows the document on the page (not saved yet when it is a copy) and the page in the main window.</summary>
		public void ShowForm (Operation shown)
		{
			if (shown != null) {
				operation = shown;
				ShowOperation ();
			}
			PresentationDomain.MainForm?.AddNewPage (this);
			FormShown?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>A page was shown with a document made elsewhere (<see cref="ShowForm"/>).</summary>
		public static event EventHandler FormShown;

		public WbpOperationBase SetReadOnly (bool value)
		{
			readOnly = value;
			btnSave.Sensitive = !value;
			return this;
		}

		/// <summary>Whether the saved document is finished at the location: it is, once it has its number.</summary>
		public bool WaitForPendingOperationCompletion (Operation saved, long locationId)
		{
			return saved != null && saved.Id > 0 && saved.State == OperationState.Saved;
		}

		protected void ShowOperation ()
		{
			txtPartner.Text = operation.PartnerId > 0 ? Partner.GetById (operation.PartnerId)?.Name ?? operation.PartnerName : string.Empty;
			txtLocation.Text = operation.Location;
			txtDate.Text = BusinessDomain.GetFormattedDate (operation.Date);
			txtNote.Text = operation.Note;
			RefreshLines ();
		}

		private void RefreshLines ()
		{
			store.Clear ();
			// A line of sign -1 (a production's material) shows its quantity as going the other way.
			foreach (OperationDetail line in operation.DetailsBase.Cast<OperationDetail> ())
				store.AppendValues (line.ItemCode, line.ItemName, (line.Sign < 0 ? -line.Quantity : line.Quantity).ToString ("0.###", CultureInfo.CurrentCulture),
					Price (line).ToString ("0.00", CultureInfo.CurrentCulture), (Price (line) * line.Quantity).ToString ("0.00", CultureInfo.CurrentCulture));
			lblTotal.SetText (Translator.GetString ("Total") + ": " + operation.DetailsBase.Cast<OperationDetail> ().Sum (l => Price (l) * l.Quantity).ToString ("0.00", CultureInfo.CurrentCulture));
		}

		private double Price (OperationDetail line)
		{
			return operation.ShowsPriceIn (line) ? line.PriceIn : line.PriceOut;
		}

		/// <summary>Adds a line of the item picked, of the quantity typed, at the item's price.</summary>
		public void AddItem ()
		{
			using ChooseEditItem dialog = new ChooseEditItem (true);
			if (dialog.Run () != ResponseType.Ok || dialog.SelectedItems.Length == 0)
				return;
			AddLine (dialog.SelectedItems [0], Number.ParseExpression (txtQuantity.Text));
		}

		public void AddLine (Item item, double quantity)
		{
			OperationDetail line = (OperationDetail) Activator.CreateInstance (operation.DetailsBase.GetType ().GetGenericArguments () [0], true);
			line.SetItem (item);
			SetLineQuantity (line, quantity);
			operation.DetailsBase.Add (line);
			RefreshLines ();
		}

		/// <summary>Gives a new line the quantity typed (1 when none); a page whose lines mean another quantity sets its own.</summary>
		protected virtual void SetLineQuantity (OperationDetail line, double quantity)
		{
			line.Quantity = quantity <= 0 ? 1 : quantity;
		}

		/// <summary>What a page of a type does to its document just before it is saved; false stops the save.</summary>
		protected virtual bool OnSaving ()
		{
			return true;
		}

		private void RemoveLine ()
		{
			TreePath [] rows = grid.Selection.GetSelectedRows ();
			if (rows.Length == 0)
				return;
			operation.DetailsBase.RemoveAt (rows [0].Indices [0]);
			RefreshLines ();
		}

		private void ChoosePartner ()
		{
			using ChooseEditPartner dialog = new ChooseEditPartner (true, null);
			if (dialog.Run () == ResponseType.Ok && dialog.SelectedItems.Length > 0)
				SetPartner (dialog.SelectedItems [0]);
		}

		public void SetPartner (Partner partner)
		{
			operation.PartnerId = partner.Id;
			operation.PartnerName = partner.Name;
			txtPartner.Text = partner.Name;
		}

		private void ChooseLocation ()
		{
			using ChooseEditLocation dialog = new ChooseEditLocation (true, operation.LocationId);
			if (dialog.Run () == ResponseType.Ok && dialog.SelectedItems.Length > 0)
				SetLocation (dialog.SelectedItems [0]);
		}

		public void SetLocation (Location location)
		{
			operation.LocationId = location.Id;
			txtLocation.Text = location.Name;
		}

		/// <summary>
		/// Saves the document with its lines; refused without a location or a line. On success the
		/// page raises <see cref="OperationSaved"/> and closes.
		/// </summary>
		public bool Save ()
		{
			if (readOnly)
				return false;
			if (operation.LocationId <= 0) {
				MessageError.ShowDialog (Translator.GetString ("Please choose a location."), ErrorSeverity.Warning);
				return false;
			}
			if (!operation.DetailsBase.Cast<OperationDetail> ().Any (l => !Number.IsZero (l.Quantity))) {
				MessageError.ShowDialog (Translator.GetString ("The document has no lines."), ErrorSeverity.Warning);
				return false;
			}
			DateTime date = BusinessDomain.GetDateValue (txtDate.Text);
			if (date != DateTime.MinValue)
				operation.Date = date;
			operation.Note = txtNote.Text;
			if (!OnSaving ())
				return false;
			try {
				operation.Commit ();
			} catch (Exception ex) {
				MessageError.ShowDialog (ex.Message, ErrorSeverity.Error, ex);
				return false;
			}
			OperationSaved?.Invoke (this, new OperationSavedEventArgs (operation, operation.LocationId));
			Close ();
			return true;
		}

		private static void AddRow (Grid header, int row, string caption, Widget field, Widget button)
		{
			header.Attach (new Label (caption) { Xalign = 0 }, 0, row, 1, 1);
			header.Attach (field, 1, row, 1, 1);
			if (button != null)
				header.Attach (button, 2, row, 1, 1);
		}

		private static Button ChooserButton (string name, System.Action choose)
		{
			return ActionButton (name, "...", (o, e) => choose ());
		}

		private static Button ActionButton (string name, string label, EventHandler clicked)
		{
			Button button = new Button { Name = name, Label = label };
			button.Clicked += clicked;
			return button;
		}
	}

	/// <summary>The pages of the documents by their types, from the operation editors the add-ins register.</summary>
	public static class WbpOperationFactory
	{
		public static IOperationEditor GetEditor (OperationType type)
		{
			return AddinManager.GetExtensionObjects<IOperationEditor> (WbpOperationBase.OperationEditorPath).FirstOrDefault (e => e.SupportedType == type);
		}

		/// <summary>A page of a new document of the type; null when no editor serves the type.</summary>
		public static WbpOperationBase Create (OperationType type, OperationDetailsType detailsType = OperationDetailsType.None)
		{
			return GetEditor (type)?.GetEditorPage (null);
		}

		/// <summary>A new, unsaved document of the type with the partner, location, note and lines of the source.</summary>
		public static Operation CloneForEquivalent (Operation source, OperationType type)
		{
			if (source == null)
				return null;
			WbpOperationBase page = Create (type);
			Operation copy = page?.Operation ?? new DocumentOperation (type);
			copy.PartnerId = source.PartnerId;
			copy.PartnerName = source.PartnerName;
			copy.LocationId = source.LocationId;
			copy.Note = source.Note;
			copy.ReferenceDocumentId = source.Id;
			if (source.DetailsBase.Count == 0)
				source.LoadDetails ();
			Type detailType = copy.DetailsBase.GetType ().GetGenericArguments () [0];
			foreach (OperationDetail detail in source.DetailsBase.Cast<OperationDetail> ()) {
				OperationDetail line = (OperationDetail) Activator.CreateInstance (detailType, true);
				line.Populate (detail, false);
				copy.DetailsBase.Add (line);
			}
			return copy;
		}
	}
}
