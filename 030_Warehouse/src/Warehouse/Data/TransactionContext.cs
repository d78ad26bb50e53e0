using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Warehouse.Data
{
	/// <summary>
	/// The open database transaction of the current flow of work (it follows the thread and the
	/// tasks it starts). Holds the connection, the nesting depth, the statements run and the object
	/// snapshots to restore when the transaction is rolled back.
	/// </summary>
	public class TransactionContext
	{
		private static readonly AsyncLocal<TransactionContext> current = new AsyncLocal<TransactionContext> ();
		private readonly List<string> history = new List<string> ();
		private readonly List<(object target, object [] values)> snapshots = new List<(object, object [])> ();

		internal TransactionContext (DataProvider provider, IDbConnection connection)
		{
			Provider = provider;
			Connection = connection;
			Transaction = connection.BeginTransaction ();
		}

		public static TransactionContext Current => current.Value;

		internal DataProvider Provider { get; }

		internal IDbConnection Connection { get; }

		internal IDbTransaction Transaction { get; }

		/// <summary>How many transactions are open in each other; the outermost one commits.</summary>
		internal int Level { get; set; } = 1;

		/// <summary>Set when an inner transaction was rolled back, so the outer one cannot commit.</summary>
		internal bool RollbackOnly { get; set; }

		/// <summary>
		/// Makes the context the current one until the result is disposed; null detaches the flow
		/// from any transaction.
		/// </summary>
		public static IDisposable Adopt (TransactionContext context)
		{
			TransactionContext previous = current.Value;
			current.Value = context;
			return new Restore (previous);
		}

		internal static void SetCurrent (TransactionContext context)
		{
			current.Value = context;
		}

		/// <summary>
		/// Drops the nesting, so that the next commit ends the transaction.
		/// </summary>
		public void ResetBeganTransaction ()
		{
			Level = 1;
		}

		/// <summary>The statements run in the transaction, one a line.</summary>
		public string GetHistory ()
		{
			lock (history)
				return string.Join (Environment.NewLine, history);
		}

		internal void AddHistory (string sql)
		{
			lock (history)
				history.Add (sql);
		}

		/// <summary>
		/// Keeps the fields of the object (and, deep, of the objects and lists it holds) to put back
		/// if the transaction is rolled back.
		/// </summary>
		internal void Snapshot (object target, bool deep)
		{
			Snapshot (target, deep, new HashSet<object> (ReferenceEqualityComparer.Instance));
		}

		private void Snapshot (object target, bool deep, HashSet<object> seen)
		{
			if (target == null || target is string || target.GetType ().IsValueType || !seen.Add (target))
				return;

			if (target is IList list) {
				snapshots.Add ((target, list.Cast<object> ().ToArray ()));
				if (deep)
					foreach (object item in list)
						Snapshot (item, true, seen);
				return;
			}

			FieldInfo [] fields = GetFields (target.GetType ());
			object [] values = fields.Select (f => f.GetValue (target)).ToArray ();
			snapshots.Add ((target, values));
			if (deep)
				foreach (object value in values)
					if (value != null && !(value is Delegate) && value.GetType ().Namespace?.StartsWith ("System") != true || value is IList)
						Snapshot (value, true, seen);
		}

		internal void RestoreSnapshots ()
		{
			for (int i = snapshots.Count - 1; i >= 0; i--) {
				(object target, object [] values) = snapshots [i];
				if (target is IList list) {
					list.Clear ();
					foreach (object item in values)
						list.Add (item);
					continue;
				}
				FieldInfo [] fields = GetFields (target.GetType ());
				for (int j = 0; j < fields.Length; j++)
					if (!fields [j].IsInitOnly)
						fields [j].SetValue (target, values [j]);
			}
			snapshots.Clear ();
		}

		private static FieldInfo [] GetFields (Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo> ();
			for (Type t = type; t != null && t != typeof (object); t = t.BaseType)
				fields.AddRange (t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fields.ToArray ();
		}

		private sealed class Restore : IDisposable
		{
			private readonly TransactionContext previous;

			public Restore (TransactionContext previous)
			{
				this.previous = previous;
			}

			public void Dispose ()
			{
				current.Value = previous;
			}
		}
	}
}
