using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>A line of a <see cref="DocumentOperation"/>: its stock moves as its document's type says.</summary>
	public class DocumentDetail : OperationDetail
	{
	}

	/// <summary>
	/// A document of any type that has no class of its own (orders, offers, returns, write-offs...):
	/// its lines are kept and move the stock as <see cref="Operation.GetStockSign"/> says for its type.
	/// </summary>
	public class DocumentOperation : Operation<DocumentDetail>
	{
		public DocumentOperation ()
		{
		}

		public DocumentOperation (OperationType type)
		{
			operationType = type;
		}

		/// <summary>The document of the type and number with its lines: through the type's own loader when it has one; null when there is none.</summary>
		public static Operation GetById (OperationType type, long id)
		{
			Operation operation = getByIdHandlers.TryGetValue (type, out GetByIdHandler handler) ? handler (id) :
				BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<DocumentOperation> (type, id);
			operation?.LoadDetails ();
			return operation;
		}
	}
}
