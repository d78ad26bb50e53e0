/*
 * Builds a printable receipt from a LocationTransfer. It copies the header fields, splits totals
 * by the VAT mode, numbers details from 1 with true as the third ReceiptDetail argument, and sums
 * quantities through a cached delegate.
 */
using System;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business;
using Warehouse.Business.Operations;
using App.Text;

namespace Buffers
{
	public class LocationTransferReceipt : Receipt
	{
		private static Func<LocationTransferDetail, double> FuncTotalQuantity;

		public override string Name
		{
			get { return Translator.GetString(StringTable.GetString79()); }
		}

		public override string FormName
		{
			get { return StringTable.GetString80(); }
		}

		public override PriceType TotalsPriceType
		{
			get { return PriceType.Price1; }
		}

		public LocationTransferReceipt()
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString81(), null);
		}

		public LocationTransferReceipt(LocationTransfer operation)
			: this()
		{
			this.ReceiptDate = BusinessDomain.GetFormattedDate(operation.Date);
			this.ReceiptNumber = operation.FormattedOperationNumber;
			this.Note = operation.Note;
			FillRecipient(operation.PartnerId);

			FillSupplier();
			Location = operation.Location;
			Vat = operation.VAT;

			// Under VAT-included pricing the net total is operation.Total minus VAT, so 240 and 40
			// give 200 net and 240 gross; otherwise the stored Total and TotalPlusVAT are used as
			// they are.
			if (BusinessDomain.AppConfiguration.VATIncluded)
			{
				Total = operation.Total - Vat;
				TotalPlusVat = operation.Total;
			}
			else
			{
				Total = operation.Total;
				TotalPlusVat = operation.TotalPlusVAT;
			}

			int ndx = 1;
			foreach (LocationTransferDetail detail in operation.Details)
			{
				ReceiptDetails.Add(new ReceiptDetail(ndx++, detail, true));
			}

			// The delegate is created once and shared by all receipts of this type; an empty
			// detail list sums to 0.
			if (FuncTotalQuantity == null)
				FuncTotalQuantity = GetQuantity;

			TotalQuantity = Quantity.ToString(operation.Details.Sum(FuncTotalQuantity));
		}

		public static double GetQuantity(LocationTransferDetail detail)
		{
			return detail.Quantity;
		}
	}
}
