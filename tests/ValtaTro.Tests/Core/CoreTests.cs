/*
 * Tests the business core through its static BusinessDomain: the add-in registry and the scan data
 * it writes, the first database and a restart, automatic codes, saving and voiding sales with
 * their payments, provider reads and filtered queries, rolled-back transactions, add-in
 * configuration that survives a reload, and login. Each step acts on that shared static state, so
 * whatever one step sets, such as the logged user or the configuration holder, is what the next
 * step sees.
 */
using System;
using System.IO;
using System.Linq;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Data;
using Xunit;

namespace ValtaTro.Tests.Core
{
	/// <summary>A configuration add-in that the registry finds in this assembly, as it finds a part's.</summary>
	[Extension ("/Warehouse/Business/Config")]
	public class CoreTestConfig : IConfigurationAddin
	{
		/// <summary>
		/// The attribute's string is the member's default, so a fresh configuration reads Copies as
		/// 5, which the reload test checks before changing it.
		/// </summary>
		[ConfigurationMember ("5")]
		public int Copies { get; set; }
	}

	/// <summary>
	/// The core as the program starts it: a data folder of its own, the configuration, the
	/// database. The tests share the core's static state, so they run one at a time.
	/// </summary>
	public class CoreTests : DatabaseTest
	{
		[Fact]
		public void RegistryListsTheExtensionsOfAPathOnceEach ()
		{
			// Every object registered under the path comes back, so the test picks out its own
			// add-in by type.
			object [] configs = AddinManager.GetExtensionObjects ("/Warehouse/Business/Config");

			Assert.Single (configs.OfType<CoreTestConfig> ());
			// A second lookup returns the very same instance, so the registry builds each
			// extension object once and then reuses it.
			Assert.Same (configs.OfType<CoreTestConfig> ().Single (), AddinManager.GetExtensionObjects ("/Warehouse/Business/Config").OfType<CoreTestConfig> ().Single ());
			// The scan data lists each assembly in brackets, then one line per extension giving
			// the path and the full type name separated by a tab.
			BusinessDomain.GenerateAddinScanData (folder);
			Assert.Contains ("[ValtaTro.Tests]\n/Warehouse/Business/Config\tValtaTro.Tests.Core.CoreTestConfig\n",
				File.ReadAllText (Path.Combine (folder, AddinManager.ScanDataFile)));
		}

		[Fact]
		public void NewDatabaseHasTheAdministratorAndASecondStartKeepsTheData ()
		{
			// A fresh data folder gets a database file named after the product on first start.
			Assert.True (File.Exists (Path.Combine (folder, DataHelper.ProductName + ".db")));
			// On a new database the default administrator has an empty password.
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			Assert.Equal (UserAccessLevel.Administrator, BusinessDomain.LoggedUser.UserLevel);
			new Location { Code = "2", Name = "Bar" }.CommitChanges ();

			// Deinitializing and starting again reopens the same file, so a restart must neither
			// seed a second administrator nor drop the added location.
			BusinessDomain.Deinitialize ();
			Start ();

			Assert.Single (User.GetAll ());
			// Location "1" is the one the first start created, and "2" is the row added above.
			Assert.Equal (new [] { "1", "2" }, Location.GetAll ().Select (l => l.Code));
			// The administrator's id, 1, is kept in the configuration across the restart.
			Assert.Equal (1, BusinessDomain.AppConfiguration.LastLoggedUID);
		}

		[Fact]
		public void APartnerOrItemSavedWithoutACodeGetsTheNextFreeOne ()
		{
			// With code 7 taken, the item saved without a code below is given 8.
			new Item { Code = "7", Name = "Bread" }.CommitChanges ();

			// The first start's partner keeps the lowest code, which the touch page takes as its default.
			Assert.Equal ("2", new Partner { Name = "Ann" }.CommitChanges ().Code);
			Assert.Equal ("8", new Item { Name = "Cola" }.CommitChanges ().Code);
		}

