/*
 * Price-out line for SaleWithPayments with sign 1, lotId -1 under lot management or 1 otherwise,
 * and saved lots.
 */
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Buffers
{
	public class SaleDetail : PriceOutOperationDetail
	{
		public SaleDetail()
		{
			sign = 1;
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

		public override void OriginalPriceOutEvaluate(double price)
		{
			// After the original price is stored, the current discount is reapplied through
			// DiscountEvaluate so the discounted price follows the new base.
			OriginalPriceOut = price;
			DiscountEvaluate(discount);
		}

		public override bool UsesSavedLots
		{
			get { return true; }
		}
	}
}
