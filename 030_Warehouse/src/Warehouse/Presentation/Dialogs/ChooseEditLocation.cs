/*
 * Lists the locations in a chooser grid showing code, name and group name, and edits one of them
 * in a generic form. GetAllEntities loads the locations together with a flat map from group id to
 * name. The grid's group column and the editor's group choice both read that map, so it must be
 * loaded before either of them runs. EditEntity writes the form back into the entity only on OK
 * and returns the result of CommitChanges, or null on cancel.
 */
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The locations: code, name and group; the editor sets those and the price group (a new one takes the default currency).</summary>
	public class ChooseEditLocation : ChooseEdit<Location, LocationsGroup>
	{
		/// <summary>
		/// Maps group id to name and is rebuilt on every GetAllEntities; a location whose group id
		/// isn't in the map shows no group name.
		/// </summary>
		private Dictionary<long, string> groups;

		/// <summary>
		/// Edit mode with nothing preselected; the cast of null selects the id overload rather than
		/// the filter one.
		/// </summary>
		public ChooseEditLocation () : this (false, (long?) null)
		{
		}

		/// <summary>The location of that id is selected (none when null or not found).</summary>
		public ChooseEditLocation (bool pickMode, long? selectedId)
		{
			this.pickMode = pickMode;
			this.selectedId = selectedId;
			Initialize ();
		}

		/// <summary>The locations whose texts hold the filter.</summary>
		public ChooseEditLocation (bool pickMode, string filter, long? selectedId = null)
		{
			this.pickMode = pickMode;
			this.filter = filter;
			this.selectedId = selectedId;
			Initialize ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Locations");
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Code"), l => l.Code);
			AddColumn (Translator.GetString ("Name"), l => l.Name);
			AddColumn (Translator.GetString ("Group"), l => groups.GetValueOrDefault (l.GroupId));
		}

		protected override void GetAllEntities ()
		{
			entities = Location.GetAll ();
			groups = LocationsGroup.GetAllFlat ().ToDictionary (g => g.Id, g => g.Name);
		}

		protected override Location EditEntity (Location entity)
		{
			// A new location gets the default currency's id, or 0 when there is no default
			// currency.
			entity ??= new Location { CurrencyId = Currency.Default?.Id ?? 0 };
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit location" : "New location"));
			Entry code = editor.AddEntry ("txtCode", Translator.GetString ("Code:"), entity.Code);
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			ComboBoxText group = editor.AddChoice ("cboGroup", Translator.GetString ("Group:"),
				groups.Select (g => new KeyValuePair<long, string> (g.Key, g.Value)), entity.GroupId);
			ComboBoxText priceGroup = editor.AddChoice ("cboPriceGroup", Translator.GetString ("Price group:"),
				EditNewPartner.PriceGroups (), (long) entity.PriceGroup);
			if (editor.Run () != ResponseType.Ok)
				return null;
			entity.Code = code.Text.Trim ();
			entity.Name = name.Text.Trim ();
			entity.GroupId = EditNewEntity.GetChoice (group, entity.GroupId);
			entity.PriceGroup = (PriceGroup) EditNewEntity.GetChoice (priceGroup, (long) entity.PriceGroup);
			return entity.CommitChanges ();
		}

		/// <summary>
		/// Reports success once Delete returns.
		/// </summary>
		protected override bool DeleteEntity (Location entity)
		{
			entity.Delete ();
			return true;
		}

		protected override string GetName (Location entity) => entity.Name;
	}
}
