using System.Globalization;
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

		/// <summary>
		/// A group's code has three characters a level (018 takes a group's first three as its parent,
		/// 017 its depth from the length): New proposes the next free one, and a shorter code is refused
		/// (the first start's groups keep their code 1).
		/// </summary>
		protected override TGroup EditEntity (TGroup entity)
		{
			entity ??= new TGroup { Code = NextCode () };
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit group" : "New group"));
			Entry code = editor.AddEntry ("txtCode", Translator.GetString ("Code:"), entity.Code);
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			while (editor.Run () == ResponseType.Ok) {
				string typed = code.Text.Trim ();
				if (typed.Length < 3 && typed != entity.Code) {
					MessageError.ShowDialog (Translator.GetString ("A group's code has three characters a level, e.g. 002, and 002001 in it."), ErrorSeverity.Warning);
					continue;
				}
				entity.Code = typed;
				entity.Name = name.Text.Trim ();
				return entity.CommitChanges ();
			}
			return null;
		}

		/// <summary>The number after the highest code of up to three digits, as three digits (002 after the first start's 1).</summary>
		private static string NextCode ()
		{
			return (TGroup.GetAllFlat ().Select (g => g.Code.Length <= 3 && int.TryParse (g.Code, NumberStyles.None, CultureInfo.InvariantCulture, out int number) ? number : 0)
				.DefaultIfEmpty ().Max () + 1).ToString ("000", CultureInfo.InvariantCulture);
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
