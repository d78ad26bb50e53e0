/*
 * Receipt for a SaleOperation, built in its constructor from header fields, recipient and
 * supplier, VAT-dependent totals, one numbered row per detail and the summed quantity. The static
 * quantity delegate is created on first use and shared by all instances.
 */
namespace Buffers
{
    using App.Text;
    using Warehouse.Business;
    using Warehouse.Business.Entities;
    using Warehouse.Data;
    using System;
    using System.Linq;

    public class SaleReceipt2 : Receipt
    {
	    private static Func<SaleDetail2, double> FuncTotalQuantity;

	    public override string Name { get { return Translator.GetString(StringTable.GetString44()); } }

	    public override string FormName { get { return StringTable.GetString45(); } }

	    /// <summary>
	    /// Definise koja cena je glavna u ukupnom pregledu..
	    /// Utice da se iznos prikazuje sa vatInclude flag-om ili bez njega..
	    /// </summary>
	    public override PriceType TotalsPriceType
	    {
		    get { return PriceType.RetailUc; }
	    }

	    public SaleReceipt2()
	    {
		    this.ReceiptSubTitle = Translator.GetString(StringTable.GetString46());
	    }

	    public SaleReceipt2(SaleOperation goodsOut) : this()
	    {
		    this.ReceiptDate = BusinessDomain.GetFormattedDate(goodsOut.Date);
		    this.ReceiptNumber = goodsOut.FormattedOperationNumber;
		    this.Note = goodsOut.Note;

		    FillRecipient(goodsOut.PartnerId);
		    FillSupplier();

		    this.Location = goodsOut.Location;
		    this.Vat = goodsOut.VAT;

            // Example with VAT included: Total 240 and VAT 40 give Total 200 and TotalPlusVat 240.
            // Without VAT included, both values come straight from the operation.
            if (BusinessDomain.AppConfiguration.VATIncluded)
            {
                this.Total = goodsOut.Total - this.Vat;
                this.TotalPlusVat = goodsOut.Total;
            }
            else
            {
                this.Total = goodsOut.Total;
                this.TotalPlusVat = goodsOut.TotalPlusVAT;
            }

            var rdx = 1;
            // All details are listed, including zero quantities, and the third ReceiptDetail
            // argument is false.
            foreach (var detail in goodsOut.Details)
                this.ReceiptDetails.Add(new ReceiptDetail(rdx++, detail, false));

            if (FuncTotalQuantity == null)
                FuncTotalQuantity = GetQuantity;
            // The sum is formatted by Quantity.ToString before being stored as text.
            var totalQuantity = goodsOut.Details.Sum(FuncTotalQuantity);
		    this.TotalQuantity = Quantity.ToString(totalQuantity);
	    }

	    public static double GetQuantity(SaleDetail2 detail)
	    {
		    return detail.Quantity;
	    }
    }
}
