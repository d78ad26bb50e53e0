namespace Buffers
{
    using Warehouse.Business;
    using Warehouse.Business.Operations;

    /// <summary>
    /// Line item for a supplier return. Its sign is -1, whereas sale and purchase lines use 0.
    /// </summary>
    public class SupplierReturnDetail : PriceInOperationDetail
    {
	    public SupplierReturnDetail() : base()
	    {
		    sign = -1;
		    // With lot management on, lotId starts at -1. Otherwise every line uses lot 1.
		    lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
	    }

	    /// <summary>
	    /// Poziva se na promenu vrednosti nabavnog popusta
	    /// </summary>
	    /// <param name="discount">Nova vrednost procentualnog nabavnog popusta</param>
	    public override void DiscountEvaluate(double discount)
	    {
            this.CalculateDiscount(discount);
	    }

	    /// <summary>
	    /// Poziva se na promenu vrednosti nabavnog popusta
	    /// </summary>
	    /// <param name="newDiscountValue">Nova vrednost popusta</param>
	    public override void DiscountValueEvaluate(double newDiscountValue)
	    {
		    this.CalculateValueDiscount(newDiscountValue);
	    }

	    /// <summary>
	    /// Poziva se na promenu redovne cene
	    /// </summary>
	    /// <param name="originalPriceOut">Nova vrednost cene</param>
	    public override void OriginalPriceOutEvaluate(double originalPriceOut)
	    {
		    // The base price is set first, so the current percentage discount is recalculated from
		    // the new price.
		    OriginalPriceOut = originalPriceOut;
		    DiscountEvaluate(discount);
	    }

	    public override bool UsesSavedLots { get { return true; } }
    }
}
