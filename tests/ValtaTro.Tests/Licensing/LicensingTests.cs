using System;
using System.IO;
using Gtk;
using Licensing;
using ValtaTro.Tests.Presentation;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Licensing
{
	/// <summary>The key entry, with a key typed and OK clicked.</summary>
	public class KeyEntryDialog : AddLicenseDialog
	{
		public string MachineCode => entryCopyCode.Text;

		public void Enter (string key)
		{
			string [] parts = key.Split ('-');
			entryKey1.Text = parts [0];
			entryKey2.Text = parts [1];
			entryKey3.Text = parts [2];
			entryKey4.Text = parts [3];
			entryKey5.Text = parts [4];
			btnOK.Click ();
		}
	}

	/// <summary>The licence of a machine that has none: no key exists for it, so each one entered is refused.</summary>
	public class LicensingTests : IDisposable
	{
		private readonly string folder = Path.Combine (Path.GetTempPath (), "valtatro-licensing-" + Guid.NewGuid ().ToString ("N"));

		public LicensingTests ()
		{
			StoragePaths.UserAppDataFolder = folder;
		}

		public void Dispose ()
		{
			// Empties the store's cached licence, so the next data folder's file is read.
			LicenseStore.SaveLicense (string.Empty);
			StoragePaths.UserAppDataFolder = null;
			Directory.Delete (folder, true);
		}

		[Fact]
		public void MachineCodeIsFivePartsOfFiveDigits ()
		{
			Assert.Matches (@"^\d{5}(-\d{5}){4}$", string.Join ("-", LicenseManager.GetLicenseCode ()));
		}

		[Fact]
		public void AKeyIsRefusedAndNothingSaved ()
		{
			KeyEntryDialog dialog = Gui.Get (() => new KeyEntryDialog ());
			// This machine's own code is no key for it.
			Gui.Start (() => dialog.Enter (Gui.Get (() => dialog.MachineCode)));
			Gui.WaitFor (() => DialogBase.TopWindow is Dialog message && message != dialog.DialogControl);
			Gui.Run (() => ((Dialog) DialogBase.TopWindow).Respond (ResponseType.Ok));
			Gui.Run (dialog.Dispose);

			Assert.False (Directory.Exists (StoragePaths.LicenseFolder));
			Assert.False (LicenseManager.ValidateCurrentLicense ());
		}

		[Fact]
		public void AStoredGarbageLicenceLoadsAsDemo ()
		{
			LicenseStore.SaveLicense ("not a licence");

			Assert.False (LicenseManager.ValidateCurrentLicense ());
			Assert.True (LicenseManager.LoadCurrentLicense ().IsDemo);
		}
	}
}
