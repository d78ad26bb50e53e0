using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A single setting kept in the database (table configuration): a value by key, per user.</summary>
	public partial class ConfigEntry
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("Key")]
		public string Key { get; set; } = string.Empty;

		[DbColumn ("Value")]
		public string Value { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		/// <summary>The entry of the key kept for the user; null when there is none.</summary>
		public static ConfigEntry GetByName (string key, long userId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteObject<ConfigEntry> (
				"SELECT * FROM configuration WHERE Key = @key AND UserID = @user", new DbParam ("key", key), new DbParam ("user", userId));
		}

		public ConfigEntry CommitChanges ()
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("configuration", this);
			return this;
		}
	}
}
