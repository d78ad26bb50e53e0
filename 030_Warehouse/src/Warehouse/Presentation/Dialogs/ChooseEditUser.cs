/*
 * Lists the users with name and access level, edits them in a generic form, and registers the
 * Users menu item that opens this chooser. The levels table maps each access level to its label
 * and feeds both the grid column and the level choice. EditEntity reruns the form until a name
 * that no other user holds is entered or the form is cancelled, so a duplicate name keeps the form
 * open with the typed values. Deleting refuses the user who is logged in.
 */
using System.Collections.Generic;
using System.Linq;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation.OS;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The users: name and access level; the editor sets those and the password (kept when left empty
	/// on an existing user). Tools > Users... opens it.
	/// </summary>
	public class ChooseEditUser : ChooseEdit<User, UsersGroup>
	{
		/// <summary>
		/// The order here is the order of the level choices; a level missing from the table shows
		/// an empty cell.
		/// </summary>
		private static readonly (UserAccessLevel level, string name) [] levels = {
			(UserAccessLevel.Operator, "Operator"), (UserAccessLevel.Regular, "Regular user"), (UserAccessLevel.Supervisor, "Supervisor"),
			(UserAccessLevel.Administrator, "Administrator"), (UserAccessLevel.SystemAdmin, "System administrator")
		};

		public ChooseEditUser ()
		{
			Initialize ();
		}

		protected override void InitializeFormStrings ()
		{
			base.InitializeFormStrings ();
			dlgChooseEdit.Title = Translator.GetString ("Users");
		}

		protected override void InitializeGrid ()
		{
			AddColumn (Translator.GetString ("Name"), u => u.Name);
			AddColumn (Translator.GetString ("Access level"), u => levels.Where (l => l.level == u.UserLevel).Select (l => Translator.GetString (l.name)).FirstOrDefault ());
		}

		protected override void GetAllEntities ()
		{
			entities = User.GetAll ();
		}

		protected override User EditEntity (User entity)
		{
			entity ??= new User ();
			using EditNewEntity editor = new EditNewEntity (Translator.GetString (entity.Id > 0 ? "Edit user" : "New user"));
			Entry name = editor.AddEntry ("txtName", Translator.GetString ("Name:"), entity.Name, true);
			Entry password = editor.AddEntry ("txtPassword", Translator.GetString ("Password:"), string.Empty);
			// Hides the typed characters.
			password.Visibility = false;
			ComboBoxText level = editor.AddChoice ("cboUserLevel", Translator.GetString ("Access level:"),
				levels.Select (l => new KeyValuePair<long, string> ((long) l.level, Translator.GetString (l.name))), (long) entity.UserLevel);
			// Each pass of the loop runs the same form again, keeping what was typed.
			while (editor.Run () == ResponseType.Ok) {
				// The login finds a user by name, so two users can't share one.
				User same = User.GetByName (name.Text.Trim ());
				// A match is allowed when it is the same user, so saving an unchanged name passes;
				// for a new user any match blocks the save.
				if (same != null && same.Id != entity.Id) {
					MessageError.ShowDialog (string.Format (Translator.GetString ("A user named \"{0}\" already exists."), same.Name), ErrorSeverity.Warning);
					continue;
				}
				entity.Name = name.Text.Trim ();
				// A new user always gets a password set, even an empty one; an existing user keeps
				// the old password when the field is left empty.
				if (entity.Id <= 0 || password.Text.Length > 0)
					entity.SetPassword (password.Text);
				entity.UserLevel = (UserAccessLevel) EditNewEntity.GetChoice (level, (long) entity.UserLevel);
				return entity.CommitChanges ();
			}
			return null;
		}

		protected override bool DeleteEntity (User entity)
		{
			// Compares by id; with nobody logged in, the comparison is with null, comes out false,
			// and the delete goes ahead.
			if (entity.Id == BusinessDomain.LoggedUser?.Id) {
				MessageError.ShowDialog (Translator.GetString ("The user logged in can't be deleted."), ErrorSeverity.Warning);
				return false;
			}
			entity.Delete ();
			return true;
		}

		protected override string GetName (User entity) => entity.Name;
	}

	/// <summary>Puts Users... in the Tools menu, after Devices..., closed by default to all but administrators.</summary>
	[Extension (FrmMain.MenuPath)]
	public class UsersMenuLauncher : IMenuLauncher
	{
		/// <summary>
		/// Serves both as the menu item's name and as the restriction node's key.
		/// </summary>
		public const string MenuName = "mnuEditUsers";

		public void Initialize (FrmMain mainForm)
		{
			// Returns at once when the item already exists, so a second call adds no second item.
			if (mainForm.MainMenu.FindMenuItem (MenuName) != null)
				return;
			MenuItemBase users = PresentationDomain.OSIntegration.CreateMenuItem (MenuName, () => Translator.GetString ("Users..."));
			users.Activated += (o, e) => {
				using ChooseEditUser dialog = new ChooseEditUser ();
				dialog.Run ();
			};
			mainForm.MainMenu.InsertAfter ("mnuEditDevices", users);
			// The restriction node is inserted after the devices node, matching the item's place
			// in the menu.
			BusinessDomain.RestrictionTree.InsertAfter ("mnuEditDevices", new RestrictionNode (MenuName, () => Translator.GetString ("Users...")).RestrictByDefaultFor (UserAccessLevel.Supervisor));
		}
	}
}
