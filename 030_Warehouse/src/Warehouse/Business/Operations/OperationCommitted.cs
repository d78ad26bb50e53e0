using System;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>A document was saved: its type, number and the document.</summary>
	public class OperationCommittedEventArgs : EventArgs
	{
		public OperationCommittedEventArgs (OperationType operationType, long id, Operation operation)
		{
			OperationType = operationType;
			Id = id;
			Operation = operation;
		}

		public OperationType OperationType { get; }

		public long Id { get; }

		public Operation Operation { get; }
	}

	/// <summary>A document page saved its document.</summary>
	public class OperationSavedEventArgs : EventArgs
	{
		public OperationSavedEventArgs ()
		{
		}

		public OperationSavedEventArgs (Operation operation, long locationId = 0)
		{
			Operation = operation;
			LocationId = locationId;
		}

		public Operation Operation { get; set; }

		public long LocationId { get; set; }
	}

	public abstract partial class Operation
	{
		/// <summary>Raised after a document and its lines were saved (its transaction may still be open).</summary>
		public static event EventHandler<OperationCommittedEventArgs> Committed;

		protected void OnCommitted ()
		{
			Committed?.Invoke (this, new OperationCommittedEventArgs (operationType, id, this));
		}
	}

	/// <summary>A line of a purchase.</summary>
	public class PurchaseDetail : PriceInOperationDetail
	{
	}

	/// <summary>A delivery from a supplier: its lines bring the goods into the location.</summary>
	public class Purchase : Operation<PurchaseDetail>
	{
		public Purchase ()
		{
			operationType = OperationType.Purchase;
		}

		public static Purchase GetById (long id)
		{
			Purchase purchase = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<Purchase> (OperationType.Purchase, id);
			purchase?.LoadDetails ();
			return purchase;
		}
	}

	/// <summary>A line of a transfer.</summary>
	public class TransferDetail : PriceInOperationDetail
	{
	}

	/// <summary>Goods moved between two locations; the document's location is the one they leave.</summary>
	public partial class Transfer : Operation<TransferDetail>
	{
		public Transfer ()
		{
			operationType = OperationType.Transfer;
		}

		public long SourceLocationId { get => LocationId; set => LocationId = value; }

		public static Transfer GetById (long id)
		{
			Transfer transfer = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<Transfer> (OperationType.Transfer, id);
			transfer?.LoadDetails ();
			return transfer;
		}
	}
}
