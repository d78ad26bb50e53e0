/*
 * Opens the export and import console from its menu launcher, with the cloud mode pointed at a
 * local sync service, and presses Synchronize now. The config is saved as JSON custom config
 * before the dialog opens. The test waits until the upload, the report result and the shown report
 * all agree, and then it closes the console. The service is stopped in finally even when a wait
 * fails.
 */
extern alias app026;
using System.Linq;
using System.Text;
using app026::App.Export;
using CloudSyncService;
using Gtk;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using ValtaTro.Tests.Presentation;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation.Dialogs;
using Xunit;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's export and import console, as Tools > Export and import opens it.</summary>
	public class ExportConsoleTests : DatabaseTest
	{
		[Fact]
		public void SynchronizeNowInTheCloudModeSendsTheStagesAndShowsTheirReport ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			CloudStore store = new CloudStore ();
			// Port 0 lets the service take a free port, and the real address is read from
			// service.Urls.
			WebApplication service = CloudSyncHost.Create (new [] { "--Port", "0", "--User", "shop", "--Password", "secret" }, store);
			service.StartAsync ().GetAwaiter ().GetResult ();
			try {
				ExportImportConfig config = BusinessDomain.GetExportImportConfig (true);
				config.Mode = 2;
				config.UrlCloud = service.Urls.First () + "/";
				config.UrlCloudUser = "shop";
				config.UrlCloudPassword = "secret";
				// The console reads the config stored as JSON under the export-import category,
				// profile and key.
				new CustomConfig {
					Category = ExportImportConfig.EXPORT_IMPORT_CATEGORY, Profile = ExportImportConfig.EXPORT_IMPORT_PROFILE,
					Key = ExportImportConfig.EXPORT_IMPORT_SETTINGS, Format = "json", UserId = 1, Data = Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (config))
				}.CommitChanges ();
				new Item { Name = "Bread", PriceOut = 2 }.CommitChanges ();

				Gui.Start (() => LicensedMenuLauncher.OpenLicensedDialog (null));
				Gui.WaitFor (() => DialogBase.TopWindow is Dialog);
				Window console = Gui.Get (() => DialogBase.TopWindow);
				// The button is found by the text of its label.
				Gui.Run (() => Gui.Descendants (console).OfType<Button> ().First (b => Gui.Descendants (b).OfType<Label> ().Any (l => l.Text == "Synchronize now")).Click ());
				// The wait ends only when there is one data upload, the current report is Ok, and
				// the report's Items label is shown.
				Gui.WaitFor (() => store.Uploads ("data").Count == 1 && CloudSyncClient.CurrentReport?.Result == JobStatus.Ok &&
					Gui.Descendants (console).OfType<Label> ().Any (l => l.Text == "Items"));
				Gui.Run (() => ((Dialog) console).Respond (ResponseType.Close));

				Assert.Contains ("Bread", store.Uploads ("data").Single () ["goods"].ToJsonString ());
			} finally {
				service.StopAsync ().GetAwaiter ().GetResult ();
			}
		}
	}
}
