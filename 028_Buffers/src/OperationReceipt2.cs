/*
 * Base receipt for an operation with detail type T. The constructor copies the operation's date,
 * number, note, location, VAT and totals, then fills in the recipient and the supplier. It adds
 * one numbered row per detail with a non-zero quantity. The static delegates are created lazily
 * and, because the class is generic, are held once per detail type T.
 */
namespace Buffers
{
    using App.Text;
    using Warehouse.Business;
    using Warehouse.Business.Documenting;
    using Warehouse.Business.Entities;
    using Warehouse.Business.Operations;
    using Warehouse.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class OperationReceipt2<T> : Receipt where T : OperationDetail
    {
	    private static Func<T, bool> FuncHasQuantity;
	    private static Func<T, double> FuncTotalQuantity;

	    [FormMemberMapping("receiptTitle", FormMemberType.Default)]
	    public override string ReceiptTitle
	    {
		    get { return Translator.GetString(StringTable.GetString39()); }
	    }

	    protected OperationReceipt2()
	    {
	    }

	    protected OperationReceipt2(Operation<T> operation) : this()
	    {
		    this.ReceiptDate = BusinessDomain.GetFormattedDate(operation.Date);
		    this.ReceiptNumber = operation.FormattedOperationNumber;
		    this.Note = operation.Note;

		    FillRecipient(operation.PartnerId);
		    FillSupplier();

		    this.Location = operation.Location;
		    this.Vat = operation.VAT;

            // With VAT included, the operation total already holds VAT, so it is split out: Total
            // 120 and VAT 20 give Total 100 and TotalPlusVat 120.
            if (BusinessDomain.AppConfiguration.VATIncluded)
            {
                this.Total = operation.Total - this.Vat;
                this.TotalPlusVat = operation.Total;
            }
            else
            {
                this.Total = operation.Total;
                this.TotalPlusVat = operation.TotalPlusVAT;
            }

            var rdx = 1;
            IEnumerable<T> details = operation.Details;
            if (FuncHasQuantity == null)
                FuncHasQuantity = HasQuantity;
            // Zero-quantity details get no row, so row numbers stay consecutive over the printed
            // rows only.
            foreach (var detail in details.Where(HasQuantity))
                this.ReceiptDetails.Add(new ReceiptDetail(rdx++, detail, false));

            if (FuncTotalQuantity == null)
                FuncTotalQuantity = GetQuantity;
		    // The total quantity is summed over all details; zero quantities add nothing.
		    this.TotalQuantity = Quantity.ToString(details.Sum(FuncTotalQuantity));
	    }

	    /// <summary>
	    /// Unlike ReceiptTitle, the title and subtitle texts come straight from StringTable without
	    /// going through Translator.
	    /// </summary>
	    public static string GetTitleText()
	    {
		    return StringTable.GetString40();
	    }

	    public static string GetSubtitleText()
	    {
		    return StringTable.GetString41();
	    }

	    private static bool HasQuantity(T detail)
	    {
		    return !Number.IsZero(detail.Quantity);
	    }

	    private static double GetQuantity(T detail)
	    {
		    return detail.Quantity;
	    }
    }
}
