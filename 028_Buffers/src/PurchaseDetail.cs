/*
 * Purchase line detail with sign 0 and a lot id of -1 when lots are managed, otherwise 1.
 */
namespace Buffers
{
    using Warehouse.Business;
    using Warehouse.Business.Operations;

    public class PurchaseDetail : PriceInOperationDetail
    {
	    public PurchaseDetail() : base()
	    {
		    sign = 0;
		    lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
	    }

	    public override bool GetUsePriceIn()
	    {
		    // An explicitly set usePriceIn wins; otherwise the purchase price is used unless the
		    // logged user hides it.
		    return usePriceIn ?? !BusinessDomain.LoggedUser.HideItemsPurchasePrice;
	    }

	    public override bool UsesSavedLots { get { return true; } }
    }
}
