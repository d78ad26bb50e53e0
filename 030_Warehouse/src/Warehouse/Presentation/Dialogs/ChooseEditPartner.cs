/*
 * Lists the partners in a chooser grid showing code, name, group name, phone and tax number, and
 * hands creating and editing to the partner form. GetAllEntities loads the partners together with
 * the flat map from group id to name that the group column reads. A new partner starts blank.
 * EditEntity returns the entity only when the form closes with OK and null otherwise; no
 * CommitChanges is called here.
 */
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The partners: code, name, group, phone and tax number.</summary>
	public class ChooseEditPartner : ChooseEdit<Partner, PartnersGroup>
	{
		/// <summary>
		/// Maps group id to name and is rebuilt on every GetAllEntities; an unknown group id shows
		/// no name.
		/// </summary>
		private Dictionary<long, string> groups;

		public ChooseEditPartner (bool pickMode, string filter)
		{
			this.pickMode = pickMode;
			this.filter = filter;
			Initialize ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Partners");
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Code"), p => p.Code);
			AddColumn (Translator.GetString ("Name"), p => p.Name);
			AddColumn (Translator.GetString ("Group"), p => groups.GetValueOrDefault (p.GroupId));
			AddColumn (Translator.GetString ("Phone"), p => p.Telephone);
			AddColumn (Translator.GetString ("Tax number"), p => p.TaxNumber);
		}

		protected override void GetAllEntities ()
		{
			entities = Partner.GetAll ();
			groups = PartnersGroup.GetAllFlat ().ToDictionary (g => g.Id, g => g.Name);
		}

		protected override Partner EditEntity (Partner entity)
		{
			entity ??= new Partner ();
			using EditNewPartner editor = new EditNewPartner (entity);
			return editor.Run () == Gtk.ResponseType.Ok ? entity : null;
		}

		/// <summary>
		/// Reports success once Delete returns.
		/// </summary>
		protected override bool DeleteEntity (Partner entity)
		{
			entity.Delete ();
			return true;
		}

		protected override string GetName (Partner entity) => entity.Name;
	}
}
