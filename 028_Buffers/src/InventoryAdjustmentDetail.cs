/*
 * Line item for InventoryAdjustment: a price-out detail with sign 0 that uses saved lots and
 * reapplies its discount whenever the original sale price changes.
 */
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Buffers
{
	public class InventoryAdjustmentDetail : PriceOutOperationDetail
	{
		public override bool UsesSavedLots
		{
			get { return true; }
		}
		public InventoryAdjustmentDetail()
		{
			sign = 0;
			// lotId is -1 when lot management is enabled in the app configuration and 1 otherwise.
			lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
		}

		public override bool GetUsePriceIn()
		{
			// An explicit usePriceIn choice wins; without one, price-in is used only if the logged
			// user may see purchase prices.
			if (usePriceIn.HasValue)
				return usePriceIn.Value;
			return !BusinessDomain.LoggedUser.HideItemsPurchasePrice;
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
			OriginalPriceOut = price;
			DiscountEvaluate(discount);
		}

	}
}
