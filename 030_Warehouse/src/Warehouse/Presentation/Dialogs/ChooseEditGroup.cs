using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The groups of items, partners or locations: code and name.</summary>
	public class ChooseEditGroup<TGroup> : ChooseEdit<TGroup, EmptyGroup> where TGroup : DbEntity<TGroup>, IEntityGroup<TGroup>, new ()
	{
		private readonly string title;

		/// <summary>The group of that id is selected (none when null or not found).</summary>
		public ChooseEditGroup (string title, long? selectedId)
		{
			this.title = title;
			pickMode = true;
			this.selectedId = selectedId;
			Initialize ();
		}

		/// <summary>The group selected, or null.</summary>
		public TGroup GetSelectedGroup ()
		{
			return SelectedItems.FirstOrDefault ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = title;
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Code"), g => g.Code);
			AddColumn (Translator.GetString ("Name"), g => g.Name);
		}

		protected override void GetAllEntities ()
		{
			entities = TGroup.GetAllFlat ();
		}

		protected override TGroup EditEntity (TGroup entity)
		{
			entity ??= new TGroup ();
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit group" : "New group"));
			Entry code = editor.AddEntry ("txtCode", Translator.GetString ("Code:"), entity.Code);
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			if (editor.Run () != ResponseType.Ok)
				return null;
			entity.Code = code.Text.Trim ();
			entity.Name = name.Text.Trim ();
			return entity.CommitChanges ();
		}

		protected override bool DeleteEntity (TGroup entity)
		{
			// Its items (partners, locations) would keep the id of a group no list shows.
			if (entity.HasMembers ()) {
				MessageError.ShowDialog (string.Format (Translator.GetString ("The group \"{0}\" still holds entries: move them to another group first."), entity.Name), ErrorSeverity.Warning);
				return false;
			}
			entity.Delete ();
			return true;
		}

		protected override string GetName (TGroup entity) => entity.Name;
	}
}
