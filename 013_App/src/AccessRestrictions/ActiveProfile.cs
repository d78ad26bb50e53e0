/*
 * Keeps one stored record that names the database profile currently in use, persisted by
 * XmlEntityBase to a file under the user app-data folder. Default looks that record up by a fixed
 * name and caches it, or builds an unsaved instance if none is stored. CommitChanges saves through
 * the base class and then deletes every other stored record with the same name, so at most one per
 * name remains. LazyCommit is false here, unlike RetailProfile.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using App.Resources;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace AccessRestrictions
{
	public class ActiveProfile : XmlEntityBase<ActiveProfile>
	{
		public const string DefaultProfileName = "RetailProfile";

		private const string NameField = "Name";

		private const string DBProfileNameField = "RetailDBProfile";

		private string name = StringTable.GetString469();

		private string dbname = Translator.GetString(StringTable.GetString411());

		/// <summary>
		/// Instance used only as a handle for the base class's lookup and delete methods; its own
		/// field values are never read.
		/// </summary>
		private static readonly ActiveProfile staticEntity = new ActiveProfile();

		private static readonly Mutex fileLock = new Mutex();

		/// <summary>
		/// Cached result of Default; CommitChanges resets it to null so the next read reloads from
		/// the store.
		/// </summary>
		private static ActiveProfile def;

		private static ActiveProfile[] entityCache;

		private static System.Timers.Timer commitTimer;

		private string entitiesFile;

		protected override string EntitiesFile
		{
			get
			{
				if (string.IsNullOrEmpty(entitiesFile))
				{
					entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder, StringTable.GetString0() + StoragePaths.ConfigFileSufix + StringTable.GetString1());
				}
				return entitiesFile;
			}
		}

		protected override ActiveProfile[] EntityCache
		{
			get
			{
				return entityCache;
			}
			set
			{
				entityCache = value;
			}
		}

		protected override Mutex FileLock => fileLock;

		protected override bool LazyCommit => false;

		protected override System.Timers.Timer CommitTimer
		{
			get
			{
				return commitTimer;
			}
			set
			{
				commitTimer = value;
			}
		}

		[DbColumn("Name")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				isDirty = true;
			}
		}

		[DbColumn("RetailDBProfile")]
		public string DBProfileName
		{
			get
			{
				return dbname;
			}
			set
			{
				dbname = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// Repeated reads return the same object until a commit clears the cache. If the lookup
		/// finds nothing, a new unsaved instance is cached and returned, so callers never receive
		/// null.
		/// </summary>
		public static ActiveProfile Default
		{
			get
			{
				if (def == null)
				{
					def = FindByName(StringTable.GetString469());
				}
				return def ?? (def = new ActiveProfile
				{
					Name = StringTable.GetString469()
				});
			}
		}

		public override ActiveProfile CommitChanges()
		{
			// A dirty record with the default name may change what the store holds, so the cached
			// Default is dropped before saving.
			if (isDirty && name == StringTable.GetString469())
			{
				def = null;
			}
			base.CommitChanges();
			ActiveProfile configurator = staticEntity;
			Dictionary<string, object> filters = new Dictionary<string, object> { 
			{
				StringTable.GetString412(),
				(object)name
			} };
			// Runs after the base commit so this record's id is final. Any stored entity with the
			// same name but a different id is deleted.
			foreach (ActiveProfile entity in configurator.GetEntities(filters))
			{
				if (entity.id != id)
				{
					staticEntity.DeleteEntity(entity.id);
				}
			}
			return this;
		}

		/// <summary>
		/// Returns whatever GetSingleEntity yields for the name filter; this can be null when no
		/// record matches, which Default handles.
		/// </summary>
		public static ActiveProfile FindByName(string nameStr)
		{
			return staticEntity.GetSingleEntity(new Dictionary<string, object> { { StringTable.GetString412(), (object)nameStr } });
		}
	}
}
