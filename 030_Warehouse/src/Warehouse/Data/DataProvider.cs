using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Warehouse.Data.Model;

namespace Warehouse.Data
{
	/// <summary>
	/// Runs the program's SQL on a database. Values always go as parameters. Rows are read into
	/// simple values or into objects whose <see cref="DbColumnAttribute"/> members (or same-named
	/// properties) match the result's columns or field aliases.
	/// </summary>
	public abstract partial class DataProvider
	{
		private static readonly ConcurrentDictionary<Type, Dictionary<string, MemberInfo>> columnMaps = new ConcurrentDictionary<Type, Dictionary<string, MemberInfo>> ();

		protected DataProvider (FieldTranslation fieldsTable)
		{
			FieldsTable = fieldsTable;
		}

		public FieldTranslation FieldsTable { get; }

		/// <summary>A new open connection to the database.</summary>
		protected abstract IDbConnection OpenConnection ();

		/// <summary>The id of the row the command inserted last.</summary>
		protected abstract long GetLastInsertId (IDbCommand command);

		#region Execute

		public int ExecuteNonQuery (string sql, params DbParam [] parameters)
		{
			return Run (sql, parameters, command => command.ExecuteNonQuery ());
		}

		public object ExecuteScalar (string sql, params DbParam [] parameters)
		{
			return Run (sql, parameters, command => command.ExecuteScalar ());
		}

		public T ExecuteScalar<T> (string sql, params DbParam [] parameters)
		{
			return (T) ConvertValue (ExecuteScalar (sql, parameters), typeof (T));
		}

		/// <summary>
		/// The reader owns its connection outside a transaction: dispose it when done.
		/// </summary>
		public IDataReader ExecuteReader (string sql, params DbParam [] parameters)
		{
			IDbCommand command = CreateCommand (sql, parameters, out bool ownConnection);
			try {
				return command.ExecuteReader (ownConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default);
			} catch {
				if (ownConnection)
					command.Connection.Dispose ();
				throw;
			}
		}

		public List<T> ExecuteList<T> (string sql, params DbParam [] parameters)
		{
			List<T> result = new List<T> ();
			using (IDataReader reader = ExecuteReader (sql, parameters))
				while (reader.Read ())
					result.Add (ReadRecord<T> (reader));
			return result;
		}

		public T [] ExecuteArray<T> (string sql, params DbParam [] parameters)
		{
			return ExecuteList<T> (sql, parameters).ToArray ();
		}

		/// <summary>The first row, or the default of T when there is none.</summary>
		public T ExecuteObject<T> (string sql, params DbParam [] parameters)
		{
			return ExecuteList<T> (sql, parameters).FirstOrDefault ();
		}

		/// <summary>The rows, read when the model is first used.</summary>
		public LazyListModel<T> ExecuteLazyModel<T> (string sql, params DbParam [] parameters)
		{
			return new LazyListModel<T> (() => ExecuteList<T> (sql, parameters));
		}

		/// <summary>
		/// The rows of the query that pass the filters of the data query. The query names its fields
		/// by their aliases (<see cref="GetAliasesString"/>), which the filters refer to.
		/// </summary>
		public LazyListModel<T> ExecuteDataQuery<T> (DataQuery dataQuery, string sql)
		{
			List<DbParam> parameters = new List<DbParam> ();
			List<string> conditions = new List<string> ();
			foreach (DataFilter filter in dataQuery.Filters.Where (f => f.IsValid && f.Logic != DataFilterLogic.None && f.Values.Length > 0)) {
				string param = "dq" + parameters.Count;
				parameters.Add (new DbParam (param, filter.Values [0]));
				string op = filter.Logic == DataFilterLogic.Equal ? "=" : filter.Logic == DataFilterLogic.NotEqual ? "<>" : filter.Logic == DataFilterLogic.Contains ? "LIKE" : ">=";
				if (filter.Logic == DataFilterLogic.Contains)
					parameters [parameters.Count - 1] = new DbParam (param, "%" + filter.Values [0] + "%");
				// A range with an upper bound takes it as a second parameter; a missing bound does not narrow.
				string upper = filter.Logic == DataFilterLogic.InRange && filter.Values.Length > 1 && filter.Values [1] != null ? param + "u" : null;
				if (upper != null)
					parameters.Add (new DbParam (upper, filter.Values [1]));
				conditions.Add ("(" + string.Join (" OR ", filter.FilteredFields.Select (f => "dq.[" + (f.StrongField != null ? FieldsTable.GetFieldAlias (f.StrongField.Value) : f.Field) + "]").Select (c =>
					(filter.Values [0] == null ? "1 = 1" : c + " " + op + " @" + param) + (upper != null ? " AND " + c + " <= @" + upper : string.Empty))) + ")");
			}
			if (conditions.Count > 0)
				sql = "SELECT * FROM (" + sql + ") AS dq WHERE " + string.Join (" AND ", conditions);
			return ExecuteLazyModel<T> (sql, parameters.ToArray ());
		}

