namespace Buffers
{
    using Warehouse.Business;
    using Warehouse.Business.Operations;

    /// <summary>
    /// Line item for a sale. The constructor fixes sign at 0 and chooses the starting lot from the
    /// lots setting.
    /// </summary>
    public class SaleDetail2 : PriceOutOperationDetail
    {
	    public SaleDetail2() : base()
	    {
		    sign = 0;
		    // With lot management on, lotId starts at -1. Otherwise every line uses lot 1.
		    lotId = BusinessDomain.AppConfiguration.ItemsManagementUseLots ? -1 : 1;
	    }

	    public override void DiscountEvaluate(double discount)
	    {
		    this.CalculateDiscount(discount);
	    }

	    /// <summary>
	    /// Poziva se na promenu vrednosti popusta
	    /// </summary>
	    /// <param name="newDiscountValue">Nova vrednost popusta</param>
	    public override void DiscountValueEvaluate(double newDiscountValue)
	    {
		    this.CalculateValueDiscount(newDiscountValue);
	    }

	    /// <summary>
	    /// Poziva se na promenu redovne prodajne cene
	    /// </summary>
	    /// <param name="originalPriceOut">Nova vrednost originalne prodajne cene</param>
	    public override void OriginalPriceOutEvaluate(double originalPriceOut)
	    {
		    // The new base price is stored before the percentage discount is recalculated, so the
		    // discount applies to the new price.
		    OriginalPriceOut = originalPriceOut;
		    DiscountEvaluate(this.discount);
	    }

	    public override bool UsesSavedLots { get { return true; } }
    }
}
