using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The groups of locations: code and name.</summary>
	public class ChooseEditLocationsGroup : ChooseEdit<LocationsGroup, EmptyGroup>
	{
		/// <summary>The group of that id is selected (none when null or not found).</summary>
		public ChooseEditLocationsGroup (long? selectedId)
		{
			pickMode = true;
			this.selectedId = selectedId;
			Initialize ();
		}

		/// <summary>The group selected, or null.</summary>
		public LocationsGroup GetSelectedGroup ()
		{
			return SelectedItems.FirstOrDefault ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Locations groups");
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Code"), g => g.Code);
			AddColumn (Translator.GetString ("Name"), g => g.Name);
		}

		protected override void GetAllEntities ()
		{
			entities = LocationsGroup.GetAllFlat ();
		}

		protected override LocationsGroup EditEntity (LocationsGroup entity)
		{
			entity ??= new LocationsGroup ();
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit group" : "New group"));
			Entry code = editor.AddEntry ("txtCode", Translator.GetString ("Code:"), entity.Code);
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			if (editor.Run () != ResponseType.Ok)
				return null;
			entity.Code = code.Text.Trim ();
			entity.Name = name.Text.Trim ();
			return entity.CommitChanges ();
		}

		protected override bool DeleteEntity (LocationsGroup entity)
		{
			entity.Delete ();
			return true;
		}

		protected override string GetName (LocationsGroup entity) => entity.Name;
	}
}
