/*
 * Price-in line for LocationTransfer with sign 0 and saved lots. Its lotId is -1 under lot
 * management or 1 otherwise, and price-in use defaults to whether the user may see purchase
 * prices.
 */
using Warehouse.Business;
using Warehouse.Business.Operations;

namespace Buffers
{
	public class LocationTransferDetail : PriceInOperationDetail
	{
		public override bool UsesSavedLots
		{
			get { return true; }
		}
		public LocationTransferDetail()
		{
			sign = 0;
			lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
		}

		public override bool GetUsePriceIn()
		{
			if (usePriceIn.HasValue)
				return usePriceIn.Value;
			return !BusinessDomain.LoggedUser.HideItemsPurchasePrice;
		}
	}
}
