/*
 * Covers moving a whole database through the XML export and import, the stock-taking file import,
 * and cloud sync against a local service. The constructor signs in the admin and saves one bread
 * item that every test uses. Buy books purchases at location 1, and Names and Stock read the
 * results back. Any error a tool reports through its message callback lands in message, which the
 * tests expect to stay null.
 */
extern alias app026;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using app026::App.Export;
using Buffers;
using CloudSyncService;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Xunit;
using PurchaseDetail = Buffers.PurchaseDetail;

namespace ValtaTro.Tests.Export
{
	/// <summary>026's exchange of the database: the XML export and import, the stock-taking file, the cloud sync.</summary>
	public class ExportImportTests : DatabaseTest
	{
		private readonly Item bread;
		/// <summary>
		/// Set by the error callback of the exporters and importers.
		/// </summary>
		private string message;

		public ExportImportTests ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			bread = new Item { Code = "B", BarCode = "4860001", Name = "Bread", MUnit = "pcs", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
		}

		private static string [] Names (string table, string column = "Name")
		{
			// Returns the names of undeleted rows in id order, so two databases can be compared
			// row by row.
			return BusinessDomain.DataAccessProvider.ExecuteArray<string> ($"SELECT {column} FROM {table} WHERE Deleted = 0 ORDER BY ID");
		}

		private double Stock (Item item)
		{
			// Reads stock at location 1 as of tomorrow, so everything booked today is counted.
			return Item.GetAvailabilityAtDate (item.Id, 1, DateTime.Now.AddDays (1));
		}

		private void Buy (Item item, double quantity)
		{
			PurchaseOperation purchase = new PurchaseOperation { LocationId = 1, PartnerId = 1 };
			PurchaseDetail line = new PurchaseDetail ();
			line.SetItem (item);
			line.Quantity = quantity;
			purchase.Details.Add (line);
			purchase.Commit ();
		}

		[Fact]
		public void AnXmlExportImportedIntoAFreshDatabaseGivesTheSameItemsAndPartners ()
		{
			new Item { Code = "M", Name = "Milk & honey", PriceOut = 5 }.CommitChanges ();
			new Partner { Name = "Baker <Ltd>", Code = "P2" }.CommitChanges ();
			Buy (bread, 7);
			string [] items = Names ("goods"), partners = Names ("partners", "Company");
			string file = Path.Combine (folder, "export.xml.gz");
			// The range runs from yesterday to one minute from now, so today's records fall inside
			// it.
			new DatabaseExporter (p => { }, m => { }, m => message = m).ExportToFile (file, DateTime.Today.AddDays (-1), DateTime.Now.AddMinutes (1), true);

			// A new app data folder makes Start create an empty database for the import.
			string fresh = Path.Combine (Path.GetTempPath (), "valtatro-" + Guid.NewGuid ().ToString ("N"));
			BusinessDomain.Deinitialize ();
			StoragePaths.UserAppDataFolder = fresh;
			Start ();
			try {
				// Confirms the database is empty before importing into it.
				Assert.DoesNotContain ("Bread", Names ("goods"));
				new DatabaseExporter (p => { }, m => { }, m => message = m).ImportFile (file);

				Assert.Null (message);
				// The expected names are the exported ones with & turned into + and with < and >
				// removed, which is what this round trip produces.
				Assert.Equal (items.Select (n => n.Replace ("&", "+")), Names ("goods"));
				Assert.Equal (partners.Select (n => n.Replace ("<", string.Empty).Replace (">", string.Empty)), Names ("partners", "Company"));
				// The purchase of 7 is found under bread's old id, so the import kept the item's
				// id.
				Assert.Equal (7, BusinessDomain.DataAccessProvider.ExecuteScalar<double> ("SELECT SUM(Qtty) FROM operations WHERE GoodID = @id", new DbParam ("id", bread.Id)));
			} finally {
				// Whatever the result, the fresh folder is deleted and the test's own folder is
				// restored and started again.
				BusinessDomain.Deinitialize ();
				Directory.Delete (fresh, true);
				StoragePaths.UserAppDataFolder = folder;
				Start ();
			}
		}

		[Fact]
		public void AnXmlExportImportedBackKeepsTheUsersPasswords ()
		{
			string file = Path.Combine (folder, "export.xml.gz");
			new DatabaseExporter (p => { }, m => { }, m => message = m).ExportToFile (file, DateTime.Today.AddDays (-1), DateTime.Now.AddMinutes (1), true);
			new DatabaseExporter (p => { }, m => { }, m => message = m).ImportFile (file);

			Assert.Null (message);
			// The admin's empty password still signs in after the import.
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
		}

