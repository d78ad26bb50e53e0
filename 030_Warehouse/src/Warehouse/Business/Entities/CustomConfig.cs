using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>
	/// A settings row in the database: data kept under a category (configName), a profile
	/// (tableName) and a key (valueName). Settings entities are kept one a row, as JSON.
	/// </summary>
	public class CustomConfig
	{
		private const string Table = "customconfig";
		private const string EntityFormat = "json";

		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("Category")]
		public string Category { get; set; } = string.Empty;

		[DbColumn ("Profile")]
		public string Profile { get; set; } = string.Empty;

		[DbColumn ("Key")]
		public string Key { get; set; } = string.Empty;

		[DbColumn ("SubKey")]
		public string SubKey { get; set; } = string.Empty;

		[DbColumn ("Format")]
		public string Format { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("Data")]
		public byte [] Data { get; set; }

		public CustomConfig CommitChanges ()
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject (Table, this);
			return this;
		}

		/// <summary>The rows of the profile; a null key or sub-key matches any.</summary>
		public static CustomConfig [] Get (string configName, string tableName, string valueName = null, string subKey = null)
		{
			return BusinessDomain.DataAccessProvider.ExecuteArray<CustomConfig> (
				$"SELECT * FROM {Table} WHERE Category = @category AND Profile = @profile AND (@key IS NULL OR Key = @key) AND (@subKey IS NULL OR SubKey = @subKey) ORDER BY ID",
				new DbParam ("category", configName), new DbParam ("profile", tableName ?? string.Empty),
				new DbParam ("key", valueName), new DbParam ("subKey", subKey));
		}

		/// <summary>The rows of the profile, key and sub-key; the format and the user (the last two) don't narrow them.</summary>
		public static CustomConfig [] Get (string configName, string tableName, string valueName, string subKey, string format, bool onlyForUser)
		{
			return Get (configName, tableName, valueName, subKey);
		}

		/// <summary>The settings entities kept in the profile; a null key matches any.</summary>
		public static T [] Get<T> (string configName, string tableName, string valueName = null, string subKey = null) where T : XmlEntityBase<T>
		{
			return Get (configName, tableName, valueName, subKey).Select (row => {
				T entity = JsonConvert.DeserializeObject<T> (Encoding.UTF8.GetString (row.Data ?? new byte [0]));
				if (entity != null)
					entity.Id = row.Id;
				return entity;
			}).Where (e => e != null).ToArray ();
		}

		public static void CommitChanges<T> (T entity, string configName, string tableName, string valueName = null, string subKey = null) where T : XmlEntityBase<T>
		{
			CommitChanges (new [] { entity }, configName, tableName, valueName, subKey);
		}

		/// <summary>
		/// Puts the entities (nulls are skipped) in place of those kept under the key, each getting
		/// the id of its row.
		/// </summary>
		public static void CommitChanges<T> (T [] entities, string configName, string tableName, string valueName = null, string subKey = null) where T : XmlEntityBase<T>
		{
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			Delete (configName, tableName, valueName ?? string.Empty);
			foreach (T entity in entities.Where (e => e != null)) {
				CustomConfig row = new CustomConfig {
					Category = configName, Profile = tableName ?? string.Empty, Key = valueName ?? string.Empty, SubKey = subKey ?? string.Empty,
					Format = EntityFormat, UserId = BusinessDomain.LoggedUser?.Id ?? 0,
					Data = Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (entity))
				}.CommitChanges ();
				entity.Id = row.Id;
			}
			transaction.Complete ();
		}

		/// <summary>Deletes the rows of the profile; a null key deletes all of them.</summary>
		public static void Delete (string configName, string tableName, string valueName = null)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery (
				$"DELETE FROM {Table} WHERE Category = @category AND Profile = @profile AND (@key IS NULL OR Key = @key)",
				new DbParam ("category", configName), new DbParam ("profile", tableName ?? string.Empty), new DbParam ("key", valueName));
		}

		public static void Delete (long id)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ($"DELETE FROM {Table} WHERE ID = @id", new DbParam ("id", id));
		}

		public static string [] GetAllProfiles (string configName)
		{
			return BusinessDomain.DataAccessProvider.ExecuteArray<string> (
				$"SELECT DISTINCT Profile FROM {Table} WHERE Category = @category ORDER BY Profile", new DbParam ("category", configName));
		}
	}
}
