using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;
using Xunit;

namespace ValtaTro.Tests.Presentation
{
	/// <summary>The ValtaTro program as a new user starts it, on an empty data folder.</summary>
	public class ProgramTests : IDisposable
	{
		private readonly string folder = Path.Combine (Path.GetTempPath (), "valtatro-program-" + Guid.NewGuid ().ToString ("N"));

		public void Dispose ()
		{
			StoragePaths.UserAppDataFolder = null;
			if (Directory.Exists (folder))
				Directory.Delete (folder, true);
		}

		private static void EnterPassword (Dialog login, string password)
		{
			Entry entry = Gui.Get (() => Gui.Descendants (login).OfType<Entry> ().Single (e => !e.Visibility));
			Button logIn = Gui.Get (() => Gui.Descendants (login).OfType<Button> ().Single (b => b.Label == "Log in"));
			Gui.Run (() => entry.Text = password);
			Gui.Start (logIn.Click);
		}

		[Fact]
		public void StartsLogsTheAdministratorInAndShowsTheMainWindow ()
		{
			StoragePaths.UserAppDataFolder = folder;
			bool ended = false;
			Gui.Start (() => {
				ValtaTro.Program.Main (new string [0]);
				ended = true;
			});

			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			Dialog login = Gui.Get (() => (Dialog) DialogBase.TopWindow);
			Assert.True (File.Exists (Path.Combine (folder, "ValtaTro.db")));

			// A wrong password is refused with a message, and the login stays.
			EnterPassword (login, "wrong");
			Gui.WaitFor (() => DialogBase.TopWindow != login);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.WaitFor (() => DialogBase.TopWindow == login);
			Assert.Null (BusinessDomain.LoggedUser);

			EnterPassword (login, string.Empty);
			Gui.WaitFor (() => PresentationDomain.MainForm?.Window.Visible == true);
			Assert.Equal (BusinessDomain.DefaultAdminName, BusinessDomain.LoggedUser.Name);
			// The first start asks what the program is for (the parts' set-up purposes); cancelled, no start page is set.
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog purpose && purpose.Title == "Set-up");
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Cancel));
			// The built part's menu launcher put its item after the core's help item.
			Assert.Equal (new [] { "mnuHelpDocumentation", "mnuFeedback" },
				Gui.Get (() => PresentationDomain.MainForm.MainMenu.FindMenuItem ("mnuHelp").SubItems.Select (i => i.Name).ToArray ()));
			// The parts' items named as no place of the core's menus are made: 006's Information on the bar, 027's Stock-taking in Operations.
			MenuItemCollection menu = Gui.Get (() => PresentationDomain.MainForm.MainMenu);
			Assert.Same (menu, Gui.Get (() => menu.FindMenuItem ("License").Parent));
			Assert.Same (Gui.Get (() => menu.FindMenuItem ("mnuOperations").SubItems), Gui.Get (() => menu.FindMenuItem (BusinessDomain.MnuEditAdminRevision).Parent));

			Gui.Start (() => PresentationDomain.Quit ());
			Gui.WaitFor (() => ended);
			Assert.Null (PresentationDomain.MainForm);
		}

		/// <summary>
		/// The program started on the empty data folder, the administrator logged in and the set-up question cancelled,
		/// then the page of the class opened as the start page; ended tells when the program's run is over.
		/// </summary>
		private FrmMain StartWithStartPage (Type page, out Func<bool> ended)
		{
			StoragePaths.UserAppDataFolder = folder;
			bool over = false;
			Gui.Start (() => {
				ValtaTro.Program.Main (new string [0]);
				over = true;
			});
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			EnterPassword (Gui.Get (() => (Dialog) DialogBase.TopWindow), string.Empty);
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog purpose && purpose.Title == "Set-up");
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Cancel));
			ended = () => over;
			FrmMain main = Gui.Get (() => PresentationDomain.MainForm);
			Gui.Run (() => {
				BusinessDomain.AppConfiguration.StartupPageClass = page.FullName;
				main.InitializeStartupPage ();
			});
			return main;
		}

		[Fact]
		public void APageThatHidesTheMenuGivesItBackAsItClosesAndTheStartPageOpensAtTheNextLogin ()
		{
			// The kiosk as the start page: it hides the menu, the tabs and the status bar.
			FrmMain main = StartWithStartPage (typeof (Kiosk.KioskScreen), out Func<bool> ended);
			Assert.False (Gui.Get (() => main.MainMenu.Box.Visible));
			Gui.Run (() => ((WbpBase) main.WorkBook.CurrentPage).Close ());
			Assert.Equal (0, Gui.Get (() => main.WorkBook.PagesCount));
			Assert.True (Gui.Get (() => main.MainMenu.Box.Visible));

			// The user leaves and logs in again: the start page opens, as at the start.
			Gui.Start (PresentationDomain.ChangeUser);
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
			EnterPassword (Gui.Get (() => (Dialog) DialogBase.TopWindow), string.Empty);
			Gui.WaitFor (() => main.WorkBook.CurrentPage is Kiosk.KioskScreen);

			Gui.Start (() => PresentationDomain.Quit (true));
			Gui.WaitFor (ended);
		}

		[Fact]
		public void TheRetailPageAsTheStartPageKeepsTheMenuBar ()
		{
			// Its profile hides the tabs and the status bar; it is not full screen, so the menu (Tools > Settings...) stays.
			FrmMain main = StartWithStartPage (typeof (Retail.Sales.RetailSalePage), out Func<bool> ended);
			Assert.IsType<Retail.Sales.RetailSalePage> (Gui.Get (() => main.WorkBook.CurrentPage));
			Assert.True (Gui.Get (() => main.MainMenu.Box.Visible));
			Gui.Run (() => ((WbpBase) main.WorkBook.CurrentPage).Close ());

			Gui.Start (() => PresentationDomain.Quit (true));
			Gui.WaitFor (ended);
		}

		[Fact]
		public void StoragePathsListTheProgramsOwnFiles ()
		{
			StoragePaths.UserAppDataFolder = folder;

			string [] files = new StoragePaths ().GetAll ().ToArray ();

			Assert.Contains (Path.Combine (folder, "backuprestore.xml"), files);
			Assert.Contains (Path.Combine (folder, "ValtaTro.exe.config.back"), files);
		}

		[Fact]
		public void GenScanDataWritesTheScanDataAndExits ()
		{
			Directory.CreateDirectory (folder);
			ProcessStartInfo start = new ProcessStartInfo ("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
			// The program from its own folder, where the add-in registry finds the parts beside it.
			start.ArgumentList.Add (Path.Combine (AppContext.BaseDirectory.Replace (Path.Combine ("tests", "ValtaTro.Tests"), "002_ValtaTro"), "ValtaTro.dll"));
			start.ArgumentList.Add ("--gen-scandata");
			start.ArgumentList.Add (folder);
			// No display: the scan data is written without the user interface.
			start.Environment.Remove ("DISPLAY");
			start.Environment [StoragePaths.DataFolderVariable] = folder;
			using Process process = Process.Start (start);
			Assert.True (process.WaitForExit (60000));

			Assert.Equal (0, process.ExitCode);
			string scan = File.ReadAllText (Path.Combine (folder, ValtaTro.Addins.AddinManager.ScanDataFile));
			Assert.Contains ("[Feedback]\n/Warehouse/Presentation/Menu\tFeedback.FeedbackLauncher\n", scan);
			Assert.Contains ("/Warehouse/Data/Paths\tWarehouse.Data.PeldevioStoragePathsAddin\n", scan);
			Assert.False (File.Exists (Path.Combine (folder, "ValtaTro.db")));
		}
	}
}
