/*
 * Builds a login form that lists every user and preselects the one who logged in last. The dialog
 * stays open until the user and password pass BusinessDomain.LoginUser or the user cancels.
 * Pressing Enter in the password field and clicking the Log in button both go through TryLogin,
 * which answers OK on success. A failure shows a warning, clears the password and puts the focus
 * back for another try.
 */
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// Logs a user of the database in: the user (the last one to log in at first) and the password;
	/// a wrong password keeps the dialog open.
	/// </summary>
	public class LoginDialog : DialogBase
	{
		private Dialog dlgLogin;
		private ComboBoxText cboUser;
		private Entry txtPassword;
		/// <summary>
		/// Same order as the combo's entries, so the combo's Active index picks the user.
		/// </summary>
		private List<User> users;

		public LoginDialog ()
		{
			Initialize ();
		}

		public override Dialog DialogControl => dlgLogin;

		protected override void InitializeForm ()
		{
			dlgLogin = new Dialog { Title = DataHelper.ProductName, Resizable = false };
			Grid grid = new Grid { ColumnSpacing = 12, RowSpacing = 8, MarginTop = 16, MarginBottom = 16, MarginStart = 16, MarginEnd = 16 };
			cboUser = new ComboBoxText { Hexpand = true };
			users = User.GetAll ();
			foreach (User user in users)
				cboUser.AppendText (user.Name);
			// FindIndex gives -1 when the last user's id is no longer listed; Max turns that into
			// 0, the first user.
			cboUser.Active = System.Math.Max (0, users.FindIndex (u => u.Id == BusinessDomain.AppConfiguration.LastLoggedUID));
			txtPassword = new Entry { Visibility = false };
			txtPassword.Activated += (o, e) => TryLogin ();
			grid.Attach (new Label (Translator.GetString ("User:")) { Xalign = 0 }, 0, 0, 1, 1);
			grid.Attach (cboUser, 1, 0, 1, 1);
			grid.Attach (new Label (Translator.GetString ("Password:")) { Xalign = 0 }, 0, 1, 1, 1);
			grid.Attach (txtPassword, 1, 1, 1, 1);

			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginBottom = 12, MarginEnd = 12 };
			Button btnOk = new Button { Label = Translator.GetString ("Log in") };
			btnOk.Clicked += (o, e) => TryLogin ();
			Button btnCancel = new Button { Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgLogin.Respond (ResponseType.Cancel);
			buttons.Append (btnCancel);
			buttons.Append (btnOk);

			dlgLogin.ContentArea.Append (grid);
			dlgLogin.ContentArea.Append (buttons);
			txtPassword.GrabFocus ();
			base.InitializeForm ();
		}

		private void TryLogin ()
		{
			// Active is -1 when the combo has no entries, so an empty user list always takes the
			// failure path.
			if (cboUser.Active >= 0 && BusinessDomain.LoginUser (users [cboUser.Active].Name, txtPassword.Text)) {
				dlgLogin.Respond (ResponseType.Ok);
				return;
			}
			MessageError.ShowDialog (Translator.GetString ("The user name or the password is wrong."), ErrorSeverity.Warning);
			txtPassword.Text = string.Empty;
			txtPassword.GrabFocus ();
		}
	}
}