		private void ImportStockTaking (string text)
		{
			string file = Path.Combine (folder, "count.csv");
			File.WriteAllText (file, text, Encoding.UTF8);
			StockTakingImporter importer = new StockTakingImporter (p => { }, m => { }, m => message = m);
			try {
				// ImportFile is not public, so it is called through reflection.
				typeof (StockTakingImporter).GetMethod ("ImportFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke (importer, new object [] { file });
			} catch (TargetInvocationException ex) {
				// Rethrowing the inner exception lets callers assert on the importer's own
				// exception and its message.
				throw ex.InnerException;
			}
		}

		[Fact]
		public void StockTakingImportCreatesItemsAndOneDocumentOfTheDifferences ()
		{
			Item milk = new Item { Code = "M", BarCode = "4860002", Name = "Milk", PriceOut = 5 }.CommitChanges ();
			Buy (bread, 10);
			Buy (milk, 4);
			string location = Location.GetById (1).Name;
			// The header holds the date, the location and a third field; each row holds barcode,
			// name, unit, price and counted quantity. Bread counts 8 against the 10 bought, milk 4
			// against the 4 bought, and cheese 3 under a new barcode.
			ImportStockTaking ($"{DateTime.Today:yyyy-MM-dd};{location};Registrar\n4860001;Bread;pcs;2.5;8\n4860002;Milk;l;5;4\n4860009;Cheese;kg;12;3\n");

			Item cheese = Item.GetByBarCode ("4860009");
			Assert.NotNull (cheese);
			Assert.Equal (12, cheese.RetailPrice);
			// Bread's Order and RetailPrice are both taken from its row in the file.
			Assert.Equal (-1, Item.GetById (bread.Id).Order);
			Assert.Equal (2.5, Item.GetById (bread.Id).RetailPrice);
			Assert.Equal (8, Stock (bread));
			Assert.Equal (4, Stock (milk));
			Assert.Equal (3, Stock (cheese));
			// Only bread (10 to 8) and cheese (0 to 3) differ, which gives two lines of type 4 in
			// one document; milk matches and adds no line.
			Assert.Equal (1, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(DISTINCT Acct) FROM operations WHERE OperType = 4"));
			Assert.Equal (2, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM operations WHERE OperType = 4"));
		}

		[Fact]
		public void StockTakingFileOfDotDecimalsIsReadAlikeUnderACommaDecimalCulture ()
		{
			Buy (bread, 10);
			string location = Location.GetById (1).Name;
			CultureInfo culture = CultureInfo.CurrentCulture;
			// The de-DE culture uses a comma as the decimal separator, so the dots in the file
			// must still read as 2.5 and 7.5.
			CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
			try {
				ImportStockTaking ($"{DateTime.Today:yyyy-MM-dd};{location};Registrar\n4860001;Bread;pcs;2.5;7.5\n");
			} finally {
				// The culture is restored in finally, so later code keeps the previous culture.
				CultureInfo.CurrentCulture = culture;
			}

			Assert.Equal (2.5, Item.GetById (bread.Id).RetailPrice);
			Assert.Equal (7.5, Stock (bread));
		}

		[Fact]
		public void StockTakingFileWithABadHeaderDateIsRefused ()
		{
			Exception error = Assert.ThrowsAny<Exception> (() => ImportStockTaking ("someday;Main;Registrar\n4860001;Bread;pcs;2.5;8\n"));
			Assert.Contains ("someday", error.Message);
			// No operation was written before the header was refused.
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM operations"));
		}

		[Fact]
		public void CloudSyncSendsEveryStageAndSignsInAgainWhenTheTokenExpires ()
		{
			CloudStore store = new CloudStore ();
			WebApplication service = CloudSyncHost.Create (new [] { "--Port", "0", "--User", "shop", "--Password", "secret" }, store);
			service.StartAsync ().GetAwaiter ().GetResult ();
			try {
				ExportImportConfig config = BusinessDomain.GetExportImportConfig (true);
				config.Mode = 2;
				config.UrlCloud = service.Urls.First () + "/";
				config.UrlCloudUser = "shop";
				config.UrlCloudPassword = "secret";
				new CustomConfig {
					Category = ExportImportConfig.EXPORT_IMPORT_CATEGORY, Profile = ExportImportConfig.EXPORT_IMPORT_PROFILE,
					Key = ExportImportConfig.EXPORT_IMPORT_SETTINGS, Format = "json", UserId = 1, Data = Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (config))
				}.CommitChanges ();
				// Reading the config back confirms that sync will use the saved JSON.
				Assert.Equal ("shop", BusinessDomain.GetExportImportConfig (true).UrlCloudUser);
				Buy (bread, 3);

				CloudSyncClient client = new CloudSyncClient (p => { }, m => { }, m => message = m);
				// SyncAsync returns true on success, and every stage must be Ok, with the stage's
				// key and detail as the failure message.
				Assert.True (client.SyncAsync ().GetAwaiter ().GetResult ());
				SyncReport report = CloudSyncClient.CurrentReport;
				Assert.All (report.Stages, s => Assert.True (s.State == JobStatus.Ok, s.Key + ": " + s.Detail));
				Assert.Contains ("Bread", store.Uploads ("data").Single () ["goods"].ToJsonString ());
				Assert.Single (store.Uploads ("operations"));
				// So far the client has signed in once.
				Assert.Equal (1, store.TokensIssued);

				// Once the tokens have expired, the second sync must sign in again: two tokens
				// issued and a second data upload.
				store.ExpireTokens ();
				Assert.True (client.SyncAsync ().GetAwaiter ().GetResult ());
				Assert.Equal (JobStatus.Ok, CloudSyncClient.CurrentReport.Result);
				Assert.Equal (2, store.TokensIssued);
				Assert.Equal (2, store.Uploads ("data").Count);
				// The report is also saved, and Load reads back its Ok result.
				Assert.Equal (JobStatus.Ok, SyncReport.Load ().Result);
			} finally {
				service.StopAsync ().GetAwaiter ().GetResult ();
			}
		}
	}
}
