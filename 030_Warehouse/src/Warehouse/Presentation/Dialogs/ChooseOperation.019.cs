using System;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Component;
using Warehouse.Component.ListView;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>What the choosers of 019 (drafts and sales waiting for transport) change in the document chooser.</summary>
	public abstract partial class ChooseOperation<T>
	{
		/// <summary>Annuls the document picked, after asking.</summary>
		protected Button btnAnnul;

		/// <summary>Whether rows are shown highlighted (<see cref="highlight"/>), as a subclass tells.</summary>
		protected bool highlightEntities;

		protected PangoStyle highlight;

		/// <summary>The key the chooser keeps its date filter under.</summary>
		protected string queryStateKey => GetType ().FullName;

		/// <summary>The box of the chooser's further buttons.</summary>
		protected Box vbxAdditionalButtons => AdditionalButtons;

		/// <summary>Sets the list's columns and rows once it is made; the base keeps its columns.</summary>
		protected virtual void InitializeGrid ()
		{
		}

		protected void AddNumberColumn (ColumnController columns)
		{
			columns.Add (new Column (Translator.GetString ("Number"), new CellTextNumber ("Id") { FixedDigits = 10 }, 0.1, "Id"));
		}

		/// <summary>The first row is picked, when there is one.</summary>
		protected void SelectFirstRow ()
		{
			if (grid.Model == null || grid.Model.Count == 0)
				return;
			grid.Selection.Select (0);
			grid.FocusRow (0);
		}

		protected void grid_CellStyleProvider (object sender, CellStyleQueryEventArgs args)
		{
			if (highlightEntities)
				args.Style = highlight;
		}

		protected void grid_CellFocusIn (object sender, CellEventArgs args)
		{
			previewWidget?.LoadOperation (SelectedItem);
		}

		private void AddAnnulButton (Box box)
		{
			btnAnnul = new Button { Name = "btnAnnul", Label = GetAnnulTitle () };
			btnAnnul.Clicked += (o, e) => {
				Operation operation = SelectedItem;
				if (operation == null || Message.ShowDialog (GetAnnulTitle (), null, GetAnnulQuestion (), null, MessageButtons.YesNo) != ResponseType.Yes)
					return;
				operation.Annul (true);
				GetEntities ();
				grid.Model = entities;
			};
			box.Append (btnAnnul);
		}
	}
}
