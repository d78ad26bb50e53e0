/*
 * Provides the document choosers: a static event that add-ins handle when a chooser opens, a base
 * dialog with a box for extra buttons, and ChooseOperation<T>, which lists the documents of a date
 * period beside a preview. InitializeForm builds the date filter, the grid and the buttons. Reload
 * then loads entities through the virtual GetEntities, stores the filter under the dialog's class
 * and selects the first row. Pick closes with OK only when the document may be edited or viewed
 * read-only, and callers read the choice through SelectedItem. The file also holds the transfer
 * chooser and the cash-book type editor, which keeps deleted types as rows flagged Deleted.
 */
using System;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Reporting;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Preview;
using Warehouse.Presentation.Reporting;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>Tells when a chooser of documents opens (the sender); add-ins add their buttons.</summary>
	public static class ChooseOperation
	{
		public static event EventHandler ChooseOperationOpened;

		public static void OnOpened (DialogBase dialog)
		{
			ChooseOperationOpened?.Invoke (dialog, EventArgs.Empty);
		}
	}

	/// <summary>A dialog to choose from a list, with a box where add-ins put more buttons.</summary>
	public abstract class Choose : DialogBase
	{
		/// <summary>The buttons beside OK and Cancel; add-ins add their own.</summary>
		public Box AdditionalButtons { get; protected set; }
	}

	/// <summary>
	/// A list of documents of a period (number, partner, location, date) to pick one from, with its
	/// preview beside; the subclass loads the documents (<see cref="GetEntities"/>).
	/// </summary>
	public abstract partial class ChooseOperation<T> : Choose
	{
		protected Dialog dlgChoose;
		protected readonly DocumentChoiceType choiceType;
		protected readonly OperationType operationType;
		protected IListModel entities;
		protected ListView grid;
		protected ReportFilterDateRange reportFilterDateRange;
		protected Box algPreview;
		protected PreviewOperation previewWidget;
		/// <summary>
		/// Set by CanEditOperation in Pick; true means the document was picked only to be viewed.
		/// </summary>
		protected bool readOnlyView;

		protected ChooseOperation (bool newInstance, DocumentChoiceType choiceType, OperationType operationType)
		{
			this.choiceType = choiceType;
			this.operationType = operationType;
			Initialize ();
		}

		public override Dialog DialogControl => dlgChoose;

		public bool ReadOnlyView => readOnlyView;

		/// <summary>
		/// Hides the base Run so that its response comes back wrapped in a DialogResponse.
		/// </summary>
		public new DialogResponse Run ()
		{
			return new DialogResponse (base.Run ());
		}

		protected override void InitializeForm ()
		{
			dlgChoose = new Dialog { Name = "dlgChooseOperation", DefaultWidth = 820, DefaultHeight = 480 };
			Box vbox = new Box (Orientation.Vertical, 6) { MarginTop = 8, MarginBottom = 8, MarginStart = 8, MarginEnd = 8, Vexpand = true };
			Box top = new Box (Orientation.Horizontal, 6);
			top.Append (GetSmallIcon ());
			reportFilterDateRange = new ReportFilterDateRange (true, true, DataFilterLabel.DateRange, DataField.OperationDate);
			// Restores the filter last used by this exact class; the first time, the period is
			// this month with no fixed dates.
			DataFilter saved = DocumentQueryState.TryGetByClass (GetType ().FullName, out DataQuery query) ? query.Filters.FirstOrDefault () : null;
			reportFilterDateRange.SetDataFilter (saved ?? new DataFilter { Values = new object [] { null, null, FilterDateRange.DateRanges.ThisMonth } });
			// Every change of the period reloads the grid and saves the filter again.
			reportFilterDateRange.FilterChanged += (o, e) => Reload ();
			top.Append (reportFilterDateRange.Label);
			top.Append (reportFilterDateRange.EntryWidget);
			vbox.Append (top);

			Box middle = new Box (Orientation.Horizontal, 6) { Vexpand = true };
			grid = new ListView { Name = "grid", AllowMultipleSelect = false };
			ColumnController columns = new ColumnController ();
			columns.Add (new Column (Translator.GetString ("Number"), new CellTextNumber ("Id") { FixedDigits = 10 }, 0.1, "Id"));
			AddPartnerColumn (columns);
			columns.Add (new Column (Translator.GetString ("Location"), "Location", 0.2, "Location"));
			columns.Add (new Column (Translator.GetString ("Date"), new CellTextDate ("Date"), 0.1, "Date"));
			grid.ColumnController = columns;
			// Subclasses add or change columns after the standard ones.
			InitializeGrid ();
			grid.RowActivated += (o, e) => Pick ();
			// The preview follows the focused row, and SelectedItem may be null at that point.
			grid.SelectionChanged += (o, e) => previewWidget?.LoadOperation (SelectedItem);
			middle.Append (new ScrolledWindow { Child = grid, Vexpand = true, Hexpand = true });
			algPreview = new Box (Orientation.Vertical, 0) { WidthRequest = 280 };
			previewWidget = GetPreviewWidget ();
			if (previewWidget != null)
				algPreview.Append (previewWidget);
			middle.Append (algPreview);
			vbox.Append (middle);

			Box buttons = new Box (Orientation.Horizontal, 6);
			AdditionalButtons = new Box (Orientation.Horizontal, 6) { Hexpand = true };
			buttons.Append (AdditionalButtons);
			// An annul button, if one is added, goes after the add-in box and before Cancel.
			AddAnnulButton (buttons);
			Button btnCancel = new Button { Name = "btnCancel", Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgChoose.Respond (ResponseType.Cancel);
			Button btnOK = new Button { Name = "btnOK", Label = Translator.GetString ("OK") };
			btnOK.Clicked += (o, e) => Pick ();
			buttons.Append (btnCancel);
			buttons.Append (btnOK);
			vbox.Append (buttons);
			dlgChoose.ContentArea.Append (vbox);
			InitializeFormStrings ();
			// Reload runs before base.InitializeForm, so the first rows are loaded and selected
			// before the base finishes with the dialog.
			Reload ();
			base.InitializeForm ();
		}

		protected override void InitializeFormStrings ()
		{
			dlgChoose.Title = Translator.GetString ("Choose a document");
		}

		/// <summary>
		/// The model is reassigned only when GetEntities produced a different list object. The
		/// filter is saved under the class's full name, the same key InitializeForm reads back.
		/// With nothing selected, e.g. after the first load, the first row is chosen.
		/// </summary>
		private void Reload ()
		{
			GetEntities ();
			if (grid.Model != entities)
				grid.Model = entities;
			DocumentQueryState.SetByClass (GetType ().FullName, new DataQuery (reportFilterDateRange.GetDataFilter ()));
			if (grid.Selection.Count == 0 && entities?.Count > 0)
				grid.Selection.Select (0);
		}

		/// <summary>The documents of the period; the subclass loads <see cref="entities"/> and then calls this.</summary>
		protected virtual void GetEntities ()
		{
			// The base loads only when entities is still null, so a list that a subclass assigned
			// first is kept; it also sets the model itself, so Reload's check then finds the two
			// equal.
			if (entities == null)
				entities = BusinessDomain.DataAccessProvider.GetAllOperations (operationType, GetDateFilter ());
			grid.Model = entities;
		}

		/// <summary>The period chosen, with the partner and location the user is locked to.</summary>
		protected DataQuery GetDateFilter ()
		{
			DataQuery query = new DataQuery (reportFilterDateRange.GetDataFilter ());
			// The ref lets AddPartnerLocationFilters change or replace the query it was given.
			Operation.AddPartnerLocationFilters (ref query);
			return query;
		}

		private void Pick ()
		{
			if (SelectedItem == null)
				return;
			string message = null;
			// Preview choices skip the check. Otherwise the dialog closes when the document can be
			// edited, or when CanEditOperation sets readOnlyView to allow viewing, and stays open
			// in every other case.
			if (choiceType != DocumentChoiceType.Preview && !BusinessDomain.CanEditOperation (SelectedItem, ref message, ref readOnlyView) && !readOnlyView)
				return;
			dlgChoose.Respond (ResponseType.Ok);
		}

		protected virtual Image GetIcon () => FormHelper.LoadImage (GetIconName (), 32, 32);

		protected virtual Image GetSmallIcon () => FormHelper.LoadImage (GetIconName (), 16, 16);

		protected virtual string GetIconName () => "Icons.Icon.png";

		protected virtual void AddPartnerColumn (ColumnController columns)
		{
			columns.Add (new Column (Translator.GetString ("Partner"), "PartnerName", 0.2, "PartnerName"));
		}

		protected virtual string GetAnnulTitle () => Translator.GetString ("Annul");

		protected virtual string GetAnnulQuestion () => Translator.GetString ("Do you want to annul the selected document?");

		protected virtual PreviewOperation GetPreviewWidget () => new PreviewOperation ();

		/// <summary>
		/// The focused row decides, not the selection; a row out of range, or one that isn't an
		/// Operation, gives null.
		/// </summary>
		public Operation SelectedItem => grid.FocusedRow >= 0 && entities != null && grid.FocusedRow < entities.Count ? entities [grid.FocusedRow] as Operation : null;

		public long? SelectedItemId => SelectedItem?.Id;
	}

	/// <summary>A chooser of the documents of one type.</summary>
	public class ChooseSale : ChooseOperation<Operation>
	{
		public ChooseSale (bool newInstance, DocumentChoiceType choiceType, OperationType operationType)
			: base (newInstance, choiceType, operationType)
		{
		}

		protected override void GetEntities ()
		{
			// Loads a fresh list on every reload, so a changed period takes effect; the base then
			// sets that list as the model.
			entities = BusinessDomain.DataAccessProvider.GetAllOperations (operationType, GetDateFilter ());
			base.GetEntities ();
		}
	}

	/// <summary>A chooser of the transfers.</summary>
	public class ChooseTransfer : ChooseSale
	{
		public ChooseTransfer (bool newInstance, DocumentChoiceType choiceType)
			: base (newInstance, choiceType, OperationType.Transfer)
		{
		}
	}

	/// <summary>The user's cash-book types: a name and the built-in type whose direction it takes.</summary>
	public class ChooseEditCashbookType : ChooseEdit<CashbookType, EmptyGroup>
	{
		public ChooseEditCashbookType ()
		{
			Initialize ();
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Name"), t => t.Name);
			AddColumn (Translator.GetString ("Type"), t => Translator.GetString (t.BaseType.ToString ()));
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Cash book types");
		}

		protected override void GetAllEntities ()
		{
			// Lists only the rows not flagged as deleted, ordered by name.
			entities = BusinessDomain.DataAccessProvider.ExecuteList<CashbookType> ("SELECT * FROM cashbooktypes WHERE Deleted = @deleted ORDER BY Name", new DbParam ("deleted", 0));
		}

		protected override CashbookType EditEntity (CashbookType entity)
		{
			using Dialog dialog = new Dialog { Title = Translator.GetString ("Cash book type"), Modal = true, TransientFor = dlgChooseEdit };
			Entry name = new Entry { Name = "txtName", Text = entity?.Name ?? string.Empty };
			ComboBoxText type = new ComboBoxText { Name = "cboBaseType" };
			TurnoverType [] types = { TurnoverType.EntryIncome, TurnoverType.EntryExpense, TurnoverType.PaymentIncome, TurnoverType.PaymentExpense };
			foreach (TurnoverType t in types)
				type.AppendText (Translator.GetString (t.ToString ()));
			// A new entity, or a type not among the four, selects the first type, EntryIncome.
			type.Active = Math.Max (0, Array.IndexOf (types, entity?.BaseType ?? TurnoverType.EntryIncome));
			Box box = new Box (Orientation.Vertical, 6) { MarginTop = 8, MarginBottom = 8, MarginStart = 8, MarginEnd = 8 };
			box.Append (name);
			box.Append (type);
			dialog.ContentArea.Append (box);
			dialog.AddButton (Translator.GetString ("Cancel"), ResponseType.Cancel);
			dialog.AddButton (Translator.GetString ("OK"), ResponseType.Ok);
			ResponseType response = dialog.Run ();
			dialog.Hide ();
			// Cancel or an empty name returns null and leaves the entity untouched; only after
			// this check is a missing entity created.
			if (response != ResponseType.Ok || name.Text.Trim ().Length == 0)
				return null;
			entity ??= new CashbookType ();
			entity.Name = name.Text.Trim ();
			// Math.Max covers the case of no active row by taking the first type.
			entity.BaseType = types [Math.Max (0, type.Active)];
			entity.CommitChanges ();
			return entity;
		}

		protected override bool DeleteEntity (CashbookType entity)
		{
			// Flags the row as deleted instead of removing it; success means at least one row was
			// updated, so an id that isn't found gives false.
			return BusinessDomain.DataAccessProvider.ExecuteNonQuery ("UPDATE cashbooktypes SET Deleted = @deleted WHERE ID = @id", new DbParam ("deleted", 1), new DbParam ("id", entity.Id)) > 0;
		}

		protected override string GetName (CashbookType entity) => entity.Name;
	}
}
