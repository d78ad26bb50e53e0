namespace Warehouse.Business
{
	/// <summary>What a new database starts with.</summary>
	public enum CreateDatabaseType
	{
		Clean,
		Clean2
	}

	/// <summary>
	/// Fills in a newly made database ("/Warehouse/Business/DBCustomizer").
	/// </summary>
	public interface IDBCustomizer
	{
		void DbCreated (string dbName, CreateDatabaseType createDatabaseType);
	}
}
