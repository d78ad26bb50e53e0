using System;

namespace Warehouse.Data
{
	/// <summary>
	/// A database transaction: <see cref="Complete"/> commits it; disposed without that, it is
	/// rolled back and the objects snapshotted in it get their values back. Transactions opened
	/// inside another join it, and only the outermost one commits.
	/// </summary>
	public class DbTransaction : IDisposable
	{
		private readonly DataProvider provider;
		private bool finished;

		public DbTransaction (DataProvider provider)
		{
			this.provider = provider;
			provider.BeginTransaction ();
		}

		public void Complete ()
		{
			if (finished)
				return;
			finished = true;
			provider.CommitTransaction ();
		}

		/// <summary>
		/// Keeps the object's values to restore on a rollback; deep also keeps the objects and lists
		/// it holds.
		/// </summary>
		public void SnapshotObject (object obj, bool deep = true)
		{
			TransactionContext.Current?.Snapshot (obj, deep);
		}

		public void Dispose ()
		{
			if (finished)
				return;
			finished = true;
			provider.RollbackTransaction ();
		}
	}
}
