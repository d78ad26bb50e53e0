/*
 * Price-in line for PurchaseReturn with sign -1, lotId -1 under lot management or 1 otherwise, and
 * saved lots. Its discount and value-discount changes go through the base discount calculations.
 */
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Buffers
{
	public class PurchaseReturnDetail : PriceInOperationDetail
	{
		public PurchaseReturnDetail()
		{
			sign = -1;
			lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
		}

		public override void DiscountEvaluate(double oldDiscount)
		{
			CalculateDiscount(oldDiscount);
		}

		public override void DiscountValueEvaluate(double oldDiscount)
		{
			CalculateValueDiscount(oldDiscount);
		}

		public override void OriginalPriceInEvaluate(double price, Operation operation = null)
		{
			// The old price is read before it is overwritten so OnAfterPriceInEvaluate receives it
			// together with the operation, after PriceInEvaluate has recomputed the price from the
			// new value.
			double oldPrice = OriginalPriceIn;
			OriginalPriceIn = price;
			PriceInEvaluate();
			OnAfterPriceInEvaluate(operation, oldPrice);
		}

		public override bool UsesSavedLots
		{
			get { return true; }
		}
	}
}
