/*
 * Builds a printable receipt from a SaleWithPayments. It copies the header fields, splits totals
 * by the VAT mode, numbers each SaleDetail from 1 with false as the third ReceiptDetail argument,
 * and sums the quantities.
 */
using System;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business;
using Warehouse.Business.Operations;
using App.Text;

namespace Buffers
{
	public class SaleReceipt : Receipt
	{
		private static Func<SaleDetail, double> FuncTotalQuantity;

		public override string Name
		{
			get { return Translator.GetString(StringTable.GetString55()); }
		}

		public override string FormName
		{
			get { return StringTable.GetString74(); }
		}

		public override PriceType TotalsPriceType
		{
			// Receipt totals use Price1 no matter what the logged user may see.
			get { return PriceType.Price1; }
		}

		public SaleReceipt()
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString57(), null);
		}

		public SaleReceipt(SaleWithPayments operation)
			: this()
		{
			this.ReceiptDate = BusinessDomain.GetFormattedDate(operation.Date);
			this.ReceiptNumber = operation.FormattedOperationNumber;
			this.Note = operation.Note;
			FillRecipient(operation.PartnerId);

			FillSupplier();
			Location = operation.Location;
			Vat = operation.VAT;

			if (BusinessDomain.AppConfiguration.VATIncluded)
			{
				// With VAT included, a Total of 50 and VAT of 10 print 40 net and 50 gross.
				Total = operation.Total - Vat;
				TotalPlusVat = operation.Total;
			}
			else
			{
				Total = operation.Total;
				TotalPlusVat = operation.TotalPlusVAT;
			}

			int ndx = 1;
			foreach (SaleDetail detail in operation.Details)
			{
				ReceiptDetails.Add(new ReceiptDetail(ndx++, detail, false));
			}

			// Lazily caches the GetQuantity delegate in a static field shared by every
			// SaleReceipt.
			if (FuncTotalQuantity == null)
				FuncTotalQuantity = GetQuantity;

			TotalQuantity = Quantity.ToString(operation.Details.Sum(FuncTotalQuantity));
		}

		public static double GetQuantity(SaleDetail detail)
		{
			return detail.Quantity;
		}
	}
}
