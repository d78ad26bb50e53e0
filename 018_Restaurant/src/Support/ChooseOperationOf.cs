using System;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;
using Warehouse.Data;
using Warehouse.Data.Model;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation;
using Warehouse.Presentation.Widgets;
using BaseChooser = Warehouse.Presentation.Dialogs;

namespace Restaurant
{
	/// <summary>
	/// The core's chooser of documents with what the restaurant's reservations chooser adds to it: an Annul (delete)
	/// and a Preview button beside the others, the list typed as the chooser's documents (filtered, sorted), rows
	/// highlighted by a style (the chooser's own), the filter's text, and the hooks the chooser overrides (a row activated, Annul, the
	/// first row chosen, the preview shown or not).
	/// </summary>
	public abstract class ChooseOperation<T> : BaseChooser.ChooseOperation<T> where T : Operation
	{
		protected Button btnOK;
		protected PictureButton btnAnnul;
		protected ToggleButton btnPreview;
		protected Entry txtFilter;
		protected bool changingFilter;
		protected bool highlightEntities;
		protected PangoStyle highlight;

		protected ChooseOperation (bool newInstance, DocumentChoiceType choiceType, OperationType operationType)
			: base (newInstance, choiceType, operationType)
		{
		}

		/// <summary>The documents listed; set, they are the list's rows.</summary>
		protected new LazyListModel<T> entities {
			get => base.entities as LazyListModel<T>;
			set {
				base.entities = value;
				if (grid != null)
					grid.Model = value;
			}
		}

		/// <summary>The key the chooser keeps its period under.</summary>
		protected string queryStateKey => GetType ().FullName;

		/// <summary>The box the preview is shown in.</summary>
		protected Box algPreviewWidget => algPreview;

		/// <summary>The document chosen, as the chooser's type.</summary>
		public new T SelectedItem => base.SelectedItem as T;

		protected override void InitializeForm ()
		{
			btnAnnul = new PictureButton { Name = "btnAnnul" };
			btnAnnul.SetText (GetAnnulTitle ());
			btnPreview = new ToggleButton { Label = Translator.GetString ("Preview"), Name = "btnPreview" };
			txtFilter = new Entry { Name = "txtFilter", PlaceholderText = Translator.GetString ("Search") };
			base.InitializeForm ();
			// This chooser's Annul (below) stands for the core's own
			base.btnAnnul.Visible = false;
			btnOK = FindButton (dlgChoose.ContentArea, "btnOK");
			AdditionalButtons.Append (btnAnnul);
			AdditionalButtons.Append (btnPreview);
			AdditionalButtons.Prepend (txtFilter);
			btnAnnul.Clicked += (o, e) => btnAnnul_Clicked (o, e);
			btnPreview.Active = GetPreviewVisible ();
			algPreview.Visible = btnPreview.Active;
			btnPreview.Toggled += (o, e) => {
				SetPreviewVisible (btnPreview.Active);
				algPreview.Visible = btnPreview.Active;
				if (btnPreview.Active)
					previewWidget?.LoadOperation (SelectedItem);
			};
			txtFilter.Changed += (o, e) => {
				if (!changingFilter)
					grid.AutoFilterValue = txtFilter.Text;
			};
			grid.RowActivated += (o, e) => grid_RowActivated (o, e);
			SelectFirstRow ();
		}

		private static Button FindButton (Widget parent, string name)
		{
			for (Widget child = parent?.FirstChild; child != null; child = child.NextSibling) {
				if (child is Button button && child.Name == name)
					return button;
				Button found = FindButton (child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>A row activated (double click, Enter); the base chooses it.</summary>
		protected virtual void grid_RowActivated (object o, RowActivatedArgs args)
		{
		}

		/// <summary>Annul: the chosen document is annulled once confirmed.</summary>
		protected virtual void btnAnnul_Clicked (object o, EventArgs args)
		{
			if (Message.ShowDialog (GetAnnulTitle (), string.Empty, GetAnnulQuestion (), "Yes", MessageButtons.YesNo) != ResponseType.Yes)
				return;
			AnnulOperation ();
			RefreshEntities ();
		}

		/// <summary>Annuls (deletes) the document chosen.</summary>
		protected void AnnulOperation ()
		{
			SelectedItem?.Annul (BusinessDomain.AppConfiguration.LogAllChangesInOperations);
		}

		/// <summary>Reads the documents of the period again and chooses the first.</summary>
		protected void RefreshEntities ()
		{
			GetEntities ();
			SelectFirstRow ();
		}

		/// <summary>The list's columns again (the chooser sets them as it builds the list).</summary>
		protected virtual void InitializeGrid ()
		{
		}

		/// <summary>The first row is chosen, or none when the list is empty.</summary>
		protected virtual void SelectFirstRow ()
		{
			grid.Selection.Clear ();
			if (grid.Model?.Count > 0)
				grid.Selection.Select (0);
		}

		protected virtual void SetPreviewVisible (bool value)
		{
		}

		protected virtual bool GetPreviewVisible () => true;

		/// <summary>Hides the chooser's window.</summary>
		public void Hide ()
		{
			dlgChoose?.Hide ();
		}
	}
}