		[Fact]
		public void ANewDocumentsPaymentsAreSavedAsNewAndAnEditedDocumentBroughtToZeroIsVoided ()
		{
			// The sale is saved on behalf of user 1, the administrator.
			BusinessDomain.LoggedUser = User.Cache.GetById (1);
			Sale sale = new Sale { LocationId = 1, PartnerId = 1 };
			SaleDetail line = new SaleDetail { Quantity = 1 };
			line.SetItem (new Item { Name = "Free", PriceOut = 0 }.CommitChanges ());
			sale.Details.Add (line);
			// This is the log row count before saving, used below to show that saving a new sale
			// writes no log entry.
			long log = BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM applicationlog");

			// The touch page's save: a new sale of an item priced 0.00 stays, and logs no edit
			sale.Commit ();
			sale.Payments.Add (new Payment { TypeId = 1, Mode = PaymentMode.Cash, Sign = 1 });
			sale.CommitPayments ();
			Assert.NotNull (Sale.GetById (sale.Id));
			Assert.Equal (log, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM applicationlog"));

			Sale edited = Sale.GetById (sale.Id);
			// Doubling the quantity of an item priced 0 keeps the total at zero, so the edited
			// sale is voided on commit and its payments go with it.
			edited.Details [0].Quantity = 2;
			edited.Commit ();
			edited.CommitPayments ();
			Assert.Null (Sale.GetById (sale.Id));
			Assert.Empty (Payment.GetForOperation (OperationType.Sale, sale.Id));
		}

		[Fact]
		public void EntitySavedThroughTheProviderReadsBack ()
		{
			// CommitChanges returns the entity, so the save and the reference fit in one
			// expression.
			Partner partner = new Partner { Code = "P7", Name = "Ana", CardNumber = "555" }.CommitChanges ();
			partner.Name = "Ana Lima";
			partner.CommitChanges ();

			// Reading back by card number finds the same row with the renamed value.
			Partner read = Partner.GetByCard ("555");
			Assert.Equal ((partner.Id, "P7", "Ana Lima"), (read.Id, read.Code, read.Name));
			// There are two partners, the one from the first start and this one, because the
			// rename updated the row rather than adding another.
			Assert.Equal (2, Partner.GetAll ().Count);
		}

		[Fact]
		public void DataQueryFiltersTheAliasedRowsIntoEntities ()
		{
			// Bar gets id 2, after the location the first start created.
			new Location { Code = "2", Name = "Bar" }.CommitChanges ();
			DataProvider provider = BusinessDomain.DataAccessProvider;
			// The aliases map the selected columns to the location fields, so the query result can
			// fill Location objects.
			string sql = "SELECT " + provider.GetAliasesString (DataField.LocationID, DataField.LocationCode, DataField.LocationName) + " FROM objects";

			// The filter on the location code keeps only rows whose code equals "2", so of the two
			// locations only Bar comes back.
			var rows = provider.ExecuteDataQuery<Location> (new DataQuery (new DataFilter (DataFilterLogic.Equal, DataField.LocationCode) { Values = new object [] { "2" } }), sql);

			Assert.Equal ((2L, "Bar"), (rows.Single ().Id, rows.Single ().Name));
		}

		[Fact]
		public void TransactionNotCompletedLeavesNoRowAndRestoresTheObject ()
		{
			Item item = new Item { Code = "I1", Name = "Tea" };
			using (DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider)) {
				// Taking the snapshot before the commit is what lets the transaction put the item
				// back as it was.
				transaction.SnapshotObject (item);
				item.CommitChanges ();
				Assert.Equal (1, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM goods"));
			}

			// Leaving the using block without completing the transaction rolls the insert back,
			// resets the id to 0, keeps the item out of the cache and clears the current context.
			Assert.Equal (0, BusinessDomain.DataAccessProvider.ExecuteScalar<long> ("SELECT COUNT(*) FROM goods"));
			Assert.Equal (0, item.Id);
			Assert.Null (Item.Cache.GetById (1));
			Assert.Null (TransactionContext.Current);
		}

		[Fact]
		public void ConfigurationMemberOfAnAddinSurvivesSaveAndReload ()
		{
			CoreTestConfig config = (CoreTestConfig) BusinessDomain.AppConfiguration.Addins [typeof (CoreTestConfig)];
			Assert.Equal (5, config.Copies);
			// Save writes out this value; the 0 set afterwards exists only in memory.
			config.Copies = 42;
			BusinessDomain.AppConfiguration.Save ();
			config.Copies = 0;

			// A new holder reads the configuration anew, so 42 can only come from what Save wrote.
			BusinessDomain.AppConfiguration = new ExeConfigurationHolder ();

			Assert.Equal (42, ((CoreTestConfig) BusinessDomain.AppConfiguration.Addins [typeof (CoreTestConfig)]).Copies);
		}

		[Fact]
		public void WrongPasswordIsRefused ()
		{
			User admin = User.GetByName (BusinessDomain.DefaultAdminName);
			admin.SetPassword ("s3cret");
			admin.CommitChanges ();

			// Both an empty password and one differing only in letter case are refused, and a
			// failed login leaves no user logged in.
			Assert.False (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			Assert.False (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, "S3cret"));
			Assert.Null (BusinessDomain.LoggedUser);
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, "s3cret"));
		}
	}
}