		/// <summary>"table.Column AS Field" for each field, joined by commas.</summary>
		public string GetAliasesString (params DataField [] fields)
		{
			return string.Join (", ", fields.Select (f => FieldsTable.GetFieldFullName (f) + " AS " + FieldsTable.GetFieldAlias (f)));
		}

		/// <summary>
		/// Inserts the object's <see cref="DbColumnAttribute"/> members as a row of the table when its
		/// id column ("ID") is 0 or less, and sets the new id; else updates the row of that id.
		/// </summary>
		public void AddUpdateObject (string table, object entity)
		{
			var members = GetColumnMap (entity.GetType ()).Values.Distinct ()
				.Select (m => (member: m, column: m.GetCustomAttribute<DbColumnAttribute> ()?.Column))
				.Where (m => m.column != null).ToList ();
			var id = members.Single (m => m.column == "ID");
			var values = members.Where (m => m.column != "ID").ToList ();
			DbParam [] parameters = values.Select (m => new DbParam (m.column, GetMemberValue (m.member, entity)))
				.Append (new DbParam ("ID", GetMemberValue (id.member, entity))).ToArray ();

			if (Convert.ToInt64 (GetMemberValue (id.member, entity)) > 0) {
				ExecuteNonQuery ($"UPDATE {table} SET {string.Join (", ", values.Select (m => $"[{m.column}] = @{m.column}"))} WHERE ID = @ID", parameters);
				return;
			}

			string sql = $"INSERT INTO {table} ({string.Join (", ", values.Select (m => $"[{m.column}]"))}) VALUES ({string.Join (", ", values.Select (m => "@" + m.column))})";
			long newId = Run (sql, parameters, command => {
				command.ExecuteNonQuery ();
				return GetLastInsertId (command);
			});
			SetMemberValue (id.member, entity, newId);
		}

		#endregion

		#region Transactions

		public void BeginTransaction ()
		{
			TransactionContext context = TransactionContext.Current;
			if (context != null && context.Provider == this) {
				context.Level++;
				return;
			}
			TransactionContext.SetCurrent (new TransactionContext (this, OpenConnection ()));
		}

		/// <summary>
		/// Ends the innermost transaction; the outermost one commits, unless an inner one was rolled
		/// back, in which case the whole transaction is rolled back and this throws.
		/// </summary>
		public void CommitTransaction ()
		{
			TransactionContext context = GetContext ();
			if (--context.Level > 0)
				return;
			if (context.RollbackOnly) {
				End (context, false);
				throw new InvalidOperationException ("An inner transaction was rolled back.");
			}
			End (context, true);
		}

		public void RollbackTransaction ()
		{
			TransactionContext context = GetContext ();
			context.RollbackOnly = true;
			if (--context.Level <= 0)
				End (context, false);
		}

		private TransactionContext GetContext ()
		{
			TransactionContext context = TransactionContext.Current;
			if (context == null || context.Provider != this)
				throw new InvalidOperationException ("No transaction is open.");
			return context;
		}

		private static void End (TransactionContext context, bool commit)
		{
			TransactionContext.SetCurrent (null);
			try {
				if (commit) {
					context.Transaction.Commit ();
				} else {
					context.Transaction.Rollback ();
					context.RestoreSnapshots ();
				}
			} finally {
				context.Connection.Dispose ();
			}
		}

		#endregion

		#region Commands and values

		private T Run<T> (string sql, DbParam [] parameters, Func<IDbCommand, T> action)
		{
			IDbCommand command = CreateCommand (sql, parameters, out bool ownConnection);
			try {
				return action (command);
			} finally {
				command.Dispose ();
				if (ownConnection)
					command.Connection.Dispose ();
			}
		}

		/// <summary>The query as the database takes it (a provider adapts names of another dialect).</summary>
		protected virtual string AdaptSql (string sql)
		{
			return sql;
		}

