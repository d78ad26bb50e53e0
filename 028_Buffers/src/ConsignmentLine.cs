using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Buffers
{
	/// <summary>
	/// A line of a consignment; loaded with remainders, it also holds how much of it is not sold or
	/// returned yet.
	/// </summary>
	public class ConsignmentLine : PriceOutOperationDetail
	{
		public ConsignmentLine ()
		{
			lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
		}

		[DbColumn ("RemainingQuantity")]
		public double RemainingQuantity { get; set; }
	}

	/// <summary>A purchase of goods from a supplier, printed as a <see cref="PurchaseReceipt"/>.</summary>
	public class PurchaseOperation : Operation<PurchaseDetail>
	{
		public PurchaseOperation ()
		{
			operationType = OperationType.Purchase;
		}
	}

	/// <summary>The signature taken for a pre-invoice sale.</summary>
	public class SaleSignature
	{
	}
}
