using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>
	/// A row of one of the program's tables: loads, caches and saves the entity through the
	/// provider. Deleted rows stay in the table, marked.
	/// </summary>
	public abstract class DbEntity<T> where T : DbEntity<T>, new ()
	{
		private static string table;
		private static string nameColumn;

		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("Deleted")]
		public bool Deleted { get; set; }

		/// <summary>The deleted mark as the number stored in the row.</summary>
		public int DeletedDb
		{
			get => Deleted ? 1 : 0;
			set => Deleted = value != 0;
		}

		protected abstract string TableName { get; }

		/// <summary>The column holding the entity's name.</summary>
		protected virtual string NameColumn => "Name";

		protected static string Table => table ??= new T ().TableName;

		public static EntityCache<T> Cache { get; } = new EntityCache<T> ();

		/// <summary>The name of the group of that id in the groups table of the entity.</summary>
		protected static string GroupNameOf (string groupsTable, long groupId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<string> ($"SELECT Name FROM {groupsTable} WHERE ID = @id", new DbParam ("id", groupId));
		}

		/// <summary>
		/// The number after the highest code of the table that is a plain number, deleted rows too (the
		/// first start's partner has 1, which the touch page takes as its default as the lowest code).
		/// </summary>
		public static string NextCode ()
		{
			long last = 0;
			foreach (string code in BusinessDomain.DataAccessProvider.ExecuteList<string> ($"SELECT Code FROM {Table}"))
				if (long.TryParse (code, NumberStyles.None, CultureInfo.InvariantCulture, out long number) && number > last)
					last = number;
			return (last + 1).ToString (CultureInfo.InvariantCulture);
		}

		/// <summary>Whether rows of the table, not deleted, are still in the group of that id.</summary>
		protected static bool GroupHolds (string table, long groupId)
		{
			return BusinessDomain.DataAccessProvider.ExecuteScalar<long> ($"SELECT COUNT(*) FROM {table} WHERE Deleted = 0 AND GroupID = @id", new DbParam ("id", groupId)) > 0;
		}

		public static T GetById (long id)
		{
			return Load ("ID = @id", new DbParam ("id", id)).FirstOrDefault ();
		}

		public static T GetByName (string name)
		{
			return Load ($"{nameColumn ??= new T ().NameColumn} = @name", new DbParam ("name", name)).FirstOrDefault ();
		}

		public static T GetByCode (string code)
		{
			return Load ("Code = @code", new DbParam ("code", code)).FirstOrDefault ();
		}

		/// <summary>
		/// Saves the entity, adding it when it has no id yet. The cache drops it, as the transaction
		/// it was saved in may still be rolled back.
		/// </summary>
		public virtual T CommitChanges ()
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject (Table, this);
			Cache.Remove (Id);
			return (T) this;
		}

		/// <summary>The entities (not deleted) whose row meets the condition, by id.</summary>
		protected static List<T> Load (string where, params DbParam [] parameters)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<T> ($"SELECT * FROM {Table} WHERE Deleted = 0 AND ({where}) ORDER BY ID", parameters);
		}

		/// <summary>Marks the entity deleted: its row stays, for the documents that name it.</summary>
		public virtual void Delete ()
		{
			Deleted = true;
			CommitChanges ();
		}
	}

	/// <summary>A group of entities (items, partners, locations): its code and name, and all the groups.</summary>
	public interface IEntityGroup<T>
	{
		string Code { get; set; }

		string Name { get; set; }

		/// <summary>Whether entities (not deleted) are still in the group.</summary>
		bool HasMembers ();

		static abstract List<T> GetAllFlat ();
	}

	/// <summary>
	/// The entities read so far, by id; a miss reads the entity from the database.
	/// </summary>
	public class EntityCache<T> where T : DbEntity<T>, new ()
	{
		private readonly ConcurrentDictionary<long, T> byId = new ConcurrentDictionary<long, T> ();

		public T GetById (long id)
		{
			return byId.TryGetValue (id, out T entity) ? entity : Keep (DbEntity<T>.GetById (id));
		}

		public T GetByName (string name)
		{
			return Keep (DbEntity<T>.GetByName (name));
		}

		/// <summary>The entity of the name (a user by the name an operation's operator is given); the operation type doesn't narrow it.</summary>
		public T GetByName2 (string name, OperationType operationType = OperationType.Any)
		{
			return GetByName (name);
		}

		public T GetByCode (string code)
		{
			return Keep (DbEntity<T>.GetByCode (code));
		}

		/// <summary>The entity of the code; the operation type doesn't narrow it.</summary>
		public T GetByCode (string code, OperationType operationType)
		{
			return GetByCode (code);
		}

		private T Keep (T entity)
		{
			if (entity != null)
				byId [entity.Id] = entity;
			return entity;
		}

		internal void Remove (long id)
		{
			byId.TryRemove (id, out _);
		}

		public void Clear ()
		{
			byId.Clear ();
		}
	}
}
