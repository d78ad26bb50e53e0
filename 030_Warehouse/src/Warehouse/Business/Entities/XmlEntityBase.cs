using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>
	/// A settings entity: kept in the database through <see cref="CustomConfig"/>, or in its own XML
	/// file (<see cref="EntitiesFile"/>, one JSON element per entity), which the members below
	/// manage. A lazy commit writes the file when the commit timer fires, a second after the last
	/// change.
	/// </summary>
	public abstract class XmlEntityBase<T> where T : XmlEntityBase<T>
	{
		private static readonly Mutex defaultLock = new Mutex ();
		private static T [] defaultCache;
		private static System.Timers.Timer defaultTimer;

		protected long id;
		protected bool isDirty;

		public long Id
		{
			get { return id; }
			set { id = value; }
		}

		protected virtual string EntitiesFile => Path.Combine (StoragePaths.UserAppDataFolder, typeof (T).Name.ToLowerInvariant () + StoragePaths.ConfigFileSufix + ".xml");

		protected virtual Mutex FileLock => defaultLock;

		/// <summary>The entities of the file once read.</summary>
		protected virtual T [] EntityCache { get => defaultCache; set => defaultCache = value; }

		protected virtual bool LazyCommit => false;

		protected virtual System.Timers.Timer CommitTimer { get => defaultTimer; set => defaultTimer = value; }

		/// <summary>
		/// The entities of the file whose columns (<see cref="DbColumnAttribute"/> names or property
		/// names) have the filter's values; all of them without a filter.
		/// </summary>
		public T [] GetEntities (Dictionary<string, object> filters = null)
		{
			return Locked (() => ReadAll ()).Where (e => filters == null || filters.All (f => Matches (e, f.Key, f.Value))).ToArray ();
		}

		public T GetSingleEntity (Dictionary<string, object> filters)
		{
			return GetEntities (filters).FirstOrDefault ();
		}

		public void DeleteEntity (long entityId)
		{
			Locked (() => Store (ReadAll ().Where (e => e.id != entityId).ToArray ()));
		}

		/// <summary>Adds the entity to the file (a new one gets the next id) or replaces it.</summary>
		public virtual T CommitChanges ()
		{
			Locked (() => {
				List<T> all = ReadAll ().ToList ();
				if (id <= 0)
					id = all.Count == 0 ? 1 : all.Max (e => e.id) + 1;
				int index = all.FindIndex (e => e.id == id);
				if (index < 0)
					all.Add ((T) this);
				else
					all [index] = (T) this;
				Store (all.ToArray ());
				return true;
			});
			isDirty = false;
			return (T) this;
		}

		private TResult Locked<TResult> (System.Func<TResult> action)
		{
			FileLock.WaitOne ();
			try {
				return action ();
			} finally {
				FileLock.ReleaseMutex ();
			}
		}

		private T [] ReadAll ()
		{
			if (EntityCache != null)
				return EntityCache;
			T [] entities = new T [0];
			if (File.Exists (EntitiesFile))
				entities = XDocument.Load (EntitiesFile).Root.Elements ("Entity")
					.Select (e => JsonConvert.DeserializeObject<T> (e.Value)).Where (e => e != null).ToArray ();
			return EntityCache = entities;
		}

		private bool Store (T [] entities)
		{
			EntityCache = entities;
			if (!LazyCommit) {
				Write (entities);
				return true;
			}
			if (CommitTimer == null) {
				CommitTimer = new System.Timers.Timer (1000) { AutoReset = false };
				CommitTimer.Elapsed += (sender, e) => Locked (() => Write (EntityCache));
			}
			CommitTimer.Stop ();
			CommitTimer.Start ();
			return true;
		}

		private bool Write (T [] entities)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (EntitiesFile));
			new XDocument (new XElement ("Entities", entities.Select (e => new XElement ("Entity", JsonConvert.SerializeObject (e)))))
				.Save (EntitiesFile);
			return true;
		}

		private static bool Matches (T entity, string column, object value)
		{
			PropertyInfo property = typeof (T).GetProperties (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault (p => p.GetCustomAttribute<DbColumnAttribute> ()?.ColumnName == column) ?? typeof (T).GetProperty (column);
			return property != null && Equals (property.GetValue (entity), value);
		}
	}
}
