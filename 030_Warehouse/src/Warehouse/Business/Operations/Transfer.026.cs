using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>The location a transfer's goods go to (026's automatic transfers): each line leaves the source and enters it.</summary>
	public partial class Transfer
	{
		public long TargetLocationId { get; set; }

		/// <summary>Saves the transfer: a new one takes the next number; each line's stock leaves the source location and enters the target.</summary>
		public override void Commit ()
		{
			using DbTransaction transaction = new DbTransaction (BusinessDomain.DataAccessProvider);
			transaction.SnapshotObject (this);
			if (State != OperationState.Saved)
				Id = CreateNewId ();
			LotsEvaluate (details);
			BusinessDomain.DataAccessProvider.SaveTransfer (this, details.ToArray (), TargetLocationId, BusinessDomain.AppConfiguration.AllowNegativeAvailability);
			transaction.Complete ();
			OnCommitted ();
		}

		/// <summary>Reads the lines as they left the source, and the target they went to.</summary>
		protected override void LoadDetails (bool usePriceIn)
		{
			base.LoadDetails (usePriceIn);
			long [] targets = BusinessDomain.DataAccessProvider.ExecuteArray<long> (
				"SELECT ID FROM operations WHERE OperType = @type AND Acct = @id AND Sign > 0", new DbParam ("type", OperationType.Transfer), new DbParam ("id", Id));
			details.RemoveAll (d => targets.Contains (d.DetailId));
			TargetLocationId = BusinessDomain.DataAccessProvider.ExecuteScalar<long> (
				"SELECT IFNULL(MAX(ObjectID), 0) FROM operations WHERE OperType = @type AND Acct = @id AND Sign > 0", new DbParam ("type", OperationType.Transfer), new DbParam ("id", Id));
		}
	}
}