		private IDbCommand CreateCommand (string sql, DbParam [] parameters, out bool ownConnection)
		{
			TransactionContext context = TransactionContext.Current;
			ownConnection = context == null || context.Provider != this;
			IDbConnection connection = ownConnection ? OpenConnection () : context.Connection;
			IDbCommand command = connection.CreateCommand ();
			command.CommandText = AdaptSql (sql);
			if (!ownConnection) {
				command.Transaction = context.Transaction;
				context.AddHistory (sql);
			}
			foreach (DbParam param in parameters ?? new DbParam [0]) {
				IDbDataParameter p = command.CreateParameter ();
				p.ParameterName = param.ParameterName.StartsWith ("@") ? param.ParameterName : "@" + param.ParameterName;
				p.Value = param.Value switch {
					null => DBNull.Value,
					Enum e => Convert.ToInt64 (e),
					var v => v
				};
				command.Parameters.Add (p);
			}
			return command;
		}

		private T ReadRecord<T> (IDataRecord record)
		{
			Type type = typeof (T);
			if (IsSimple (type))
				return (T) ConvertValue (record.GetValue (0), type);

			T item = (T) Activator.CreateInstance (type, true);
			Dictionary<string, MemberInfo> map = GetColumnMap (type);
			for (int i = 0; i < record.FieldCount; i++) {
				string name = record.GetName (i);
				if (map.TryGetValue (name, out MemberInfo member) ||
					FieldsTable.GetAliasColumn (name) is string column && map.TryGetValue (column, out member) && !HasOwnColumn (record, map, member))
					SetMemberValue (member, item, record.GetValue (i));
			}
			return item;
		}

		/// <summary>
		/// Whether the record holds the member's own column, which an alias of another table's
		/// column of the same name (PartnerId is partners.ID) must not overwrite.
		/// </summary>
		private static bool HasOwnColumn (IDataRecord record, Dictionary<string, MemberInfo> map, MemberInfo member)
		{
			for (int i = 0; i < record.FieldCount; i++)
				if (map.TryGetValue (record.GetName (i), out MemberInfo own) && own == member)
					return true;
			return false;
		}

		private static bool IsSimple (Type type)
		{
			type = Nullable.GetUnderlyingType (type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof (string) || type == typeof (decimal) ||
				type == typeof (DateTime) || type == typeof (byte []) || type == typeof (object);
		}

		/// <summary>
		/// The writable members of the type by column: the <see cref="DbColumnAttribute"/> name with
		/// and without its table, then the property names.
		/// </summary>
		private static Dictionary<string, MemberInfo> GetColumnMap (Type type)
		{
			return columnMaps.GetOrAdd (type, t => {
				var map = new Dictionary<string, MemberInfo> (StringComparer.OrdinalIgnoreCase);
				var members = t.GetMembers (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where (m => m is PropertyInfo p && p.CanWrite || m is FieldInfo f && !f.IsInitOnly).ToList ();
				foreach (MemberInfo member in members)
					if (member.GetCustomAttribute<DbColumnAttribute> () is DbColumnAttribute column) {
						map.TryAdd (column.ColumnName, member);
						map.TryAdd (column.Column, member);
					}
				foreach (PropertyInfo property in members.OfType<PropertyInfo> ().Where (p => p.GetMethod?.IsPublic == true))
					map.TryAdd (property.Name, property);
				return map;
			});
		}

		private static object GetMemberValue (MemberInfo member, object target)
		{
			return member is PropertyInfo p ? p.GetValue (target) : ((FieldInfo) member).GetValue (target);
		}

		private static void SetMemberValue (MemberInfo member, object target, object value)
		{
			if (member is PropertyInfo p)
				p.SetValue (target, ConvertValue (value, p.PropertyType));
			else
				((FieldInfo) member).SetValue (target, ConvertValue (value, ((FieldInfo) member).FieldType));
		}

		/// <summary>
		/// A database value as the type: null for DBNull, numbers for enums and flags, dates from
		/// their stored text.
		/// </summary>
		public static object ConvertValue (object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType (type) ?? type;
			if (value == null || value is DBNull)
				return type.IsValueType && Nullable.GetUnderlyingType (type) == null ? Activator.CreateInstance (type) : null;
			if (target.IsInstanceOfType (value))
				return value;
			if (target.IsEnum)
				return Enum.ToObject (target, Convert.ToInt64 (value, CultureInfo.InvariantCulture));
			if (target == typeof (DateTime) && value is string text)
				return DateTime.Parse (text, CultureInfo.InvariantCulture);
			if (target == typeof (bool))
				return value is string s ? bool.Parse (s) : Convert.ToInt64 (value, CultureInfo.InvariantCulture) != 0;
			if (target == typeof (string) && value is byte [] bytes)
				return Encoding.UTF8.GetString (bytes);
			return Convert.ChangeType (value, target, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
