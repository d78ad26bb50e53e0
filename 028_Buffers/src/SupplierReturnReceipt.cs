/*
 * Receipt for a SupplierReturnOperation, built like the sale receipt from header fields, recipient
 * and supplier, totals by VAT mode, one numbered row per detail and the summed quantity as text.
 * Totals use the RetailUc price type.
 */
namespace Buffers
{
    using App.Text;
    using Warehouse.Business;
    using Warehouse.Business.Entities;
    using Warehouse.Data;
    using System;
    using System.Linq;

    public class SupplierReturnReceipt : Receipt
    {
	    private static Func<SupplierReturnDetail, double> funcTotalQuantity;

	    public override string Name { get { return Translator.GetString(StringTable.GetString55()); } }

	    public override string FormName { get { return StringTable.GetString56(); } }

	    /// <summary>
	    /// Definise koja cena je glavna u ukupnom pregledu..
	    /// Utice da se iznos prikazuje sa vatInclude flag-om ili bez njega..
	    /// </summary>
	    public override PriceType TotalsPriceType
	    {
		    get { return PriceType.RetailUc; }
	    }

	    public SupplierReturnReceipt()
	    {
		    this.ReceiptSubTitle = Translator.GetString(StringTable.GetString57());
	    }

	    public SupplierReturnReceipt(SupplierReturnOperation goodsIn) : this()
	    {
		    this.ReceiptDate = BusinessDomain.GetFormattedDate(goodsIn.Date);
		    this.ReceiptNumber = goodsIn.FormattedOperationNumber;
		    this.Note = goodsIn.Note;

		    FillRecipient(goodsIn.PartnerId);
		    FillSupplier();

		    this.Location = goodsIn.Location;
		    this.Vat = goodsIn.VAT;

            // With VAT included, the stored total is the gross and VAT is taken out of it for
            // Total; otherwise Total and TotalPlusVAT are copied as stored.
            if (BusinessDomain.AppConfiguration.VATIncluded)
            {
                this.Total = goodsIn.Total - this.Vat;
                this.TotalPlusVat = goodsIn.Total;
            }
            else
            {
                this.Total = goodsIn.Total;
                this.TotalPlusVat = goodsIn.TotalPlusVAT;
            }

            var rdx = 1;
            // Every detail becomes a row numbered from 1 in detail order, with false as the third
            // ReceiptDetail argument.
            foreach (var detail in goodsIn.Details)
                this.ReceiptDetails.Add(new ReceiptDetail(rdx++, detail, false));

		    //izracunati ukupne kolicine
		    if (funcTotalQuantity == null)
			    funcTotalQuantity = GetQuantity;
		    // funcTotalQuantity is static, so it is set once and reused by later receipts; an
		    // operation with no details sums to 0.
		    var totalQuantity = goodsIn.Details.Sum(funcTotalQuantity);
		    this.TotalQuantity = Quantity.ToString(totalQuantity);
	    }

	    public static double GetQuantity(SupplierReturnDetail detail)
	    {
		    return detail.Quantity;
	    }
    }
}
