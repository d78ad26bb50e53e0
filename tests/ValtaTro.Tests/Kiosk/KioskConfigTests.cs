/*
 * Exercises kiosk profiles in two ways. The first calls KioskConfig's save and load methods
 * directly. The second drives the POS settings page on the GUI thread: its profile list, the name
 * dialog the list opens, two switches and the remove button. Both tests finish by reading the
 * profile names and the default profile back from the database.
 */
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Kiosk;
using ValtaTro.Tests.Presentation;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.KioskScreens
{
	/// <summary>The kiosk's named profiles: saved, made the default, loaded back, one entry per name.</summary>
	public class KioskConfigTests : DatabaseTest
	{
		[Fact]
		public void ProfileSavedBecomesTheDefaultAndLoadsBackOncePerName ()
		{
			new KioskConfig { Name = "Lobby", GridColumns = 5, WelcomeText = "Welcome" }.SaveProfile ();
			// Two more commits under the same name with other values. The asserts below show that
			// the loaded profile keeps SaveProfile's values and that only one row named Lobby
			// exists.
			new KioskConfig { Name = "Lobby", GridColumns = 6 }.CommitChanges ();
			new KioskConfig { Name = "Lobby", GridColumns = 6 }.CommitChanges ();

			Assert.Equal ("Lobby", new KioskConfig ().GetDefaultProfileName ());
			KioskConfig loaded = KioskConfig.LoadDefaultProfile ();
			Assert.Equal (5, loaded.GridColumns);
			Assert.Equal ("Welcome", loaded.WelcomeText);
			Assert.Single (new KioskConfig ().GetEntities (new Dictionary<string, object> { { "Name", "Lobby" } }));
		}

		[Fact]
		public void TheSettingsTabMakesANamedProfileSavesItsSwitchesSwitchesBackAndDeletesIt ()
		{
			// The default profile's name is kept once read: a new database starts at the built-in one.
			KioskProfile.Default.DBProfileName = "Default";
			PosSettingsPage page = Gui.Get (() => new PosSettingsPage ());
			T find<T> (string name) where T : Widget => Gui.Descendants (page).OfType<T> ().First (w => w.Name == name);
			ComboBoxText profiles = Gui.Get (() => find<ComboBoxText> ("cmbProfiles"));

			// The last entry asks for the new profile's name.
			Gui.Start (() => profiles.Active = 1);
			// Gui.Start does not wait, because picking the last entry opens a modal name dialog.
			// The test waits for that dialog and answers it on the GUI thread.
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Gui.Run (() => {
				Gui.Descendants (DialogBase.TopWindow).OfType<Entry> ().First ().Text = "Lobby";
				((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok);
			});
			Gui.WaitFor (() => profiles.ActiveText == "Lobby");
			Gui.Run (() => {
				find<CheckButton> ("chbCustomerCard").Active = true;
				find<ComboBoxText> ("cmbOrientation").Active = 2;
				// The switches are saved to the active profile, which LoadDefaultProfile then
				// gives back under the name Lobby.
				Assert.True (page.SaveSettings ());
			});
			KioskConfig saved = KioskConfig.LoadDefaultProfile ();
			Assert.Equal ("Lobby", saved.Name);
			Assert.True (saved.AskCustomerCard);
			Assert.Equal (2, saved.Orientation);

			// Back on the built-in profile, its own unchecked card switch is shown, so the page
			// reloads the switches for each profile.
			Gui.Run (() => profiles.Active = 0);
			Assert.False (Gui.Get (() => find<CheckButton> ("chbCustomerCard").Active));
			Gui.Run (() => {
				profiles.Active = 1;
				Assert.True (find<CheckButton> ("chbCustomerCard").Active);
				// Removing Lobby leaves only Default, which becomes the default profile again.
				find<Button> ("btnRemoveProfile").Click ();
			});
			Assert.Equal (new [] { "Default" }, new KioskConfig ().GetProfileNames ());
			Assert.Equal ("Default", new KioskConfig ().GetDefaultProfileName ());
		}
	}
}
