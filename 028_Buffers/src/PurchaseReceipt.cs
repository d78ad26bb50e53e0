/*
 * Receipt for a PurchaseOperation. The constructor copies the purchase header, fills in the
 * recipient and supplier, and derives net and gross totals from the VAT mode. It then adds every
 * detail as a numbered row and sums their quantities. Totals are shown with the RetailUc price
 * type.
 */
namespace Buffers
{
    using App.Text;
    using Warehouse.Business;
    using Warehouse.Business.Entities;
    using System;
    using System.Linq;

    public class PurchaseReceipt : Receipt
    {
	    private static Func<PurchaseDetail, double> FuncTotalQuantity;

	    public override string Name { get { return Translator.GetString(StringTable.GetString49()); } }

	    public override string FormName { get { return StringTable.GetString50(); } }

	    public override PriceType TotalsPriceType
	    {
		    get { return PriceType.RetailUc; }
	    }

	    public PurchaseReceipt()
	    {
		    this.ReceiptSubTitle = Translator.GetString(StringTable.GetString51());
	    }

	    public PurchaseReceipt(PurchaseOperation purchase) : this()
	    {
		    this.ReceiptDate = BusinessDomain.GetFormattedDate(purchase.Date);
		    this.ReceiptNumber = purchase.FormattedOperationNumber;
		    this.Note = purchase.Note;

		    FillRecipient(purchase.PartnerId);
		    FillSupplier();

		    this.Location = purchase.Location;
		    this.Vat = purchase.VAT;

            // When VAT is included, the stored total is gross, so VAT is subtracted to get Total;
            // otherwise the operation's TotalPlusVAT supplies the gross figure.
            if (BusinessDomain.AppConfiguration.VATIncluded)
            {
                this.Total = purchase.Total - this.Vat;
                this.TotalPlusVat = purchase.Total;
            }
            else
            {
                this.Total = purchase.Total;
                this.TotalPlusVat = purchase.TotalPlusVAT;
            }

            var rdx = 1;
            // Every detail gets a row, zero quantities included, numbered from 1; here the third
            // ReceiptDetail argument is true, unlike in the sale and supplier-return receipts.
            foreach (var detail in purchase.Details)
                this.ReceiptDetails.Add(new ReceiptDetail(rdx++, detail, true));

            if (FuncTotalQuantity == null)
                FuncTotalQuantity = GetQuantity;
		    this.TotalQuantity = Quantity.ToString(purchase.Details.Sum(FuncTotalQuantity));
	    }

	    public static double GetQuantity(PurchaseDetail detail)
	    {
		    return detail.Quantity;
	    }
    }
}
