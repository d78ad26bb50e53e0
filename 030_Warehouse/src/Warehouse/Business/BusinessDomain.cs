using System;
using System.IO;
using System.Reflection;
using ValtaTro.Addins;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Data;

namespace Warehouse.Business
{
	public class DatabaseConnectedArgs : EventArgs
	{
		public DatabaseConnectedArgs (string database, bool created)
		{
			Database = database;
			Created = created;
		}

		/// <summary>The database file.</summary>
		public string Database { get; }

		/// <summary>The database was made on this connection.</summary>
		public bool Created { get; }
	}

	/// <summary>
	/// The program's state: its settings, its database, the logged user and the company.
	/// </summary>
	public static partial class BusinessDomain
	{
		public const string DBCustomizerPath = "/Warehouse/Business/DBCustomizer";
		public const string DefaultAdminName = "admin";
		public const string LicenseConsumerPath = "/Warehouse/Business/LicenseConsumer";

		public static event EventHandler<DatabaseConnectedArgs> DatabaseConnected;
		public static event EventHandler Deinitialized;

		public static ConfigurationHolder AppConfiguration { get; set; }

		public static WorkflowManager WorkflowManager { get; set; } = new WorkflowManager ();

		public static DataProvider DataAccessProvider { get; set; }

		public static User LoggedUser { get; set; }

		public static CompanyRecord CurrentCompany { get; set; }

		public static RestrictionTree RestrictionTree { get; } = new RestrictionTree ();

		public static DeviceManagerBase DeviceManager { get; set; }

		public static ILicenseConsumer [] AllLicenseConsumers => AddinManager.GetExtensionObjects<ILicenseConsumer> (LicenseConsumerPath);

		public static DateTime Now => DateTime.Now;

		public static DateTime Today => DateTime.Today;

		private static Assembly ProgramAssembly => Assembly.GetEntryAssembly () ?? typeof (BusinessDomain).Assembly;

		public static string ApplicationVersionString => ProgramAssembly.GetName ().Version?.ToString () ?? string.Empty;

		/// <summary>The day the program was built.</summary>
		public static DateTime ApplicationVersionDate => File.GetLastWriteTime (ProgramAssembly.Location).Date;

		public static string GetFormattedDate (DateTime date)
		{
			return date.ToShortDateString ();
		}

		/// <summary>
		/// Writes the add-in scan data to the folder, or to "addins" in the data folder when null.
		/// </summary>
		public static void GenerateAddinScanData (string folder)
		{
			AddinManager.WriteScanData (folder ?? Path.Combine (StoragePaths.UserAppDataFolder, "addins"));
		}

		/// <summary>
		/// Connects to the database file of the configuration (the product's file in the data folder
		/// unless set), making it on first start with one administrator, <see cref="DefaultAdminName"/>
		/// with an empty password.
		/// </summary>
		public static void InitDatabase ()
		{
			AppConfiguration ??= new ExeConfigurationHolder ();
			string file = string.IsNullOrEmpty (AppConfiguration.DbFile) ?
				Path.Combine (StoragePaths.UserAppDataFolder, DataHelper.ProductName + ".db") : AppConfiguration.DbFile;
			Data.SQLite.DataProvider provider = new Data.SQLite.DataProvider (file);
			bool created = provider.CreateDatabase ();
			DataAccessProvider = provider;
			User.Cache.Clear ();
			Location.Cache.Clear ();
			Partner.Cache.Clear ();
			Item.Cache.Clear ();
			Currency.Cache.Clear ();
			PaymentType.Cache.Clear ();
			CompanyRecord.Cache.Clear ();

			if (created) {
				CreateDefaults ();
				foreach (IDBCustomizer customizer in AddinManager.GetExtensionObjects<IDBCustomizer> (DBCustomizerPath))
					try {
						customizer.DbCreated (file, CreateDatabaseType.Clean);
					} catch (Exception ex) {
						ErrorHandling.LogException (ex);
					}
			}

			// Each registered operation type adds its loader by id in its static constructor.
			foreach (ExtensionNode node in AddinManager.GetExtensionNodes (Operations.Operation.OperationsAddinPath))
				if (node is TypeExtensionNode typeNode)
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor (typeNode.Type.TypeHandle);

			CurrentCompany = CompanyRecord.GetDefault ();
			RestrictionTree.ReloadRestrictions ();
			(DeviceManager as DeviceManager)?.DisconnectAll ();
			DeviceManager = new DeviceManager ();
			DatabaseConnected?.Invoke (null, new DatabaseConnectedArgs (file, created));
		}

		private static void CreateDefaults ()
		{
			using DbTransaction transaction = new DbTransaction (DataAccessProvider);
			User admin = new User { Code = "1", Name = DefaultAdminName, UserLevel = UserAccessLevel.Administrator };
			admin.SetPassword (string.Empty);
			admin.CommitChanges ();
			new Location { Code = "1", Name = Translator.GetString ("Default location"), CurrencyId = 1 }.CommitChanges ();
			new Partner { Code = "1", Name = Translator.GetString ("Default partner") }.CommitChanges ();
			// Group 1, the group of each new item, partner and location.
			new ItemsGroup { Code = "1", Name = Translator.GetString ("Default group") }.CommitChanges ();
			new PartnersGroup { Code = "1", Name = Translator.GetString ("Default group") }.CommitChanges ();
			new LocationsGroup { Code = "1", Name = Translator.GetString ("Default group") }.CommitChanges ();
			new Currency { Name = Translator.GetString ("Local currency") }.CommitChanges ();
			new PaymentType { Name = Translator.GetString ("Cash"), BaseType = BasePaymentType.Cash, OpenDrawer = true }.CommitChanges ();
			new PaymentType { Name = Translator.GetString ("Bank transfer"), BaseType = BasePaymentType.BankTransfer }.CommitChanges ();
			new PaymentType { Name = Translator.GetString ("Card"), BaseType = BasePaymentType.Card }.CommitChanges ();
			new CompanyRecord { Code = "1", Name = Translator.GetString ("My company"), IsDefault = true }.CommitChanges ();
			transaction.Complete ();
		}

		/// <summary>Logs the user in when the password is right.</summary>
		public static bool LoginUser (string name, string password)
		{
			User user = User.GetByName (name);
			if (user == null || !user.CheckPassword (password))
				return false;
			LoggedUser = user;
			AppConfiguration.LastLoggedUID = user.Id;
			return true;
		}

		/// <summary>Saves the settings and leaves the database.</summary>
		public static void Deinitialize ()
		{
			Deinitialized?.Invoke (null, EventArgs.Empty);
			AppConfiguration?.Save ();
			LoggedUser = null;
			DataAccessProvider = null;
		}
	}
}
