using System;
using System.IO;
using Warehouse.Business;
using Warehouse.Data;

namespace ValtaTro.Tests
{
	/// <summary>
	/// A test on a data folder and database of its own, started as the program starts the core: the
	/// configuration, then the database, made on first start.
	/// </summary>
	public abstract class DatabaseTest : IDisposable
	{
		protected readonly string folder = Path.Combine (Path.GetTempPath (), "valtatro-" + Guid.NewGuid ().ToString ("N"));

		protected DatabaseTest ()
		{
			StoragePaths.UserAppDataFolder = folder;
			Start ();
		}

		protected static void Start ()
		{
			BusinessDomain.AppConfiguration = new ExeConfigurationHolder ();
			BusinessDomain.InitDatabase ();
		}

		public virtual void Dispose ()
		{
			BusinessDomain.Deinitialize ();
			BusinessDomain.AppConfiguration = null;
			StoragePaths.UserAppDataFolder = null;
			Directory.Delete (folder, true);
		}
	}
}
